/*
 * States of a data parse: free, parsing, stopped, failed and finished; Free is zero.
 */
namespace WindowsBackUp.Models.Enums
{
    public enum DataParseStatus : int
    {
        Free = 0,
        DataParsing = 1,
        DataParseStop = 2,
        Failed = 3,
        Finish = 4,
    }
}
