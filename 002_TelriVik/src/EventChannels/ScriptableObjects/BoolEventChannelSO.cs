/*
 * Asset that passes a bool to every delegate subscribed to OnEventRaised when RaiseEvent is
 * called; with no subscribers nothing happens.
 */
using UnityEngine;
using UnityEngine.Events;

namespace EventChannels.ScriptableObjects
{
    [CreateAssetMenu(menuName = "Events/Bool Event Channel")]
    public class BoolEventChannelSO : ScriptableObject
    {
        public UnityAction<bool> OnEventRaised;

        public void RaiseEvent(bool value)
        {
            OnEventRaised?.Invoke(value);
        }
    }
}
