// Stand-in for the deVoid UI Framework (namespace deVoid.UIFramework). src only imports the namespace.
// A namespace with no type is not written to the library, and a using directive for it does not
// compile, so it holds one internal placeholder, our own addition and no part of the framework.
namespace deVoid.UIFramework
{
    internal static class NamespacePlaceholder
    {
    }
}
