/*
 * Event channel that broadcasts fade requests to its listeners, such as FadeManager; raising it
 * with no listeners does nothing.
 */
using UnityEngine;
using UnityEngine.Events;

namespace UI.ScriptableObjects
{
    [CreateAssetMenu(menuName = "Events/UI/Fade Channel")]
    public class FadeChannelSO : ScriptableObject
    {
        public UnityAction<bool, float, Color> OnEventRaised;

        /// <summary>
        /// default(Color) is transparent black. A fade-in given it becomes opaque black, while a
        /// fade-out keeps it, so FadeOut with no color fades to clear.
        /// </summary>
        public void Fade(bool fadeIn, float duration, Color color = default(Color))
        {
            //If we are fading to black, default to black
            if (color == default(Color) & fadeIn)
                color = Color.black;

            if (OnEventRaised != null)
                OnEventRaised.Invoke(fadeIn, duration, color);
        }

        public void FadeIn(float duration, Color color = default(Color))
        {
            if (color == default(Color))
                color = Color.black;

            Fade(true, duration, color);

        }

        public void FadeOut(float duration, Color color = default(Color))
        {

            Fade(false, duration, color);
        }
    }
}
