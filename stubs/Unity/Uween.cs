// Stand-in for the Uween tween library; not the real one, written from how the game calls it.
// A tween is a component on the tweened object: each Update it eases its value towards `to`, at
// the end it sets the end value, calls its Then callbacks in order and removes itself.
// Destroying it early stops it with no callback.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Uween
{
    public abstract class Tween : MonoBehaviour
    {
        public float duration;
        float elapsed;
        internal Func<float, float> easing = t => t;
        internal readonly List<Action> callbacks = new List<Action>();
        internal bool finished;
        bool begun;

        protected abstract void Begin();
        protected abstract void Step(float eased);
        protected abstract void End();

        // Protected (not private) so the engine finds it by name on the concrete tween types.
        protected void Update()
        {
            if (finished)
            {
                return;
            }
            if (!begun)
            {
                Begin();
                begun = true;
            }
            elapsed += Time.deltaTime;
            if (duration > 0 && elapsed < duration)
            {
                Step(easing(elapsed / duration));
                return;
            }
            finished = true;
            End();
            foreach (Action a in callbacks)
            {
                a();
            }
            if (this)
            {
                Destroy(this);
            }
        }

        // Replaces a running tween of the same type on the object (the old one ends with no callback).
        protected static T Create<T>(GameObject go, float duration, float to) where T : TweenVec1, new()
        {
            foreach (T old in go.GetComponentsInChildren<T>(true))
            {
                if (old.gameObject == go && !old.finished)
                {
                    old.finished = true;
                    Destroy(old);
                }
            }
            T t = go.AddComponent<T>();
            t.duration = duration;
            t.to = to;
            return t;
        }
    }

    public abstract class TweenVec1 : Tween
    {
        public float to;
        internal float? from;
        float start;

        protected abstract float Value { get; set; }

        // Without From, the tween starts from the value it finds on its first Update.
        protected override void Begin()
        {
            start = from ?? Value;
        }

        protected override void Step(float eased)
        {
            Value = start + (to - start) * eased;
        }

        protected override void End()
        {
            Value = to;
        }
    }

    // Alpha of the Graphic (Image, text) on the object.
    public class TweenA : TweenVec1
    {
        public static TweenA Add(GameObject go, float duration, float to) => Create<TweenA>(go, duration, to);

        protected override float Value
        {
            get { return GetComponent<Graphic>().color.a; }
            set { Graphic g = GetComponent<Graphic>(); Color c = g.color; c.a = value; g.color = c; }
        }
    }

    // Alpha of the CanvasGroup on the object.
    public class TweenCGA : TweenVec1
    {
        public static TweenCGA Add(GameObject go, float duration, float to) => Create<TweenCGA>(go, duration, to);

        protected override float Value
        {
            get { return GetComponent<CanvasGroup>().alpha; }
            set { GetComponent<CanvasGroup>().alpha = value; }
        }
    }

    // Alpha of the SpriteRenderer on the object.
    public class TweenSRA : TweenVec1
    {
        public static TweenSRA Add(GameObject go, float duration, float to) => Create<TweenSRA>(go, duration, to);

        protected override float Value
        {
            get { return GetComponent<SpriteRenderer>().color.a; }
            set { SpriteRenderer r = GetComponent<SpriteRenderer>(); Color c = r.color; c.a = value; r.color = c; }
        }
    }

    // A plain value that nothing else reads: the tween serves as a timer.
    public class TweenCustom : TweenVec1
    {
        public float value;

        public static TweenCustom Add(GameObject go, float duration, float to) => Create<TweenCustom>(go, duration, to);

        protected override float Value
        {
            get { return value; }
            set { this.value = value; }
        }
    }

    public static class Sine
    {
        public static T EaseInOutSine<T>(this T t) where T : Tween
        {
            t.easing = x => -(MathF.Cos(MathF.PI * x) - 1) / 2;
            return t;
        }
    }

    public static class TweenExtensions
    {
        public static T From<T>(this T t, float v) where T : TweenVec1
        {
            t.from = v;
            return t;
        }

        public static T Then<T>(this T t, Action a) where T : Tween
        {
            t.callbacks.Add(a);
            return t;
        }

        public static T EaseOutCubic<T>(this T t) where T : Tween
        {
            t.easing = x => 1 - MathF.Pow(1 - x, 3);
            return t;
        }

        public static T EaseInOutCubic<T>(this T t) where T : Tween
        {
            t.easing = x => x < 0.5f ? 4 * x * x * x : 1 - MathF.Pow(-2 * x + 2, 3) / 2;
            return t;
        }

        public static TweenA TweenA(this GameObject go, float duration, float to) => Uween.TweenA.Add(go, duration, to);

        public static TweenCGA TweenCGA(this GameObject go, float duration, float to) => Uween.TweenCGA.Add(go, duration, to);

        public static TweenCustom TweenCustom(this GameObject go, float duration, float to) => Uween.TweenCustom.Add(go, duration, to);
    }
}
