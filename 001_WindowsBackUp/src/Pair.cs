/// <summary>
/// Two values; dmc() reads the first and dmd() the second.
/// </summary>
public sealed class Pair<T1, T2>
{
    private readonly T1 first;
    private readonly T2 second;

    public Pair(T1 first, T2 second)
    {
        this.first = first;
        this.second = second;
    }

    public T1 dmc() => first;

    public T2 dmd() => second;
}
