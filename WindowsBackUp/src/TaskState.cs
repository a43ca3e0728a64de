/// <summary>
/// Summary of a file list: whether its counts can be used, and two counts (entries counted as
/// done and entries counted as failed).
/// </summary>
public sealed class TaskState
{
    private bool flag;
    private int count;
    private int index;

    public bool GetFlag() => flag;
    public void SetFlag(bool value) => flag = value;
    public int GetCount() => count;
    public void SetCount(int value) => count = value;
    public int GetIndex() => index;
    public void SetIndex(int value) => index = value;
}
