using UnityEngine;
using UI.Views;

namespace UI.Controllers
{
    /// <summary>
    /// Base Controller. Overridable class for every SubController.
    /// UI Element either refers to itself or a container containing every UI Element it controls.
    /// Interactions between the UI elements are recommended to be handled by its subcontroller.
    /// </summary>
    public class SubController : MonoBehaviour
    {

        /// <summary>
        /// Set by RootController on each engage; null for a controller never engaged through a
        /// root.
        /// </summary>
        [HideInInspector]
        public RootController root;

        // Recommended to override this method with an extra parameter to accept data
        // Usage of SOs is recommended to contain data. For example: An SO containing the upgrade lvl of the Main Raider.
        public virtual void EngageController()
        {
            gameObject.SetActive(true);
        }

        public virtual void DisengageController()
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Similar to the SubController, except it strongly-typed the UI field.
    /// </summary>
    public abstract class SubController<T> : SubController where T : UIView
    {
        /// <summary>
        /// Must be assigned in the inspector, since engage and disengage call it without checking.
        /// </summary>
        [SerializeField]
        protected T ui;
        public T UI => ui;

        public override void EngageController()
        {
            base.EngageController();
            // The GameObject is activated before the view is shown.
            ui.ShowView();
        }

        public override void DisengageController()
        {
            base.DisengageController();
            // The view is hidden after its GameObject has already been deactivated.
            ui.HideView();
        }
    }
}
