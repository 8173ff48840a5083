// Stand-in for UniTask (Cysharp.Threading.Tasks): LazUI imports it but uses nothing from it.
namespace Cysharp.Threading.Tasks
{
    // A namespace exists only through a type, so the import compiles.
    internal static class NamespaceMarker { }
}
