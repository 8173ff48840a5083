/*
 * Base for managers: InitializeManager clears Initialized, and subclasses set it once their setup
 * is done.
 */
using UnityEngine;

namespace TelriVik.GameServices
{
    public class Manager : MonoBehaviour
    {
        private protected bool _managerInitialized;
        public bool Initialized => _managerInitialized;

		public virtual void InitializeManager()
		{
			_managerInitialized = false;
		}
    }
}
