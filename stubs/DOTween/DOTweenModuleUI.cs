// Stand-in for DOTween's UI module: RectTransform, Image, Text and CanvasGroup tweens.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTweenModuleUI
    {
        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return Values.Vector2(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration, snapping);
        }

        public static Tweener DOColor(this Image target, Color endValue, float duration)
        {
            return Values.Color(target, () => target.color, c => target.color = c, endValue, duration);
        }

        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            return Values.Alpha(target, () => target.color, c => target.color = c, endValue, duration);
        }

        /// <summary>The end value is kept within 0..1.</summary>
        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
        {
            float end = endValue < 0f ? 0f : (endValue > 1f ? 1f : endValue);
            return Values.Float(target, () => target.fillAmount, v => target.fillAmount = v, end, duration, false);
        }

        public static Tweener DOColor(this Text target, Color endValue, float duration)
        {
            return Values.Color(target, () => target.color, c => target.color = c, endValue, duration);
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return Values.Float(target, () => target.alpha, v => target.alpha = v, endValue, duration, false);
        }
    }
}
