using UnityEngine;
using UnityEngine.Events;

namespace EventChannels.ScriptableObjects
{
    /// <summary>
    /// This class is used for Events that have no arguments (Example: exit game event)
    /// </summary>
    [CreateAssetMenu(menuName = "Events/Void Event Channel")]
    public class VoidEventChannelSO : EventChannelBaseSO
    {
        public UnityAction OnEventRaised;

        /// <summary>
        /// With no subscribers, raising does nothing, so an unattended channel fails silently
        /// rather than throwing.
        /// </summary>
        public void RaiseEvent()
        {
            OnEventRaised?.Invoke();
        }
    }
}
