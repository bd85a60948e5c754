// Stand-in for DOTween's Physics2D module: Rigidbody2D move and rotate tweens, applied with MovePosition/MoveRotation.
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTweenModulePhysics2D
    {
        public static Tweener DOMove(this Rigidbody2D target, Vector2 endValue, float duration, bool snapping = false)
        {
            return Values.Vector2(target, () => target.position, v => target.MovePosition(v), endValue, duration, snapping);
        }

        public static Tweener DORotate(this Rigidbody2D target, float endValue, float duration)
        {
            return Values.Float(target, () => target.rotation, v => target.MoveRotation(v), endValue, duration, false);
        }
    }
}
