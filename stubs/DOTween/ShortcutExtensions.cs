// Stand-in for DOTween's shortcut extensions (DG.Tweening): DO* methods that really move, scale, rotate, shake and fade their targets.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        private static float LerpF(float a, float b, float e)
        {
            return a + (b - a) * e;
        }

        private static Vector3 LerpV3(Vector3 a, Vector3 b, float e)
        {
            return new Vector3(LerpF(a.x, b.x, e), LerpF(a.y, b.y, e), LerpF(a.z, b.z, e));
        }

        private static Vector2 LerpV2(Vector2 a, Vector2 b, float e)
        {
            return new Vector2(LerpF(a.x, b.x, e), LerpF(a.y, b.y, e));
        }

        private static Color LerpColor(Color a, Color b, float e)
        {
            return new Color(LerpF(a.r, b.r, e), LerpF(a.g, b.g, e), LerpF(a.b, b.b, e), LerpF(a.a, b.a, e));
        }

        /// <summary>
        /// Euler angles by the shortest way round on each axis (RotateMode.Fast).
        /// </summary>
        private static Vector3 LerpAngles(Vector3 a, Vector3 b, float e)
        {
            return new Vector3(a.x + Wrap(b.x - a.x) * e, a.y + Wrap(b.y - a.y) * e, a.z + Wrap(b.z - a.z) * e);
        }

        private static float Wrap(float angle)
        {
            angle %= 360f;
            if (angle > 180f)
            {
                angle -= 360f;
            }
            else if (angle < -180f)
            {
                angle += 360f;
            }
            return angle;
        }

        private static Tweener Make<T>(object target, Func<T> get, Action<T> set, Func<T, T, float, T> lerp, T end, float duration)
        {
            var t = new ValueTween<T>(get, set, lerp, end);
            t.target = target;
            t.duration = duration;
            return DOTween.Add(t);
        }

        private static Tweener MakeOffset(object target, Func<Vector3> get, Action<Vector3> set, Func<float, Vector3> offset, float duration)
        {
            var t = new OffsetTween(get, set, offset);
            t.target = target;
            t.duration = duration;
            return DOTween.Add(t);
        }

        /// <summary>
        /// A shake: a wobble of `vibrato` swings per tween on each axis that dies out to zero at the end.
        /// </summary>
        private static Vector3 Shake(Vector3 strength, int vibrato, float t)
        {
            double w = 2 * Math.PI * Math.Max(1, vibrato) * t;
            float decay = 1f - t;
            return new Vector3(strength.x * decay * (float)Math.Sin(w),
                strength.y * decay * (float)Math.Cos(w * 1.3),
                strength.z * decay * (float)Math.Sin(w * 0.7 + 1));
        }

        // ---- Transform

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Make(target, () => target.localScale, v => target.localScale = v, LerpV3, endValue, duration);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return Make(target, () => target.position, v => target.position = v, LerpV3, endValue, duration);
        }

        public static Tweener DOMoveX(this Transform target, float endValue, float duration)
        {
            return Make(target, () => target.position.x, v =>
            {
                Vector3 p = target.position;
                target.position = new Vector3(v, p.y, p.z);
            }, LerpF, endValue, duration);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return Make(target, () => target.localPosition, v => target.localPosition = v, LerpV3, endValue, duration);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return Make(target, () => target.localPosition.y, v =>
            {
                Vector3 p = target.localPosition;
                target.localPosition = new Vector3(p.x, v, p.z);
            }, LerpF, endValue, duration);
        }

        /// <summary>
        /// mode is ignored here and in DOLocalRotate: every rotation takes the shortest way on each
        /// axis. DOTween honours the other RotateMode values, such as FastBeyond360 and the
        /// axis-add modes.
        /// </summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Make(target, () => target.eulerAngles, v => target.eulerAngles = v, LerpAngles, endValue, duration);
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Make(target, () => target.localEulerAngles, v => target.localEulerAngles = v, LerpAngles, endValue, duration);
        }

        /// <summary>
        /// randomness is ignored here, in DOShakeScale and in DOShakePosition. The offset is a
        /// fixed sine pattern that fades linearly to zero, while DOTween's shakes move in random
        /// directions.
        /// </summary>
        public static Tweener DOShakeRotation(this Transform target, float duration, float strength = 90f, int vibrato = 10, float randomness = 90f)
        {
            var s = new Vector3(strength, strength, strength);
            return MakeOffset(target, () => target.localEulerAngles, v => target.localEulerAngles = v,
                t => Shake(s, vibrato, t), duration);
        }

        public static Tweener DOShakeScale(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f)
        {
            var s = new Vector3(strength, strength, strength);
            return MakeOffset(target, () => target.localScale, v => target.localScale = v,
                t => Shake(s, vibrato, t), duration);
        }

        /// <summary>
        /// Swings towards `punch` and back, `vibrato` times, dying out to the start rotation.
        /// </summary>
        public static Tweener DOPunchRotation(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            // elasticity is ignored here, unlike DOTween, where it sets how far the punch swings
            // back past the start value.
            return MakeOffset(target, () => target.localEulerAngles, v => target.localEulerAngles = v, t =>
            {
                float k = (1f - t) * (float)Math.Sin(2 * Math.PI * Math.Max(1, vibrato) * t);
                return new Vector3(punch.x * k, punch.y * k, punch.z * k);
            }, duration);
        }

        // ---- RectTransform

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
        {
            return Make(target, () => target.anchoredPosition, v => target.anchoredPosition = v, LerpV2, endValue, duration);
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration)
        {
            return Make(target, () => target.anchoredPosition.y, v =>
            {
                Vector2 p = target.anchoredPosition;
                target.anchoredPosition = new Vector2(p.x, v);
            }, LerpF, endValue, duration);
        }

        public static Tweener DOAnchorPos3DX(this RectTransform target, float endValue, float duration)
        {
            return Make(target, () => target.anchoredPosition3D.x, v =>
            {
                Vector3 p = target.anchoredPosition3D;
                target.anchoredPosition3D = new Vector3(v, p.y, p.z);
            }, LerpF, endValue, duration);
        }

        // ---- Camera, Light

        public static Tweener DOFieldOfView(this Camera target, float endValue, float duration)
        {
            return Make(target, () => target.fieldOfView, v => target.fieldOfView = v, LerpF, endValue, duration);
        }

        public static Tweener DOShakePosition(this Camera target, float duration, float strength = 3f, int vibrato = 10, float randomness = 90f)
        {
            var s = new Vector3(strength, strength, strength);
            Transform tf = target.transform;
            return MakeOffset(target, () => tf.position, v => tf.position = v, t => Shake(s, vibrato, t), duration);
        }

        public static Tweener DOColor(this Light target, Color endValue, float duration)
        {
            return Make(target, () => target.color, v => target.color = v, LerpColor, endValue, duration);
        }

        // ---- UI

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return Make(target, () => target.alpha, v => target.alpha = v, LerpF, endValue, duration);
        }

        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            return Make(target, () => target.color.a, v =>
            {
                Color c = target.color;
                target.color = new Color(c.r, c.g, c.b, v);
            }, LerpF, endValue, duration);
        }

        /// <summary>
        /// Also covers TextMeshProUGUI, a Graphic.
        /// </summary>
        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return Make(target, () => target.color, v => target.color = v, LerpColor, endValue, duration);
        }

        // ---- Kill by target

        /// <summary>
        /// Kills the tweens whose target is exactly this object, without completing them unless asked;
        /// the values stay where the tweens left them. Returns how many were killed.
        /// </summary>
        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.KillTarget(target, complete);
        }
    }
}
