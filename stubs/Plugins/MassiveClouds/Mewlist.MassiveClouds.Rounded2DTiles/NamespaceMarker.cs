// Stand-in for Mewlist MassiveClouds (Mewlist.MassiveClouds.Rounded2DTiles): CharacterSpriteManager and
// CharacterAnimator import it but use nothing from it.
namespace Mewlist.MassiveClouds.Rounded2DTiles
{
    // A namespace exists only through a type, so the imports compile.
    internal static class NamespaceMarker { }
}
