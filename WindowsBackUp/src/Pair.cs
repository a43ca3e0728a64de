/// <summary>
/// Two values; First() reads the first and Second() the second.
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

    public T1 First() => first;

    public T2 Second() => second;
}
