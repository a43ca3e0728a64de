/// <summary>
/// Three values; Item1() and Item2() read the first two.
/// </summary>
public sealed class Triple<T1, T2, T3>
{
    private readonly T1 item1;
    private readonly T2 item2;
    private readonly T3 item3;

    public Triple(T1 item1, T2 item2, T3 item3)
    {
        this.item1 = item1;
        this.item2 = item2;
        this.item3 = item3;
    }

    public T1 Item1() => item1;

    public T2 Item2() => item2;

    public T3 Item3() => item3;
}
