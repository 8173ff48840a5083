using UnityEngine;
using UnityEngine.Events;

namespace EventChannels.ScriptableObjects
{
    /// <summary>
    /// This class is used for Events that have one argument of type int.
    /// Example: currency perhaps.
    /// </summary>
    [CreateAssetMenu(menuName = "Events/Int Event Channel")]
    public class IntEventChannelSO : EventChannelBaseSO
    {
        public UnityAction<int> OnEventRaised;

        /// <summary>
        /// Subscribers run in subscription order. With none subscribed, the value is dropped
        /// without warning.
        /// </summary>
        public void RaiseEvent(int value)
        {
            OnEventRaised?.Invoke(value);
        }
    }
}
