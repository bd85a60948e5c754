// Stand-in for DOTween's easing equations: maps a tween's linear progress (0..1) to its eased progress.
using System;

namespace DG.Tweening
{
    internal static class EaseCurves
    {
        internal const float DefaultOvershoot = 1.70158f;

        internal static double Evaluate(Tween t, double x)
        {
            // A curve is read here at the raw progress. DOTween first multiplies the progress by
            // the time of the curve's last key, so a curve whose last key is not at time 1 eases
            // differently in this stub.
            if (t.curve != null)
            {
                return t.curve.Evaluate((float)x);
            }
            if (x <= 0)
            {
                return 0;
            }
            if (x >= 1)
            {
                return 1;
            }
            switch (t.ease)
            {
                case Ease.Linear:
                    return x;
                case Ease.InSine:
                    return 1 - Math.Cos(x * Math.PI / 2);
                case Ease.OutSine:
                    return Math.Sin(x * Math.PI / 2);
                case Ease.InOutSine:
                    return (1 - Math.Cos(x * Math.PI)) / 2;
                case Ease.InQuad:
                    return x * x;
                case Ease.InOutQuad:
                    return x < 0.5 ? 2 * x * x : 1 - 2 * (1 - x) * (1 - x);
                case Ease.InCubic:
                    return x * x * x;
                case Ease.OutCubic:
                    return 1 - Math.Pow(1 - x, 3);
                case Ease.InOutCubic:
                    return x < 0.5 ? 4 * x * x * x : 1 - 4 * Math.Pow(1 - x, 3);
                case Ease.InOutQuart:
                    return x < 0.5 ? 8 * Math.Pow(x, 4) : 1 - 8 * Math.Pow(1 - x, 4);
                case Ease.InExpo:
                    return Math.Pow(2, 10 * (x - 1));
                case Ease.InCirc:
                    return 1 - Math.Sqrt(1 - x * x);
                case Ease.OutCirc:
                    return Math.Sqrt(1 - (x - 1) * (x - 1));
                case Ease.InOutCirc:
                    return x < 0.5
                        ? (1 - Math.Sqrt(1 - 4 * x * x)) / 2
                        : (1 + Math.Sqrt(1 - (2 * x - 2) * (2 * x - 2))) / 2;
                case Ease.OutElastic:
                    return OutElastic(x, t.overshoot, t.period);
                default:
                    // OutQuad, also the default ease of a tweener.
                    return 1 - (1 - x) * (1 - x);
            }
        }

        /// <summary>
        /// A decaying sine that overshoots 1 and settles on it. The amplitude (at least 1) sets how
        /// far the first swing goes, the period (0.3 when not given) how fast it swings.
        /// </summary>
        static double OutElastic(double x, double amplitude, double period)
        {
            // Here a period that is given counts in fractions of one loop, and any non-positive
            // value falls back to 0.3. DOTween counts a given period in seconds and falls back
            // only on exactly 0, then using 0.3 of the duration, which gives the same default
            // swing.
            if (period <= 0)
            {
                period = 0.3;
            }
            double shift;
            if (amplitude < 1)
            {
                amplitude = 1;
                shift = period / 4;
            }
            else
            {
                shift = period / (2 * Math.PI) * Math.Asin(1 / amplitude);
            }
            return amplitude * Math.Pow(2, -10 * x) * Math.Sin((x - shift) * (2 * Math.PI) / period) + 1;
        }
    }
}
