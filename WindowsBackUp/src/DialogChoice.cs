/// <summary>
/// Result of a choice dialog. Closed is the default (the dialog was closed without a choice);
/// every positive spelling the callers use shares the Primary value and every negative one the
/// Secondary value.
/// </summary>
public enum DialogChoice : int
{
    Closed = 0,
    Primary = 1,
    Confirmed = Primary,
    Confirm = Primary,
    Yes = Primary,
    Keep = Primary,
    Secondary = 2,
    Declined = Secondary,
    Cancel = Secondary,
}
