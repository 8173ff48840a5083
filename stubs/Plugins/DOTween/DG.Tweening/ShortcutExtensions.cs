// Stand-in for DOTween (DG.Tweening): the DO… shortcuts on Transform, RectTransform and CanvasGroup that the game calls.
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        /// <summary>
        /// DOTween's DOMove, DOMoveY, DOLocalMove and DOLocalMoveY also take an optional snapping
        /// flag; these four don't, so a call that passes one won't compile.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration) =>
            Tweener.Play(target, duration, () =>
            {
                Vector3 from = target.position;
                return t => target.position = Interpolate.Lerp(from, endValue, t);
            });

        public static Tweener DOMoveY(this Transform target, float endValue, float duration) =>
            Tweener.Play(target, duration, () =>
            {
                float from = target.position.y;
                return t =>
                {
                    Vector3 p = target.position;
                    p.y = Interpolate.Lerp(from, endValue, t);
                    target.position = p;
                };
            });

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration) =>
            Tweener.Play(target, duration, () =>
            {
                Vector3 from = target.localPosition;
                return t => target.localPosition = Interpolate.Lerp(from, endValue, t);
            });

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration) =>
            Tweener.Play(target, duration, () =>
            {
                float from = target.localPosition.y;
                return t =>
                {
                    Vector3 p = target.localPosition;
                    p.y = Interpolate.Lerp(from, endValue, t);
                    target.localPosition = p;
                };
            });

        // snapping rounds the tweened values to whole numbers.
        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false) =>
            Tweener.Play(target, duration, () =>
            {
                float from = target.anchoredPosition.x;
                return t =>
                {
                    Vector2 p = target.anchoredPosition;
                    p.x = Interpolate.Snap(Interpolate.Lerp(from, endValue, t), snapping);
                    target.anchoredPosition = p;
                };
            });

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false) =>
            Tweener.Play(target, duration, () =>
            {
                float from = target.anchoredPosition.y;
                return t =>
                {
                    Vector2 p = target.anchoredPosition;
                    p.y = Interpolate.Snap(Interpolate.Lerp(from, endValue, t), snapping);
                    target.anchoredPosition = p;
                };
            });

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false) =>
            Tweener.Play(target, duration, () =>
            {
                Vector2 from = target.sizeDelta;
                return t => target.sizeDelta = new Vector2(
                    Interpolate.Snap(Interpolate.Lerp(from.x, endValue.x, t), snapping),
                    Interpolate.Snap(Interpolate.Lerp(from.y, endValue.y, t), snapping));
            });

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) =>
            Tweener.Play(target, duration, () =>
            {
                float from = target.alpha;
                return t => target.alpha = Interpolate.Lerp(from, endValue, t);
            });
    }
}
