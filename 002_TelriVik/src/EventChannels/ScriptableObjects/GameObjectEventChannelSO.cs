/*
 * Asset that passes a GameObject to every delegate subscribed to OnEventRaised when RaiseEvent is
 * called; with no subscribers nothing happens.
 */
using UnityEngine;
using UnityEngine.Events;

namespace EventChannels.ScriptableObjects
{
    [CreateAssetMenu(menuName = "Events/GameObject Event Channel")]
    public class GameObjectEventChannelSO : ScriptableObject
    {
        public UnityAction<GameObject> OnEventRaised;

        public void RaiseEvent(GameObject value)
        {
            OnEventRaised?.Invoke(value);
        }
    }
}
