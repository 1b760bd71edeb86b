// Replacement for DOTween's Tween, Tweener and Sequence (DG.Tweening, replacement): tweeners move values with an ease, sequences run parts on a timeline, safe mode kills tweens whose target is gone.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using DG.Tweening.Core;
using DG.Tweening.Core.Enums;
using UnityEngine;

namespace DG.Tweening
{
    public abstract class Tween
    {
        // Slack for summed frame times, far below a frame.
        internal const float Eps = 0.0001f;

        internal float duration;
        internal float delay;
        internal float elapsedDelay;
        internal bool delayComplete = true;
        internal float position;
        internal bool active = true;
        internal bool isPlaying = true;
        internal bool isComplete;
        internal bool autoKill = true;
        internal bool startupDone;
        internal bool playedOnce;
        internal Ease ease = Ease.OutQuad;
        internal float overshoot = 1.70158f;
        internal Sequence parent;
        internal TweenCallback onStart;
        internal TweenCallback onPlay;
        internal TweenCallback onComplete;

        /// <summary>The place on the tween's own timeline, delay left out.</summary>
        public float fullPosition
        {
            // This stub only lets fullPosition be read. In DOTween it can also be set, which moves
            // the tween to that place.
            get { return position; }
        }

        internal virtual void Startup()
        {
        }

        internal abstract void Apply(float from, float to, UpdateMode mode);

        internal void DoGoto(float to, UpdateMode mode)
        {
            if (!active)
                return;
            to = to > duration - Eps ? duration : Math.Max(0f, to);
            if (!startupDone)
            {
                startupDone = true;
                Startup();
            }
            if (!playedOnce && mode == UpdateMode.Update && active)
            {
                playedOnce = true;
                Fire(onStart);
                Fire(onPlay);
            }
            if (!active)
                return;
            float from = position;
            bool wasComplete = isComplete;
            position = to;
            isComplete = to >= duration;
            Apply(from, to, mode);
            if (active && isComplete && !wasComplete)
                Fire(onComplete);
        }

        internal virtual void DoKill()
        {
            active = false;
            isPlaying = false;
            DOTween.Remove(this);
        }

        // An exception in a callback is logged and the tween goes on, as in DOTween's safe mode.
        internal static void Fire(TweenCallback callback)
        {
            if (callback == null)
                return;
            try
            {
                callback();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }

    public abstract class Tweener : Tween
    {
        readonly UnityEngine.Object[] targets;

        internal Tweener(float duration, UnityEngine.Object target, Delegate setter)
        {
            this.duration = duration;
            if (!ReferenceEquals(target, null))
                targets = new[] { target };
            else
            {
                List<UnityEngine.Object> found = new List<UnityEngine.Object>();
                Collect(setter.Target, found, 2);
                targets = found.ToArray();
            }
        }

        // The objects a setter works on: its own target or what its closure holds. In Unity touching one that is
        // destroyed throws, and safe mode kills the tween; here the tween is killed when one of them is gone.
        static void Collect(object o, List<UnityEngine.Object> found, int depth)
        {
            UnityEngine.Object u = o as UnityEngine.Object;
            if (!ReferenceEquals(u, null))
            {
                if (u)
                    found.Add(u);
                return;
            }
            if (o == null || depth == 0 || !o.GetType().IsDefined(typeof(CompilerGeneratedAttribute), false))
                return;
            foreach (FieldInfo f in o.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                Collect(f.GetValue(o), found, depth - 1);
        }

        internal virtual void SetFrom()
        {
        }

        internal abstract void Capture();

        internal abstract void Evaluate(float t);

        internal override void Startup()
        {
            Safely(Capture);
        }

        internal override void Apply(float from, float to, UpdateMode mode)
        {
            float t = to >= duration ? 1f : to / duration;
            switch (to >= duration ? Ease.Linear : ease)
            {
                case Ease.Linear:
                    break;
                case Ease.InBack:
                    t = t * t * ((overshoot + 1f) * t - overshoot);
                    break;
                default:
                    t = -t * (t - 2f);
                    break;
            }
            Safely(() => Evaluate(t));
        }

        internal void Safely(Action action)
        {
            foreach (UnityEngine.Object target in targets)
                if (target == null)
                {
                    DoKill();
                    return;
                }
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogWarning("DOTween safe mode: a tween was killed after an error in its getter or setter: " + e.Message);
                DoKill();
            }
        }
    }

    internal sealed class TweenerCore<T> : Tweener
    {
        readonly DOGetter<T> getter;
        readonly DOSetter<T> setter;
        readonly Func<T, T, float, T> lerp;
        T startValue;
        T endValue;
        bool hasStart;

        internal TweenerCore(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, UnityEngine.Object target, Func<T, T, float, T> lerp)
            : base(duration, target, setter)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.lerp = lerp;
        }

        internal override void Capture()
        {
            if (!hasStart)
                startValue = getter();
        }

        // From(): the given end becomes the start and is set at once; the value now is where the tween ends.
        internal override void SetFrom()
        {
            Safely(() =>
            {
                T current = getter();
                startValue = endValue;
                endValue = current;
                hasStart = true;
                setter(startValue);
            });
        }

        internal override void Evaluate(float t)
        {
            setter(lerp(startValue, endValue, t));
        }
    }

