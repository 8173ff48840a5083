// Stand-in for Odin Inspector (Sirenix.OdinInspector): several files import it, none uses an attribute from it.
namespace Sirenix.OdinInspector
{
    // A namespace exists only through a type, so the imports compile.
    internal static class NamespaceMarker { }
}
