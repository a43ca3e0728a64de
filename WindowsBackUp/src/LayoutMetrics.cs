/// <summary>
/// Five layout sizes that compare and hash by value. Instances are mutable, so a change after
/// insertion into a hashed collection alters the hash.
/// </summary>
internal sealed class LayoutMetrics : System.IEquatable<LayoutMetrics>
{
    private static readonly LayoutMetrics defaultInstance = new LayoutMetrics();

    private int width = 255;

    private int height = 12;

    private int radius = 96;
    private int spacing = 10;
    private int margin = 4;

    public int Width() {
        return width;
    }

    public void Width(int value) {
        width = value;
    }

    public int Height() {
        return height;
    }

    public void Height(int value) {
        height = value;
    }

    public int Radius() {
        return radius;
    }

    public void Radius(int value) {
        radius = value;
    }

    public int Spacing() {
        return spacing;
    }

    public void Spacing(int value) {
        spacing = value;
    }

    public int Margin() {
        return margin;
    }

    public void Margin(int value) {
        margin = value;
    }

    /// <summary>Returns the shared default instance.</summary>
    public static LayoutMetrics GetDefault() {
        return defaultInstance;
    }

    public override bool Equals(object obj) {
        return AreEqual(this, obj as LayoutMetrics);
    }

    public bool Equals(LayoutMetrics other) {
        return AreEqual(this, other);
    }

    public static bool AreEqual(LayoutMetrics left, LayoutMetrics right) {
        // The object casts force a reference comparison. This also returns true when both sides
        // are null.
        if ((object)left == (object)right)
        {
            return true;
        }
        // Past the reference check, at most one side can be null.
        if (left == null || right == null)
        {
            return false;
        }
        return left.Width() == right.Width()
            && left.Height() == right.Height()
            && left.Radius() == right.Radius()
            && left.Spacing() == right.Spacing()
            && left.Margin() == right.Margin();
    }

    /// <summary>
    /// Uses the same five fields as AreEqual, so equal instances always hash alike.
    /// </summary>
    public override int GetHashCode() {
        int hash = -8832819;
        hash = (hash + Width().GetHashCode()) * -1521134295;
        hash = (hash + Height().GetHashCode()) * -1521134295;
        hash = (hash + Radius().GetHashCode()) * -1521134295;
        hash = (hash + Spacing().GetHashCode()) * -1521134295;
        return hash + Margin().GetHashCode();
    }
}
