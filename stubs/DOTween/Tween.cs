// Stand-in for DOTween (DG.Tweening): tweens move their target to the end value over their duration on the stand-in
// clock, with the ease applied, then run their callbacks; a hidden runner object advances them every frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Unset,
        InSine,
        OutSine,
    }

    public abstract class Tween
    {
        internal float duration;
        internal Ease ease;
        internal bool isIndependentUpdate;
        internal TweenCallback onComplete;
        internal bool killed;
        internal bool completed;
        private float _elapsed;

        // Kill(true) first takes the tween to its end and runs its callbacks.
        public void Kill(bool complete = false)
        {
            if (killed)
            {
                return;
            }
            if (complete)
            {
                GoTo(duration);
                Finish();
            }
            killed = true;
        }

        // Sets the tween to the given time from its start.
        internal abstract void GoTo(float time);

        // Advances by one frame's time; true once the tween is done.
        internal bool Advance(float deltaTime)
        {
            if (killed)
            {
                return true;
            }
            _elapsed += deltaTime;
            GoTo(_elapsed);
            if (!killed && _elapsed >= duration)
            {
                Finish();
                killed = true;
            }
            return killed;
        }

        internal void Finish()
        {
            if (completed || killed)
            {
                return;
            }
            completed = true;
            if (onComplete != null)
            {
                onComplete();
            }
        }
    }

    public class Tweener : Tween
    {
        private readonly Action _startup;
        private readonly Action<float> _apply;
        internal readonly UnityEngine.Object _target;
        private readonly bool _hasTarget;
        private bool _started;

        // startup reads the start value; apply sets the value for an eased fraction (1 = the end value).
        internal Tweener(Action startup, Action<float> apply, float duration, UnityEngine.Object target)
        {
            _startup = startup;
            _apply = apply;
            this.duration = duration;
            _target = target;
            _hasTarget = !ReferenceEquals(target, null);
            DOTweenRunner.Add(this);
        }

        internal override void GoTo(float time)
        {
            // Like DOTween's safe mode: a tween whose target was destroyed is killed without callbacks.
            if (_hasTarget && _target == null)
            {
                killed = true;
                return;
            }
            if (!_started)
            {
                _started = true;
                _startup();
            }
            float t = duration > 0f ? Mathf.Clamp01(time / duration) : 1f;
            _apply(t >= 1f ? 1f : DOVirtual.EasedValue(0f, 1f, t, ease));
        }

        internal static Tweener Create<T>(Core.DOGetter<T> getter, Core.DOSetter<T> setter, T endValue, float duration,
            Func<T, T, float, T> lerp, UnityEngine.Object target)
        {
            T start = default(T);
            return new Tweener(() => start = getter(), t => setter(t >= 1f ? endValue : lerp(start, endValue, t)), duration, target);
        }
    }

    // Parts run in the order of their place on the sequence's timeline; Join starts a part with the last one added.
    public class Sequence : Tween
    {
        private readonly List<Tween> _parts = new List<Tween>();
        private readonly List<float> _starts = new List<float>();
        private float _lastStart;

        internal Sequence()
        {
            DOTweenRunner.Add(this);
        }

        public Sequence Append(Tween tween)
        {
            return Add(tween, duration);
        }

        public Sequence AppendInterval(float interval)
        {
            _lastStart = duration;
            duration += interval;
            return this;
        }

        public Sequence Join(Tween tween)
        {
            return Add(tween, _lastStart);
        }

        private Sequence Add(Tween tween, float start)
        {
            DOTweenRunner.Remove(tween);
            _parts.Add(tween);
            _starts.Add(start);
            _lastStart = start;
            duration = Math.Max(duration, start + tween.duration);
            return this;
        }

        internal override void GoTo(float time)
        {
            for (int i = 0; i < _parts.Count && !killed; i++)
            {
                Tween part = _parts[i];
                if (part.killed || part.completed || time < _starts[i])
                {
                    continue;
                }
                part.GoTo(time - _starts[i]);
                if (time - _starts[i] >= part.duration)
                {
                    part.Finish();
                }
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        // true: the tween runs on unscaled time, so it moves while Time.timeScale is 0.
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            t.isIndependentUpdate = isIndependentUpdate;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }

    internal class DOTweenRunner : MonoBehaviour
    {
        private static DOTweenRunner _instance;
        private readonly List<Tween> _tweens = new List<Tween>();

        internal static void Add(Tween tween)
        {
            if (_instance == null)
            {
                var runnerObject = new GameObject("[DOTween]");
                DontDestroyOnLoad(runnerObject);
                _instance = runnerObject.AddComponent<DOTweenRunner>();
            }
            _instance._tweens.Add(tween);
        }

        internal static void Remove(Tween tween)
        {
            if (_instance != null)
            {
                _instance._tweens.Remove(tween);
            }
        }

        internal static void Kill(UnityEngine.Object target)
        {
            if (_instance != null)
            {
                _instance._tweens.FindAll(t => t is Tweener && ReferenceEquals(((Tweener)t)._target, target)).ForEach(t => t.Kill());
            }
        }

        private void Update()
        {
            foreach (Tween tween in _tweens.ToArray())
            {
                if (tween.Advance(tween.isIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime))
                {
                    _tweens.Remove(tween);
                }
            }
        }
    }
}
