/// <summary>
/// User actions reported with page events; the member name is the reported text.
/// </summary>
public enum UserBehavioral
{
    点击 = 0,
}
