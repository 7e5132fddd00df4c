// Stand-in for DOTween's Ease (DG.Tweening): the easing curves the game uses.
using System;

namespace DG.Tweening
{
    /// <summary>
    /// Only some curves exist here, and Linear is value 0. DOTween's Ease starts with Unset and has
    /// many more curves, so numeric values and unlisted names differ.
    /// </summary>
    public enum Ease
    {
        Linear,
        InSine,
        OutSine,
        InOutSine,
        OutQuad,
        OutQuint,
        InExpo,
        OutExpo,
        InOutExpo,
        OutBack,
        InOutBack,
        OutElastic,
        OutBounce
    }

    internal static class EaseCurves
    {
        /// <summary>
        /// Maps time 0..1 to progress; Back and Elastic overshoot past 1. overshoot is the Back overshoot or
        /// the Elastic amplitude.
        /// </summary>
        internal static float Evaluate(Ease ease, float t, float overshoot)
        {
            if (t <= 0f)
            {
                return 0f;
            }
            if (t >= 1f)
            {
                return 1f;
            }
            double x = t;
            double s = overshoot;
            switch (ease)
            {
                case Ease.InSine:
                    return (float)(1 - Math.Cos(x * Math.PI / 2));
                case Ease.OutSine:
                    return (float)Math.Sin(x * Math.PI / 2);
                case Ease.InOutSine:
                    return (float)(-(Math.Cos(Math.PI * x) - 1) / 2);
                case Ease.OutQuad:
                    return (float)(1 - (1 - x) * (1 - x));
                case Ease.OutQuint:
                    return (float)(1 - Math.Pow(1 - x, 5));
                case Ease.InExpo:
                    return (float)Math.Pow(2, 10 * x - 10);
                case Ease.OutExpo:
                    return (float)(1 - Math.Pow(2, -10 * x));
                case Ease.InOutExpo:
                    return (float)(x < 0.5 ? Math.Pow(2, 20 * x - 10) / 2 : (2 - Math.Pow(2, -20 * x + 10)) / 2);
                case Ease.OutBack:
                    return (float)(1 + (s + 1) * Math.Pow(x - 1, 3) + s * Math.Pow(x - 1, 2));
                case Ease.InOutBack:
                {
                    double s2 = s * 1.525;
                    return (float)(x < 0.5
                        ? Math.Pow(2 * x, 2) * ((s2 + 1) * 2 * x - s2) / 2
                        : (Math.Pow(2 * x - 2, 2) * ((s2 + 1) * (2 * x - 2) + s2) + 2) / 2);
                }
                case Ease.OutElastic:
                {
                    // The Elastic period is fixed at 0.3 here, while DOTween lets SetEase set the
                    // period.
                    const double period = 0.3;
                    double a = s;
                    double shift;
                    if (a < 1)
                    {
                        a = 1;
                        shift = period / 4;
                    }
                    else
                    {
                        shift = period / (2 * Math.PI) * Math.Asin(1 / a);
                    }
                    return (float)(a * Math.Pow(2, -10 * x) * Math.Sin((x - shift) * 2 * Math.PI / period) + 1);
                }
                case Ease.OutBounce:
                    return (float)Bounce(x);
                default:
                    return t;
            }
        }

        private static double Bounce(double x)
        {
            const double n = 7.5625;
            const double d = 2.75;
            if (x < 1 / d)
            {
                return n * x * x;
            }
            if (x < 2 / d)
            {
                x -= 1.5 / d;
                return n * x * x + 0.75;
            }
            if (x < 2.5 / d)
            {
                x -= 2.25 / d;
                return n * x * x + 0.9375;
            }
            x -= 2.625 / d;
            return n * x * x + 0.984375;
        }
    }
}
