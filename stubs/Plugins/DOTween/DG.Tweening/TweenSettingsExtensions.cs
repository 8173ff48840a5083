// Stand-in for DOTween (DG.Tweening): the chained settings SetEase, SetDelay and OnComplete.
using DG.Tweening.Core;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        /// <summary>
        /// A Sequence ignores the curve set here, because its Render passes the time through
        /// unchanged; DOTween eases a sequence's whole timeline.
        /// </summary>
        public static T SetEase<T>(this T tween, Ease ease) where T : Tween
        {
            tween.curve = EaseCurves.For(ease);
            return tween;
        }

        public static T SetDelay<T>(this T tween, float delay) where T : Tween
        {
            tween.delay = delay;
            return tween;
        }

        public static T OnComplete<T>(this T tween, TweenCallback action) where T : Tween
        {
            tween.onComplete = action;
            return tween;
        }
    }
}
