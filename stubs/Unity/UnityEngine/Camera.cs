// Stand-in for Unity: UnityEngine.Camera (a component the game hands around; nothing is rendered).
namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
    }
}
