// Stand-in for DOTween (DG.Tweening): the tween core, advanced by StubEngine.Engine.OnFrame on scaled or unscaled time.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate void TweenCallback<in T>(T value);
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public enum LoopType
    {
        Restart,
        Yoyo
    }

    public enum RotateMode
    {
        Fast
    }

    /// <summary>
    /// A running tween: waits its delay, then runs its loops of `duration` seconds. Within one update the
    /// order is onUpdate, then per finished loop the DelayedCall callback and onStepComplete, then
    /// onComplete after the last loop; a finished tween kills itself. Kill() without complete never runs onComplete.
    /// </summary>
    public class Tween
    {
        public TweenCallback onComplete;
        public TweenCallback onUpdate;
        public TweenCallback onStepComplete;

        internal object target;
        internal float duration;
        internal float delay;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Ease ease = Ease.OutQuad;
        internal float overshoot = 1.70158f;
        internal bool isIndependentUpdate;
        internal TweenCallback stepCallback;
        internal bool active = true;
        internal bool playing = true;
        internal int createdFrame;

        private bool started;
        private float delayElapsed;
        private float elapsed;
        private int completedLoops;

        internal virtual void Startup()
        {
        }

        internal virtual void Apply(float easedPosition)
        {
        }

        private float Position(float t)
        {
            bool forward = loopType != LoopType.Yoyo || completedLoops % 2 == 0;
            return EaseCurves.Evaluate(ease, forward ? t : 1f - t, overshoot);
        }

        internal void Advance(float dt)
        {
            if (!active || !playing)
            {
                return;
            }
            // Safe mode: a tween whose target was destroyed is killed silently.
            if (target is UnityEngine.Object uo && uo == null)
            {
                KillTween(false);
                return;
            }
            if (delayElapsed < delay)
            {
                delayElapsed += dt;
                if (delayElapsed < delay)
                {
                    return;
                }
                dt = delayElapsed - delay;
            }
            if (!started)
            {
                started = true;
                Startup();
            }
            elapsed += dt;
            while (true)
            {
                if (duration > 0f && elapsed < duration)
                {
                    Apply(Position(elapsed / duration));
                    Fire(onUpdate);
                    return;
                }
                elapsed = duration > 0f ? elapsed - duration : 0f;
                Apply(Position(1f));
                completedLoops++;
                bool last = loops >= 0 && completedLoops >= loops;
                Fire(onUpdate);
                Fire(stepCallback);
                if (!active)
                {
                    return;
                }
                Fire(onStepComplete);
                if (!active)
                {
                    return;
                }
                if (last)
                {
                    Fire(onComplete);
                    KillTween(false);
                    return;
                }
                if (duration <= 0f)
                {
                    return;
                }
            }
        }

        internal void KillTween(bool complete)
        {
            if (!active)
            {
                return;
            }
            if (complete)
            {
                if (!started)
                {
                    started = true;
                    Startup();
                }
                if (loops > 0)
                {
                    completedLoops = loops - 1;
                }
                Apply(Position(1f));
                Fire(stepCallback);
                Fire(onStepComplete);
                Fire(onComplete);
            }
            active = false;
        }

        internal static void Fire(TweenCallback callback)
        {
            if (callback == null)
            {
                return;
            }
            // Safe mode: an exception in a callback is reported and does not stop the other tweens.
            try
            {
                callback();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("DOTween: exception in a tween callback: " + e);
            }
        }
    }

    /// <summary>
    /// A tween that drives a value of its target.
    /// </summary>
    public class Tweener : Tween
    {
        internal virtual void SetFrom()
        {
        }
    }

    internal sealed class ValueTween<T> : Tweener
    {
        private readonly Func<T> get;
        private readonly Action<T> set;
        private readonly Func<T, T, float, T> lerp;
        private T start;
        private T end;
        private bool fromMode;

        internal ValueTween(Func<T> get, Action<T> set, Func<T, T, float, T> lerp, T end)
        {
            this.get = get;
            this.set = set;
            this.lerp = lerp;
            this.end = end;
        }

        internal override void Startup()
        {
            if (!fromMode)
            {
                start = get();
            }
        }

        internal override void Apply(float easedPosition)
        {
            set(lerp(start, end, easedPosition));
        }

        /// <summary>
        /// From(): the target snaps to the given value now and tweens back to the value it had.
        /// </summary>
        internal override void SetFrom()
        {
            T current = get();
            start = end;
            end = current;
            fromMode = true;
            set(start);
        }
    }

    /// <summary>
    /// Shakes and punches: an offset that dies out over the tween, around the value it had at start.
    /// </summary>
    internal sealed class OffsetTween : Tweener
    {
        private readonly Func<UnityEngine.Vector3> get;
        private readonly Action<UnityEngine.Vector3> set;
        private readonly Func<float, UnityEngine.Vector3> offset;
        private UnityEngine.Vector3 origin;

        internal OffsetTween(Func<UnityEngine.Vector3> get, Action<UnityEngine.Vector3> set, Func<float, UnityEngine.Vector3> offset)
        {
            this.get = get;
            this.set = set;
            this.offset = offset;
            ease = Ease.Linear;
        }

        internal override void Startup()
        {
            origin = get();
        }

        internal override void Apply(float easedPosition)
        {
            set(origin + offset(easedPosition));
        }
    }

    public static class DOTween
    {
        /// <summary>
        /// Global speed of every tween, scaled and unscaled alike.
        /// </summary>
        public static float timeScale = 1f;

        private static readonly List<Tween> tweens = new List<Tween>();
        private static bool hooked;

        internal static T Add<T>(T tween) where T : Tween
        {
            if (!hooked)
            {
                hooked = true;
                StubEngine.Engine.OnFrame += Update;
            }
            // A tween first moves on the frame after the one it was made in, never inside the call that made it.
            tween.createdFrame = StubEngine.Engine.FrameCount;
            tweens.Add(tween);
            return tween;
        }

        private static void Update(float scaledDelta, float unscaledDelta)
        {
            int frame = StubEngine.Engine.FrameCount;
            foreach (Tween t in tweens.ToArray())
            {
                if (!t.active || t.createdFrame == frame)
                {
                    continue;
                }
                float dt = (t.isIndependentUpdate ? unscaledDelta : scaledDelta) * timeScale;
                try
                {
                    t.Advance(dt);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("DOTween: tween killed after an exception: " + e);
                    t.KillTween(false);
                }
            }
            tweens.RemoveAll(t => !t.active);
        }

        internal static int KillTarget(object target, bool complete)
        {
            int count = 0;
            foreach (Tween t in tweens.ToArray())
            {
                if (t.active && ReferenceEquals(t.target, target))
                {
                    t.KillTween(complete);
                    count++;
                }
            }
            return count;
        }

        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            var t = new ValueTween<int>(() => getter(), v => setter(v),
                (a, b, e) => (int)Math.Round(a + (b - a) * (double)e), endValue);
            t.duration = duration;
            return Add(t);
        }
    }

    public static class DOVirtual
    {
        /// <summary>
        /// The callback runs at the end of each loop (so with SetLoops(-1) once per delay, the first after
        /// one delay); OnComplete, if set, runs after it on the last loop.
        /// </summary>
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            var t = new Tween();
            t.duration = delay;
            t.stepCallback = callback;
            t.isIndependentUpdate = ignoreTimeScale;
            t.ease = Ease.Linear;
            return DOTween.Add(t);
        }

        public static Tweener Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate)
        {
            float value = from;
            var t = new ValueTween<float>(() => value, v =>
            {
                value = v;
                onVirtualUpdate(v);
            }, (a, b, e) => a + (b - a) * e, to);
            t.duration = duration;
            return DOTween.Add(t);
        }
    }

    /// <summary>
    /// Chain settings; each returns the tween it was called on.
    /// </summary>
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease, float overshoot) where T : Tween
        {
            t.ease = ease;
            t.overshoot = overshoot;
            return t;
        }

        /// <summary>
        /// true: runs on unscaled time, independent of Time.timeScale.
        /// </summary>
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            t.isIndependentUpdate = isIndependentUpdate;
            return t;
        }

        /// <summary>
        /// -1 loops forever.
        /// </summary>
        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            t.loops = loops == 0 ? 1 : loops;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loops = loops == 0 ? 1 : loops;
            t.loopType = loopType;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onUpdate = action;
            return t;
        }

        public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onStepComplete = action;
            return t;
        }

        public static T From<T>(this T t) where T : Tweener
        {
            t.SetFrom();
            return t;
        }
    }

    /// <summary>
    /// Control calls; harmless on null, finished or killed tweens.
    /// </summary>
    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t != null)
            {
                t.KillTween(complete);
            }
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            if (t != null)
            {
                t.playing = false;
            }
            return t;
        }

        public static T Play<T>(this T t) where T : Tween
        {
            if (t != null)
            {
                t.playing = true;
            }
            return t;
        }
    }
}
