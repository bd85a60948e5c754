// Stand-in for DOTween's Sprite module: SpriteRenderer colour and fade tweens.
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTweenModuleSprite
    {
        public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration)
        {
            return Values.Color(target, () => target.color, c => target.color = c, endValue, duration);
        }

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return Values.Alpha(target, () => target.color, c => target.color = c, endValue, duration);
        }

        /// <summary>
        /// Adds, step by step, the change from the colour found at start to the end colour, so several
        /// blendable tweens on one renderer add up instead of overwriting each other.
        /// </summary>
        public static Tweener DOBlendableColor(this SpriteRenderer target, Color endValue, float duration)
        {
            return new Tweener(target, duration, t =>
            {
                Color from = target.color;
                Color change = t.isRelative
                    ? endValue
                    : new Color(endValue.r - from.r, endValue.g - from.g, endValue.b - from.b, endValue.a - from.a);
                float applied = 0f;
                return e =>
                {
                    float step = e - applied;
                    applied = e;
                    Color c = target.color;
                    target.color = new Color(c.r + change.r * step, c.g + change.g * step, c.b + change.b * step, c.a + change.a * step);
                };
            });
        }
    }
}
