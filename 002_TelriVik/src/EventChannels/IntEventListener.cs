using EventChannels.ScriptableObjects;
using UnityEngine;
using UnityEngine.Events;

namespace EventChannels
{
    [System.Serializable]
    public class IntEvent : UnityEvent<int>
    {
    }

    /// <summary>
    /// This class is used for Events that have one argument of type int.
    /// Example: currency perhaps.
    /// </summary>
    public class IntEventListener : MonoBehaviour
    {
        [SerializeField] private IntEventChannelSO _channel = default;

        public IntEvent OnEventRaised;

        /// <summary>
        /// Subscribes only while enabled, so a disabled or destroyed listener is dropped from the
        /// channel asset, which outlives scenes. With no channel assigned, the listener stays
        /// inert.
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

        private void Respond(int value)
        {
            if (OnEventRaised != null)
                OnEventRaised.Invoke(value);
        }
    }
}
