// Stand-in for DOTween (DG.Tweening): the static entry points, DOVirtual, the getter/setter delegates and the shortcut
// extensions the game calls on Transform.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        public static Tweener To(Core.DOGetter<Color> getter, Core.DOSetter<Color> setter, Color endValue, float duration)
        {
            return Tweener.Create(getter, setter, endValue, duration, (a, b, t) => new Color(
                a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t), null);
        }

        public static Sequence Sequence()
        {
            return new Sequence();
        }
    }

    public static class DOVirtual
    {
        // The value at lifetimePercentage (0..1) of the way from 'from' to 'to' on the ease curve.
        public static float EasedValue(float from, float to, float lifetimePercentage, Ease easeType)
        {
            float t = lifetimePercentage;
            float eased;
            // Only InSine and OutSine have their own curves here, and every other ease falls to
            // OutQuad, whereas DOTween computes each Ease type by its own curve.
            switch (easeType)
            {
                case Ease.InSine:
                    eased = 1f - (float)Math.Cos(t * Math.PI / 2.0);
                    break;
                case Ease.OutSine:
                    eased = (float)Math.Sin(t * Math.PI / 2.0);
                    break;
                default:
                    // Unset takes DOTween's default ease, OutQuad
                    eased = -t * (t - 2f);
                    break;
            }
            return from + (to - from) * eased;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return Tweener.Create(() => target.localPosition, x => target.localPosition = x, endValue, duration, LerpVector3, target);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            return Tweener.Create(() => target.localPosition.x, x =>
            {
                Vector3 position = target.localPosition;
                target.localPosition = new Vector3(x, position.y, position.z);
            }, endValue, duration, (a, b, t) => a + (b - a) * t, target);
        }

        // Rotates by the shortest way to the end euler angles.
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration)
        {
            return Tweener.Create(() => target.eulerAngles, x => target.eulerAngles = x, endValue, duration, LerpAngles, target);
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration)
        {
            return Tweener.Create(() => target.localRotation.eulerAngles, x => target.localRotation = Quaternion.Euler(x), endValue, duration, LerpAngles, target);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Tweener.Create(() => target.localScale, x => target.localScale = x, endValue, duration, LerpVector3, target);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        // Kills the running tweens whose target this is, without their callbacks.
        public static void DOKill(this Component target)
        {
            DOTweenRunner.Kill(target);
        }

        // Each euler angle turns by the shortest way.
        private static Vector3 LerpAngles(Vector3 a, Vector3 b, float t)
        {
            return new Vector3(a.x + ShortestAngle(a.x, b.x) * t, a.y + ShortestAngle(a.y, b.y) * t, a.z + ShortestAngle(a.z, b.z) * t);
        }

        // The turn in degrees from a to b, in [-180, 180).
        private static float ShortestAngle(float a, float b)
        {
            float delta = (b - a) % 360f;
            if (delta >= 180f)
            {
                delta -= 360f;
            }
            else if (delta < -180f)
            {
                delta += 360f;
            }
            return delta;
        }

        private static Vector3 LerpVector3(Vector3 a, Vector3 b, float t)
        {
            return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening.Core.Enums
{
}
