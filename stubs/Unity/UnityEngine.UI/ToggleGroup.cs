// Stand-in for Unity: UnityEngine.UI.ToggleGroup (mutually exclusive toggles, optional all-off).
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ToggleGroup : UIBehaviour
    {
        [SerializeField] private bool m_AllowSwitchOff;

        private readonly List<Toggle> _toggles = new List<Toggle>();

        public bool allowSwitchOff
        {
            get => m_AllowSwitchOff;
            set => m_AllowSwitchOff = value;
        }

        internal void Register(Toggle toggle)
        {
            if (!_toggles.Contains(toggle)) _toggles.Add(toggle);
        }

        internal void Unregister(Toggle toggle) => _toggles.Remove(toggle);

        internal bool AnyOtherOn(Toggle toggle) => _toggles.Exists(t => t != toggle && t != null && t.isOn);

        internal void TurnOthersOff(Toggle toggle, bool notify)
        {
            foreach (Toggle other in _toggles.ToArray())
            {
                if (other != toggle && other != null) other.Set(false, notify);
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            EnsureValidState();
        }

        private void Start() => EnsureValidState();

        /// <summary>Without switch-off, one toggle is on: the first if none is, the first on if several are.</summary>
        private void EnsureValidState()
        {
            _toggles.RemoveAll(t => t == null);
            Toggle firstOn = _toggles.Find(t => t.isOn);
            if (!m_AllowSwitchOff && firstOn == null && _toggles.Count > 0)
            {
                _toggles[0].isOn = true;
            }
            else if (firstOn != null)
            {
                TurnOthersOff(firstOn, true);
            }
        }
    }
}
