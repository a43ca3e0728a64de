// Stand-in for FeedbackCommon.Models, which the client only imports with a using line and takes no
// type from. It holds one empty internal type so that the namespace exists.
namespace FeedbackCommon.Models { internal static class NamespacePlaceholder { } }
