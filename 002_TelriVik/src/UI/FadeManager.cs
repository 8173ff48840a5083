/*
 * Fades a full-screen image's color when the fade channel fires. A request that arrives while a
 * fade is running is dropped, not queued.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class FadeManager : MonoBehaviour
    {
        [SerializeField]
        private ScriptableObjects.FadeChannelSO _fadeChannelSO;

        [SerializeField]
        private Image _imageComponent;

        private bool _isCurrentlyFading;

        private void OnEnable()
        {
            _fadeChannelSO.OnEventRaised += InitiateFade;
        }

        private void OnDisable()
        {
            _fadeChannelSO.OnEventRaised -= InitiateFade;
        }

        /// <summary>
        /// Lerps from the current color toward endColor over duration seconds; fading in always
        /// ends at clear and ignores the given color. With a duration of 1 and frames of 0.25 s,
        /// the fraction goes 0.25, 0.5, 0.75, 1 and then 1.25, which Lerp clamps, and the loop
        /// ends.
        /// </summary>
        private IEnumerator FadeCoroutine(bool fadeIn, float duration, Color endColor = default)
        {
            var startColor = _imageComponent.color;

            if (fadeIn)
                endColor = Color.clear;

            var totalTime = 0f;
            while (totalTime <= duration)
            {
                totalTime += Time.deltaTime;
                _imageComponent.color = Color.Lerp(startColor, endColor, totalTime / duration);

                yield return null;
            }

            _imageComponent.color = endColor;
            _isCurrentlyFading = false;
        }

        private void InitiateFade(bool fadeIn, float duration, Color desiredColor)
        {
            if (_isCurrentlyFading == false)
            {
                _isCurrentlyFading = true;
                StartCoroutine(FadeCoroutine(fadeIn, duration, desiredColor));
            }
        }
    }
}
