// Stand-in for DOTween (DG.Tweening.Plugins.Options): ForgingUI imports this namespace but uses nothing from it.
namespace DG.Tweening.Plugins.Options
{
    // A namespace exists only through a type, so the import compiles.
    internal static class NamespaceMarker { }
}
