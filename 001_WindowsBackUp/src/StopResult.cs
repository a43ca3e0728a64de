using System.Runtime.Serialization;

/// <summary>
/// Payload of the reply to a stop request: the guid of the backup that was stopped.
/// </summary>
public class StopResult
{
    [DataMember(Name = "backup_guid")]
    public string Backup_guid { get; set; }
}
