/*
 * Switches between UI subcontrollers. Every listed subcontroller is disengaged, then one chosen by
 * type or by index is given this root and engaged. Start engages index 0, so the list must not be
 * empty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UI.Controllers
{
    public class RootController : MonoBehaviour
    {
        [Header("Controllers")]
        [SerializeField]
        List<SubController> subcontrollers;

        SubController currentController;
        private void Start()
        {
            ChangeController(0);
        }

        /// <summary>
        /// Matches the exact runtime type, so a subclass of the requested type is not found, and
        /// when nothing matches all subcontrollers stay disengaged. Neither overload awaits, so
        /// both run synchronously.
        /// </summary>
        public async void ChangeController(Type subcontroller)
        {
            DisengageControllers();

            currentController = subcontrollers.Find((o) => o.GetType() == subcontroller);
            if (currentController != null)
            {
                currentController.root = this;
                currentController.EngageController();
            }
            else
            {
                Debug.LogWarning($"No Subcontroller of type {subcontroller}in root Controller's subcontrollers");
            }
        }

        public async void ChangeController(int subcontrollerIndex)
        {
            DisengageControllers();

            // An index outside the list throws here; only a null entry reaches the warning.
            currentController = subcontrollers[subcontrollerIndex];
            if (currentController != null)
            {
                currentController.root = this;
                currentController.EngageController();
            }
            else
            {
                Debug.LogWarning($"No Subcontroller at index {subcontrollerIndex}in root Controller's subcontrollers");
            }

        }

        public void DisengageControllers()
        {
            for (int i = 0; i < subcontrollers.Count; i++)
            {
                subcontrollers[i].DisengageController();
            }
        }
    }
}