    internal sealed class ShakeTweener : Tweener
    {
        readonly DOGetter<Vector3> getter;
        readonly DOSetter<Vector3> setter;
        readonly float strength;
        readonly int vibrato;
        readonly float randomness;
        Vector3 start;
        Vector3[] points;

        internal ShakeTweener(DOGetter<Vector3> getter, DOSetter<Vector3> setter, float duration, float strength, int vibrato, float randomness)
            : base(duration, null, setter)
        {
            this.getter = getter;
            this.setter = setter;
            this.strength = strength;
            this.vibrato = vibrato;
            this.randomness = randomness;
            ease = Ease.Linear;
        }

        // vibrato swings a second on the X/Y plane, each turned about half round from the last give or take
        // randomness degrees, fading out; the last point is the start.
        internal override void Capture()
        {
            start = getter();
            points = new Vector3[Math.Max(2, (int)(vibrato * duration))];
            float angle = UnityEngine.Random.Range(0f, 360f);
            for (int i = 0; i < points.Length - 1; i++)
            {
                if (i > 0)
                    angle += 180f + UnityEngine.Random.Range(-randomness, randomness);
                float rad = angle * Mathf.Deg2Rad;
                points[i] = start + new Vector3(MathF.Cos(rad), MathF.Sin(rad), 0f) * (strength * (points.Length - i) / points.Length);
            }
            points[points.Length - 1] = start;
        }

        internal override void Evaluate(float t)
        {
            float f = t * points.Length;
            int i = Math.Min((int)f, points.Length - 1);
            Vector3 a = i == 0 ? start : points[i - 1];
            setter(a + (points[i] - a) * Math.Min(f - i, 1f));
        }
    }

    /// <summary>
    /// Only Append, AppendCallback and AppendInterval build a sequence here. DOTween's Sequence
    /// also has Join, Insert, Prepend and their callback forms, which this timeline cannot hold.
    /// </summary>
    public sealed class Sequence : Tween
    {
        sealed class Item
        {
            public float Time;
            public Tween Tween;
            public TweenCallback Callback;
            public bool Passed;
        }

        // In time order: only appends are made.
        readonly List<Item> items = new List<Item>();

        internal Sequence()
        {
            ease = Ease.Linear;
        }

        internal void AddTween(Tween t)
        {
            if (!t.active || t.parent != null)
                return;
            DOTween.Remove(t);
            t.parent = this;
            t.autoKill = false;
            float at = duration + t.delay;
            t.delay = 0f;
            t.delayComplete = true;
            items.Add(new Item { Time = at, Tween = t });
            duration = Math.Max(duration, at + t.duration);
        }

        internal void AddCallback(TweenCallback callback)
        {
            items.Add(new Item { Time = duration, Callback = callback });
        }

        internal void AddInterval(float interval)
        {
            duration += interval;
        }

        // Forward, parts run in time order and callbacks fire when passed while playing (a jump passes them silently);
        // backward (a jump only), parts go back in reverse order and callbacks ahead may fire again.
        internal override void Apply(float from, float to, UpdateMode mode)
        {
            if (to >= from)
            {
                for (int i = 0; i < items.Count && active; i++)
                {
                    Item it = items[i];
                    if (it.Callback != null)
                    {
                        if (!it.Passed && (mode == UpdateMode.Update ? it.Time <= to + Eps : it.Time < to - Eps))
                        {
                            it.Passed = true;
                            if (mode == UpdateMode.Update)
                                Fire(it.Callback);
                        }
                    }
                    else if (it.Time <= to + Eps && !(it.Tween.isComplete && to - it.Time >= it.Tween.duration))
                        it.Tween.DoGoto(to - it.Time, mode);
                }
            }
            else
            {
                for (int i = items.Count - 1; i >= 0; i--)
                {
                    Item it = items[i];
                    if (it.Callback != null)
                    {
                        if (it.Time >= to - Eps)
                            it.Passed = false;
                    }
                    else if (it.Tween.startupDone)
                        it.Tween.DoGoto(to - it.Time, mode);
                }
            }
        }

        internal override void DoKill()
        {
            base.DoKill();
            foreach (Item it in items)
                if (it.Tween != null)
                    it.Tween.DoKill();
        }
    }

    internal sealed class TweenWait : CustomYieldInstruction
    {
        readonly Tween tween;

        internal TweenWait(Tween tween)
        {
            this.tween = tween;
        }

        public override bool keepWaiting
        {
            get { return tween.active && !tween.isComplete; }
        }
    }
}
