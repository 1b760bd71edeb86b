// Replacement for DOTween's DOTween class (DG.Tweening, replacement): makes tweens and sequences and plays them each frame of the player loop from a hidden DontDestroyOnLoad object.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Core.Enums;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only three eases exist in this stub; DOTween's Ease enum has many more, such as InSine and
    /// OutBounce, and code that names them will not compile here.
    /// </summary>
    public enum Ease
    {
        Linear,
        OutQuad,
        InBack
    }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static DOTweenComponent driver;

        /// <summary>
        /// Unlike DOTween.Init, this one takes no recycling, safe-mode or logging settings and
        /// returns nothing. It only creates the driver object, which Add also does on the first
        /// tween.
        /// </summary>
        public static void Init()
        {
            EnsureDriver();
        }

        public static Sequence Sequence()
        {
            return Add(new Sequence());
        }

        /// <summary>
        /// Each To here returns a plain Tweener. DOTween's To returns a TweenerCore that carries
        /// plugin options, so calls that need that type will not compile against this stub.
        /// </summary>
        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Make(getter, setter, endValue, duration, null);
        }

        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            return Add(new TweenerCore<int>(getter, setter, endValue, duration, null,
                (a, b, t) => (int)Math.Round(a + (b - a) * (double)t)));
        }

        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return Make(getter, setter, endValue, duration, null);
        }

        public static Tweener To(DOGetter<Vector4> getter, DOSetter<Vector4> setter, Vector4 endValue, float duration)
        {
            return Add(new TweenerCore<Vector4>(getter, setter, endValue, duration, null,
                (a, b, t) => new Vector4(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t, a.w + (b.w - a.w) * t)));
        }

        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            return Add(new TweenerCore<Color>(getter, setter, endValue, duration, null,
                (a, b, t) => new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t)));
        }

        /// <summary>Moves the value randomly around where it is when the shake starts, less and less, and back to it at the end.</summary>
        public static Tweener Shake(DOGetter<Vector3> getter, DOSetter<Vector3> setter, float duration, float strength, int vibrato, float randomness)
        {
            // DOTween's Shake has further optional settings, such as whether to fade out. In this
            // stub every shake fades, stays on the X/Y plane and needs all four numbers.
            return Add(new ShakeTweener(getter, setter, duration, strength, vibrato, randomness));
        }

        internal static Tweener Make(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration, UnityEngine.Object target)
        {
            return Add(new TweenerCore<float>(getter, setter, endValue, duration, target, (a, b, t) => a + (b - a) * t));
        }

        internal static Tweener Make(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration, UnityEngine.Object target)
        {
            return Add(new TweenerCore<Vector3>(getter, setter, endValue, duration, target, (a, b, t) => a + (b - a) * t));
        }

        static T Add<T>(T t) where T : Tween
        {
            EnsureDriver();
            tweens.Add(t);
            return t;
        }

        internal static void Remove(Tween t)
        {
            tweens.Remove(t);
        }

        static void EnsureDriver()
        {
            if (driver != null)
                return;
            GameObject go = new GameObject("[DOTween]");
            UnityEngine.Object.DontDestroyOnLoad(go);
            driver = go.AddComponent<DOTweenComponent>();
        }

        // One frame: every playing tween that no sequence holds moves on by the frame's time, after its delay.
        internal static void Update(float dt)
        {
            foreach (Tween t in tweens.ToArray())
            {
                if (!t.active || !t.isPlaying || t.parent != null)
                    continue;
                float step = dt;
                if (!t.delayComplete)
                {
                    t.elapsedDelay += dt;
                    if (t.elapsedDelay < t.delay - Tween.Eps)
                        continue;
                    step = Math.Max(0f, t.elapsedDelay - t.delay);
                    t.delayComplete = true;
                }
                t.DoGoto(t.position + step, UpdateMode.Update);
                if (t.active && t.isComplete)
                {
                    t.isPlaying = false;
                    if (t.autoKill)
                        t.DoKill();
                }
            }
        }

        // The driver goes only when the whole world is reset; its tweens go with it.
        internal static void Forget(DOTweenComponent component)
        {
            if (!ReferenceEquals(driver, component))
                return;
            driver = null;
            foreach (Tween t in tweens.ToArray())
                t.DoKill();
            tweens.Clear();
        }
    }

    internal sealed class DOTweenComponent : MonoBehaviour
    {
        void Update()
        {
            DOTween.Update(Time.deltaTime);
        }

        void OnDestroy()
        {
            DOTween.Forget(this);
        }
    }
}
