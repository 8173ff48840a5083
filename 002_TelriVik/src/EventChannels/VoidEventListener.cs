using EventChannels.ScriptableObjects;
using UnityEngine;
using UnityEngine.Events;

namespace EventChannels
{
    /// <summary>
    /// This class is used for Events that have no arguments (Example: exit game event)
    /// </summary>
    public class VoidEventListener : MonoBehaviour
    {
        [SerializeField] private VoidEventChannelSO _channel;

        public UnityEvent OnEventRaised;

        /// <summary>
        /// Same lifetime rule as IntEventListener: subscribed while enabled, removed on disable,
        /// and inert when no channel is assigned.
        /// </summary>
        private void OnEnable()
        {
            if (_channel != null)
                _channel.OnEventRaised += Respond;
        }

        private void OnDisable()
        {
            if (_channel != null)
                _channel.OnEventRaised -= Respond;
        }

        private void Respond()
        {
            OnEventRaised?.Invoke();
        }
    }
}
