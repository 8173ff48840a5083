// Stand-in for Unity: UnityEngine.Rendering.CompareFunction (only the member the game uses, with Unity's value).
namespace UnityEngine.Rendering
{
    public enum CompareFunction
    {
        NotEqual = 6,
    }
}
