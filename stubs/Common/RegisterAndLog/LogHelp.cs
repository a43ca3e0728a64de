// Stand-in for the maker's RegisterAndLog library: the client imports the namespace and LogHelp
// (using static) but calls no member, so LogHelp is empty.
namespace RegisterAndLog
{
    public static class LogHelp
    {
    }
}
