using System.Runtime.Serialization;

/// <summary>
/// Payload of a control request for one file-restore task.
/// </summary>
public sealed class TaskRef
{
    [DataMember(Name = "task_id")]
    public string TaskId { get; set; }
}
