// Stand-in for Unity: UnityEngine.EventSystems.UIBehaviour (base of the UI components).
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void OnEnable() { }
        protected virtual void OnDisable() { }

        /// <summary>True once the component has been destroyed (callable on a destroyed component, as in Unity).</summary>
        public bool IsDestroyed() => this == null;
    }
}
