using UnityEngine;

namespace UI.Views
{
    /// <summary>
    /// Base of the views a SubController shows and hides.
    /// </summary>
    public class UIView : MonoBehaviour
    {
        public virtual void ShowView()
        {
            gameObject.SetActive(true);
        }

        public virtual void HideView()
        {
            gameObject.SetActive(false);
        }
    }
}
