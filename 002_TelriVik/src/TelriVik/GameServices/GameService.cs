/*
 * Base MonoBehaviour for game services. It holds a serialized initialized flag and the
 * InitializeOnAwake setting. It matches a requested name against _serviceName by exact ordinal
 * comparison. Subclasses override InitializeService to register themselves and raise the flag.
 */
using System;
using TelriVik.Core;
using UnityEngine;

namespace TelriVik.GameServices
{
    public class GameService : MonoBehaviour
    {
        [SerializeField] protected bool _isServiceInitialized = default;
        [SerializeField] internal string _serviceName = default;

        [SerializeField] private bool initializeOnAwake = default;

        public bool IsServiceInitialized => _isServiceInitialized;

        public bool InitializeOnAwake => initializeOnAwake;

        public virtual void InitializeService()
        {
        }

        public virtual bool OnServiceInitialized()
        {
            return _isServiceInitialized;
        }

        public virtual bool IsServiceName(string service)
        {
            // Null or empty input never matches, even when _serviceName is itself empty.
            if (String.IsNullOrEmpty(service))
            {
                return false;
            }

            return string.CompareOrdinal(_serviceName, service) == 0;
        }
    }
}
