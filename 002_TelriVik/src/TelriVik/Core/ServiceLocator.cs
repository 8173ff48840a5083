using System;
using System.Collections.Generic;

namespace TelriVik.Core
{
    /// <summary>
    /// One service per type, keyed by the type it was registered as (Register(this) uses the
    /// caller's own class). Registering the same type again replaces the earlier service, so a
    /// reloaded scene's managers take over from the old ones.
    /// </summary>
    public static class ServiceLocator
    {
        private static readonly Dictionary<Type, object> _services = new Dictionary<Type, object>();

        public static void Register<T>(T service)
        {
            _services[typeof(T)] = service;
        }

        /// <summary>
        /// No caller checks the result for null, so a service that was never registered throws
        /// here, naming the type, instead of failing later at the first use.
        /// </summary>
        public static T Get<T>()
        {
            if (_services.TryGetValue(typeof(T), out var service))
            {
                return (T)service;
            }

            throw new InvalidOperationException($"ServiceLocator: no {typeof(T).Name} registered.");
        }
    }
}
