using UnityEngine;
using UnityEngine.Events;

namespace EventChannels.ScriptableObjects.UI
{
    /// <summary>
    /// Event raised when the screen fades in/out.
    /// </summary>
    [CreateAssetMenu(menuName = "Events/UI/Fade Channel")]
    public class FadeChannelSO : ScriptableObject
    {
        //The first bool indicates fade in (if false, a fade out is performed).
        //The float indicated the duration of the transition.
        //The color is used to fade. If it's not specified, black will be used.
        public UnityAction<bool, float, Color> OnEventRaised;

        /// <summary>
        /// Raises a request to fade the screen. If fadeIn is true, the screen will go from transparent to color,
        /// otherwise it will perform the opposite transition. If color is not specified, black will be used.
        /// </summary>
        public void Fade(bool fadeIn, float duration, Color color = default)
        {
            //Note: default color is transparent so the if verifies fadeIn as well
            if (color == default && fadeIn) color = Color.black;

            // Skips the call when nobody is subscribed, so a fade request can be lost without any
            // message.
            if (OnEventRaised != null)
                OnEventRaised(fadeIn, duration, color);
        }

        public void FadeIn(float duration, Color color = default)
        {
            if (color == default) color = Color.black;

            Fade(true, duration, color);
        }

        /// <summary>
        /// Only a fade-in swaps a default color for black. FadeOut(1f) sends (false, 1,
        /// Color.clear), with all components zero, to subscribers.
        /// </summary>
        public void FadeOut(float duration, Color color = default)
        {
            Fade(false, duration, color);
        }
    }
}
