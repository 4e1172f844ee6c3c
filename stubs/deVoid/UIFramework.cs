// Stand-in for the deVoid UI Framework (namespace deVoid.UIFramework). src only imports the namespace,
// so it is declared empty.
namespace deVoid.UIFramework
{
}
