// Replacement for DOTween's extension methods (DG.Tweening, replacement): tween settings and controls, sequence building, and the Transform, CanvasGroup and UI Graphic shortcuts src calls.
using DG.Tweening.Core.Enums;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (t.parent == null && !t.startupDone)
            {
                t.delay = delay;
                t.elapsedDelay = 0f;
                t.delayComplete = delay <= 0f;
            }
            return t;
        }

        /// <summary>
        /// Only this overload with an overshoot exists here. DOTween also has SetEase with the ease
        /// alone, with amplitude and period, or with an AnimationCurve.
        /// </summary>
        public static T SetEase<T>(this T t, Ease ease, float overshoot) where T : Tween
        {
            t.ease = ease;
            t.overshoot = overshoot;
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onStart = action;
            return t;
        }

        public static T OnPlay<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onPlay = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static T From<T>(this T t) where T : Tweener
        {
            t.SetFrom();
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t)
        {
            s.AddTween(t);
            return s;
        }

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            s.AddCallback(callback);
            return s;
        }

        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            s.AddInterval(interval);
            return s;
        }
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            if (!t.active)
                return;
            if (complete && !t.isComplete)
                t.DoGoto(t.duration, UpdateMode.Goto);
            t.DoKill();
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            t.isPlaying = false;
            return t;
        }

        public static T Play<T>(this T t) where T : Tween
        {
            if (t.active && !t.isPlaying && !t.isComplete)
            {
                t.isPlaying = true;
                if (t.playedOnce && t.delayComplete)
                    Tween.Fire(t.onPlay);
            }
            return t;
        }

        /// <summary>Jumps to a place on the timeline, skipping any delay; callbacks passed on the way do not fire, OnComplete does.</summary>
        public static void Goto(this Tween t, float to, bool andPlay)
        {
            if (!t.active)
                return;
            t.isPlaying = andPlay;
            t.delayComplete = true;
            t.elapsedDelay = t.delay;
            t.DoGoto(to, UpdateMode.Goto);
            if (t.active && t.isComplete)
            {
                t.isPlaying = false;
                if (t.autoKill)
                    t.DoKill();
            }
        }

        // No loops are set in this game, so one loop and all loops last the same.
        public static float Duration(this Tween t, bool includeLoops = true)
        {
            return t.duration;
        }

        // False for a killed tween, as in DOTween.
        public static bool IsComplete(this Tween t)
        {
            return t.active && t.isComplete;
        }

        /// <summary>For a coroutine: waits until the tween completes or is killed.</summary>
        public static CustomYieldInstruction WaitForCompletion(this Tween t)
        {
            return new TweenWait(t);
        }
    }

    public static class ShortcutExtensions
    {
        /// <summary>
        /// DOTween's DOMove also takes an optional snapping flag that rounds values to whole
        /// numbers; this stub has no such flag and never snaps.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Make(() => target.position, x => target.position = x, endValue, duration, target);
        }

        /// <summary>
        /// As with DOMove, DOTween's version has an optional snapping flag that this stub leaves
        /// out.
        /// </summary>
        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return DOTween.Make(() => target.localPosition.y, y =>
            {
                Vector3 p = target.localPosition;
                p.y = y;
                target.localPosition = p;
            }, endValue, duration, target);
        }
    }

    public static class DOTweenModuleUI
    {
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return DOTween.Make(() => target.alpha, a => target.alpha = a, endValue, duration, target);
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return DOTween.Make(() => target.color.a, a =>
            {
                Color c = target.color;
                c.a = a;
                target.color = c;
            }, endValue, duration, target);
        }
    }
}
