// Stand-in for DOTween (DG.Tweening.Core): the ease curves (progress 0..1 to eased progress; 1 maps to 1).
using System;

namespace DG.Tweening.Core
{
    internal static class EaseCurves
    {
        // A tween without SetEase eases out quadratically, as DOTween's default does.
        internal static readonly Func<float, float> Default = x => 1f - (1f - x) * (1f - x);

        private const double HalfPi = Math.PI / 2;
        private const double Overshoot = 1.70158;

        internal static Func<float, float> For(Ease ease)
        {
            switch (ease)
            {
                case Ease.Linear: return x => x;
                case Ease.InSine: return x => (float)(1 - Math.Cos(x * HalfPi));
                case Ease.OutSine: return x => (float)Math.Sin(x * HalfPi);
                case Ease.OutExpo: return x => x >= 1f ? 1f : (float)(1 - Math.Pow(2, -10 * x));
                case Ease.OutBack:
                    return x =>
                    {
                        double u = x - 1;
                        return (float)(1 + (Overshoot + 1) * u * u * u + Overshoot * u * u);
                    };
                default: return Default;
            }
        }
    }
}
