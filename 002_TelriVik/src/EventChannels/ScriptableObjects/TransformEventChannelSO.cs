/*
 * Asset that passes a Transform to every delegate subscribed to OnEventRaised when RaiseEvent is
 * called; with no subscribers nothing happens.
 */
using UnityEngine;
using UnityEngine.Events;

namespace EventChannels.ScriptableObjects
{
    [CreateAssetMenu(menuName = "Events/Transform Event Channel")]
    public class TransformEventChannelSO : EventChannelBaseSO
    {
        public UnityAction<Transform> OnEventRaised;

        public void RaiseEvent(Transform value)
        {
            OnEventRaised?.Invoke(value);
        }
    }
}
