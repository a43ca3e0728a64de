// Stand-ins for TS.MvvmLight.Extensions and TS.MvvmLight.Log, which the client only imports with a
// using line and takes no type from. Each holds one empty internal type so that the namespace
// exists.
namespace TS.MvvmLight.Extensions { internal static class NamespacePlaceholder { } }
namespace TS.MvvmLight.Log { internal static class NamespacePlaceholder { } }
