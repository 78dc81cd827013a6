// Stand-in for DOTween (Demigiant), namespace DG.Tweening: the Ease curves that src names, written as the usual
// easing equations (progress 0..1 in, eased progress out).
using System;

namespace DG.Tweening
{
    public enum Ease
    {
        Linear,
        OutSine,
        InQuad,
        OutQuad,
        InOutQuad,
        InCubic,
        OutCubic,
        InOutCubic,
        OutQuart,
        InOutQuart,
        InQuint,
        OutQuint,
        InExpo,
        OutExpo,
        InCirc,
        OutCirc,
        InOutCirc,
        InElastic,
        OutElastic,
        InBack,
        OutBack
    }

    internal static class EaseCurve
    {
        private const double BACK = 1.70158;

        public static float Evaluate(Ease ease, float p)
        {
            if (p <= 0f)
            {
                return 0f;
            }
            if (p >= 1f)
            {
                return 1f;
            }
            double t = p;
            double r;
            switch (ease)
            {
                case Ease.Linear: r = t; break;
                case Ease.OutSine: r = Math.Sin(t * Math.PI / 2); break;
                case Ease.InQuad: r = t * t; break;
                case Ease.OutQuad: r = 1 - (1 - t) * (1 - t); break;
                case Ease.InOutQuad: r = t < 0.5 ? 2 * t * t : 1 - Math.Pow(-2 * t + 2, 2) / 2; break;
                case Ease.InCubic: r = t * t * t; break;
                case Ease.OutCubic: r = 1 - Math.Pow(1 - t, 3); break;
                case Ease.InOutCubic: r = t < 0.5 ? 4 * t * t * t : 1 - Math.Pow(-2 * t + 2, 3) / 2; break;
                case Ease.OutQuart: r = 1 - Math.Pow(1 - t, 4); break;
                case Ease.InOutQuart: r = t < 0.5 ? 8 * Math.Pow(t, 4) : 1 - Math.Pow(-2 * t + 2, 4) / 2; break;
                case Ease.InQuint: r = Math.Pow(t, 5); break;
                case Ease.OutQuint: r = 1 - Math.Pow(1 - t, 5); break;
                case Ease.InExpo: r = Math.Pow(2, 10 * t - 10); break;
                case Ease.OutExpo: r = 1 - Math.Pow(2, -10 * t); break;
                case Ease.InCirc: r = 1 - Math.Sqrt(1 - t * t); break;
                case Ease.OutCirc: r = Math.Sqrt(1 - (t - 1) * (t - 1)); break;
                case Ease.InOutCirc: r = t < 0.5 ? (1 - Math.Sqrt(1 - 4 * t * t)) / 2 : (Math.Sqrt(1 - Math.Pow(-2 * t + 2, 2)) + 1) / 2; break;
                case Ease.InElastic: r = -Math.Pow(2, 10 * t - 10) * Math.Sin((t * 10 - 10.75) * (2 * Math.PI / 3)); break;
                case Ease.OutElastic: r = Math.Pow(2, -10 * t) * Math.Sin((t * 10 - 0.75) * (2 * Math.PI / 3)) + 1; break;
                case Ease.InBack: r = (BACK + 1) * t * t * t - BACK * t * t; break;
                case Ease.OutBack: r = 1 + (BACK + 1) * Math.Pow(t - 1, 3) + BACK * Math.Pow(t - 1, 2); break;
                default: r = t; break;
            }
            return (float)r;
        }
    }
}
