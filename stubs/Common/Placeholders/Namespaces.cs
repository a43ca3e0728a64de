// Stand-ins for namespaces of the maker's libraries (and BugSplat's) that the client only imports
// with a using line and takes no type from: TS.Language.mLib, TS.Common.Class,
// TS.Common.Communacation, TS.Common.FileSystem, TS.Common.JsonModels, TS.Helper, TS.VistaHelper,
// CommonLib, DllWrapper.Register, BugSplatDotNet. Each holds one empty internal type so that the
// namespace exists.
namespace TS.Language.mLib { internal static class NamespacePlaceholder { } }
namespace TS.Common.Class { internal static class NamespacePlaceholder { } }
namespace TS.Common.Communacation { internal static class NamespacePlaceholder { } }
namespace TS.Common.FileSystem { internal static class NamespacePlaceholder { } }
namespace TS.Common.JsonModels { internal static class NamespacePlaceholder { } }
namespace TS.Helper { internal static class NamespacePlaceholder { } }
namespace TS.VistaHelper { internal static class NamespacePlaceholder { } }
namespace CommonLib { internal static class NamespacePlaceholder { } }
namespace DllWrapper.Register { internal static class NamespacePlaceholder { } }
namespace BugSplatDotNet { internal static class NamespacePlaceholder { } }
