namespace WindowsBackUp.Models.Enums
{
    /// <summary>
    /// Implicit values 0 to 3, in wizard order from guide to failure.
    /// </summary>
    public enum MakeRescueUSBViewType
    {
        //制作向导
        RescueUSBMakeGuid,
        //正在制作
        RescueUSBMaking,
        //制作成功
        RescueUSBMakeSuccess,
        //制作失败
        RescueUSBMakeFailed,
    }
}
