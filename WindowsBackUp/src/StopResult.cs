using System.Runtime.Serialization;

/// <summary>
/// Payload of the reply to a stop request: the guid of the backup that was stopped and the
/// engine's result code, which is logged when the stop is refused.
/// </summary>
public class StopResult
{
    [DataMember(Name = "backup_guid")]
    public string Backup_guid { get; set; }

    [DataMember(Name = "result")]
    public int Result { get; set; }
}
