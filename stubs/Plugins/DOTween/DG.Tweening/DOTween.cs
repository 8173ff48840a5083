// Stand-in for DOTween (DG.Tweening): the DOTween entry point, Ease and TweenCallback, only what the game calls.
using DG.Tweening.Core;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Linear,
        InSine,
        OutSine,
        OutExpo,
        OutBack,
    }

    public static class DOTween
    {
        /// <summary>A new empty sequence; it plays from the next tween update.</summary>
        public static Sequence Sequence()
        {
            var sequence = new Sequence();
            TweenRunner.Add(sequence);
            return sequence;
        }
    }
}
