// Stand-ins for CommonRegister.ViewModels, .Token, .Interface and .Db, which the client only
// imports with a using line and takes no type from. Each holds one empty internal type so that the
// namespace exists.
namespace CommonRegister.ViewModels { internal static class NamespacePlaceholder { } }
namespace CommonRegister.Token { internal static class NamespacePlaceholder { } }
namespace CommonRegister.Interface { internal static class NamespacePlaceholder { } }
namespace CommonRegister.Db { internal static class NamespacePlaceholder { } }
