// Stand-in for DOTween (DG.Tweening, .Core, .Plugins.Options), written from the app's calls; not DOTween's code.
// Tweens and sequences run over the simulated time of the frame loop: one frame hook advances every playing tween
// by Time.deltaTime, sets the eased value and fires the callbacks whose time has come.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace DG.Tweening.Plugins.Options
{
    public struct VectorOptions { }
    public struct FloatOptions { }
    public struct ColorOptions { }
    public struct QuaternionOptions { }
}

namespace DG.Tweening.Core
{
    /// <summary>A tweener of a T1 value towards a T2 end value (the shortcuts' return type).</summary>
    public sealed class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        internal TweenerCore(object target, float duration, Func<Tweener, Action<float>> setup) : base(target, duration, setup) { }
    }
}

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public enum Ease
    {
        Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo, InCirc, OutCirc, InOutCirc,
        InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack, InBounce, OutBounce, InOutBounce
    }
    public enum LoopType { Restart, Yoyo, Incremental }
    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

    public static class DOTween
    {
        public static Ease defaultEaseType = Ease.OutQuad;
        public static bool defaultAutoKill = true;
        static readonly List<Tween> tweens = new();
        static bool hooked;

        public static Sequence Sequence() => Register(new Sequence());

        internal static T Register<T>(T t) where T : Tween
        {
            if (!hooked) { hooked = true; Player.AddFrameHook(Update); Player.AddResetHook(Clear); }
            t.bornAt = Time.time;
            tweens.Add(t);
            return t;
        }

        // Once per frame, after LateUpdate. A tween is first advanced in the frame after the one it was made in.
        static void Update()
        {
            // DOTween advances tweens of its default update type during the Update phase. Here
            // they move only after LateUpdate, so a value a script sets in LateUpdate on a tweened
            // property is overwritten in the same frame.
            foreach (var t in tweens.ToArray())
            {
                if (!t.active || t.parent != null || !t.playing || Time.time <= t.bornAt) continue;
                if (t.TargetGone) { t.active = false; continue; } // its object was destroyed: the tween stops quietly
                t.Advance(Time.deltaTime);
            }
            tweens.RemoveAll(t => !t.active || t.parent != null);
        }

        /// <summary>Drops every tween without callbacks (a new run of the player).</summary>
        static void Clear()
        {
            foreach (var t in tweens) t.active = false;
            tweens.Clear();
        }

        internal static int KillTarget(object target, bool complete)
        {
            int n = 0;
            foreach (var t in tweens.ToArray())
                if (t.active && t.parent == null && ReferenceEquals(t.target, target)) { t.Kill(complete); n++; }
            return n;
        }

        internal static void Fire(TweenCallback callback) { if (callback != null) Player.Guard(() => callback()); }
    }

    /// <summary>The timing shared by tweeners and sequences: delay, loops, ease, callbacks.</summary>
    public abstract class Tween
    {
        internal object target;
        internal float duration, delay, delayElapsed, elapsed, bornAt;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease;
        internal bool active = true, playing = true, started, played, complete, isRelative, autoKill = DOTween.defaultAutoKill;
        internal Sequence parent;
        internal TweenCallback onPlay, onStart, onUpdate, onComplete, onKill;

        internal bool TargetGone => target is Object o && o == null;
        /// <summary>Delay plus all loops (an endless tween counts one loop inside a sequence).</summary>
        internal float FullDuration => delay + duration * Math.Max(loops, 1);

        internal abstract void Startup();
        /// <summary>Shows the tween at pos (0..duration) of the given loop.</summary>
        internal abstract void Render(float pos, int loop, bool callbacks);

        internal void Advance(float dt)
        {
            if (delayElapsed < delay)
            {
                delayElapsed += dt;
                if (delayElapsed < delay) return;
                dt = delayElapsed - delay;
            }
            if (!played) { played = true; DOTween.Fire(onPlay); if (!active) return; }
            Goto(elapsed + dt, true);
        }

        /// <summary>Moves to time t after the delay; fires OnComplete (and autokills a root tween) at the end.</summary>
        internal void Goto(float t, bool callbacks)
        {
            if (!started) { started = true; Startup(); DOTween.Fire(onStart); if (!active) return; }
            elapsed = t;
            bool done = duration <= 0f || (loops >= 0 && t >= duration * loops - 1e-6f);
            int loop = done ? Math.Max(loops, 1) - 1 : (int)(t / duration);
            Render(done ? duration : t - loop * duration, loop, callbacks);
            if (!active) return;
            DOTween.Fire(onUpdate);
            if (!done || complete || !active) return;
            complete = true; playing = false;
            DOTween.Fire(onComplete);
            if (parent == null && autoKill && active) Kill(false);
        }

        /// <summary>Inside a sequence: local is the time since the sequence reached this tween.</summary>
        internal void Seek(float local, bool callbacks) { if (!complete && local >= delay) Goto(local - delay, callbacks); }

        internal void Kill(bool completeFirst)
        {
            if (!active || parent != null) return; // a tween inside a sequence is controlled by the sequence
            if (completeFirst) Complete(true);
            if (!active) return;
            Deactivate();
            DOTween.Fire(onKill);
        }

        internal virtual void Deactivate() { active = false; playing = false; }

        internal void Complete(bool callbacks)
        {
            if (!active || complete || loops < 0 || parent != null) return;
            delayElapsed = delay; played = true;
            Goto(duration * loops, callbacks);
        }
    }

    /// <summary>Tweens one value from where it is when the tween starts to its end value.</summary>
    public class Tweener : Tween
    {
        readonly Func<Tweener, Action<float>> setup;
        Action<float> apply;
        internal Tweener(object target, float duration, Func<Tweener, Action<float>> setup)
        {
            this.target = target; this.duration = Math.Max(duration, 0f); this.setup = setup; ease = DOTween.defaultEaseType;
        }
        internal bool IsRelative => isRelative;
        internal override void Startup() { if (!TargetGone) apply = setup(this); }
        internal override void Render(float pos, int loop, bool callbacks)
        {
            if (apply == null || TargetGone) return;
            float f = duration > 0f ? pos / duration : 1f;
            if (loopType == LoopType.Yoyo && loop % 2 == 1) f = 1f - f;
            float e = EaseCurve.Evaluate(ease, f);
            if (loopType == LoopType.Incremental) e += loop;
            apply(e);
        }
    }

    /// <summary>A timeline of tweens, intervals and callbacks.</summary>
    public sealed class Sequence : Tween
    {
        sealed class Item { public float at; public Tween tween; public TweenCallback callback; public bool fired; }
        readonly List<Item> items = new();
        float lastInsert;
        int renderedLoop;

        internal Sequence() { ease = Ease.Linear; }

        void Add(Item item)
        {
            int i = items.FindLastIndex(x => x.at <= item.at) + 1;
            items.Insert(i, item);
        }
        Sequence Put(Tween t, float at)
        {
            if (t == null || !t.active || t.parent != null || t == this) return this;
            t.parent = this;
            if (t.loops < 0) t.loops = 1;
            Add(new Item { at = at, tween = t });
            lastInsert = at;
            duration = Math.Max(duration, at + t.FullDuration);
            return this;
        }
        public Sequence Append(Tween t) => Put(t, duration);
        public Sequence Join(Tween t) => Put(t, lastInsert);
        public Sequence Insert(float atPosition, Tween t) => Put(t, atPosition);
        public Sequence AppendInterval(float interval) { duration += Math.Max(interval, 0f); return this; }
        public Sequence AppendCallback(TweenCallback callback) { if (callback != null) Add(new Item { at = duration, callback = callback }); return this; }

        internal override void Startup() { }
        internal override void Render(float pos, int loop, bool callbacks)
        {
            if (loop != renderedLoop)
            {
                renderedLoop = loop;
                foreach (var it in items) { it.fired = false; if (it.tween != null) it.tween.complete = false; }
            }
            float p = duration > 0f ? EaseCurve.Evaluate(ease, pos / duration) * duration : pos;
            if (loopType == LoopType.Yoyo && loop % 2 == 1) p = duration - p;
            foreach (var it in items.ToArray())
            {
                if (!active) return;
                if (p < it.at - 1e-6f) continue;
                if (it.tween != null) { it.tween.Seek(p - it.at, callbacks); continue; }
                if (it.fired) continue;
                it.fired = true;
                if (callbacks) DOTween.Fire(it.callback);
            }
        }
        internal override void Deactivate()
        {
            base.Deactivate();
            foreach (var it in items) if (it.tween != null) it.tween.Deactivate();
        }
    }

    /// <summary>Control calls; safe on a null tween, as DOTween's are.</summary>
    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false) => t?.Kill(complete);
        public static bool IsActive(this Tween t) => t != null && t.active;
        public static void Complete(this Tween t) => t?.Complete(false);
    }

    /// <summary>Settings, chained before the tween starts.</summary>
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { if (t != null) t.ease = ease; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween => SetLoops(t, loops, t?.loopType ?? LoopType.Restart);
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (t != null && !t.started) { t.loops = loops < 0 ? -1 : Math.Max(loops, 1); t.loopType = loopType; }
            return t;
        }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { if (t != null && !t.started) t.delay = Math.Max(delay, 0f); return t; }
        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween { if (t != null && !t.started) t.isRelative = isRelative; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onComplete = action; return t; }
        public static T OnPlay<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onPlay = action; return t; }
    }

    /// <summary>The shortcuts on engine objects; each tweens from the current value, read when the tween starts.</summary>
    public static class ShortcutExtensions
    {
        static TweenerCore<T1, T2, TO> Make<T1, T2, TO>(object target, float duration, Func<Tweener, Action<float>> setup) where TO : struct =>
            DOTween.Register(new TweenerCore<T1, T2, TO>(target, duration, setup));

        static Func<Tweener, Action<float>> Lerp(Func<Vector3> get, Action<Vector3> set, Vector3 end) => tw =>
        {
            var from = get(); var to = tw.IsRelative ? from + end : end;
            return e => set(Vector3.LerpUnclamped(from, to, e));
        };
        static Func<Tweener, Action<float>> Lerp(Func<float> get, Action<float> set, float end) => tw =>
        {
            var from = get(); var to = tw.IsRelative ? from + end : end;
            return e => set(Mathf.LerpUnclamped(from, to, e));
        };
        static Func<Tweener, Action<float>> Rotate(Func<Quaternion> get, Action<Quaternion> set, Vector3 end, RotateMode mode) => tw =>
        {
            var from = get();
            switch (mode)
            {
                case RotateMode.WorldAxisAdd: return e => set(Quaternion.Euler(end * e) * from);
                case RotateMode.LocalAxisAdd: return e => set(from * Quaternion.Euler(end * e));
                case RotateMode.FastBeyond360:
                    var a = from.eulerAngles; var b = tw.IsRelative ? a + end : end;
                    return e => set(Quaternion.Euler(Vector3.LerpUnclamped(a, b, e)));
                default:
                    var q = tw.IsRelative ? from * Quaternion.Euler(end) : Quaternion.Euler(end);
                    return e => set(Quaternion.Slerp(from, q, e));
            }
        };
        static Vector3 With(Vector3 v, int axis, float value) { v[axis] = value; return v; }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform t, Vector3 endValue, float duration) =>
            Make<Vector3, Vector3, VectorOptions>(t, duration, Lerp(() => t.localScale, v => t.localScale = v, endValue));
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform t, float endValue, float duration) =>
            DOScale(t, new Vector3(endValue, endValue, endValue), duration);
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMove(this Transform t, Vector3 endValue, float duration) =>
            Make<Vector3, Vector3, VectorOptions>(t, duration, Lerp(() => t.localPosition, v => t.localPosition = v, endValue));
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveX(this Transform t, float endValue, float duration) => LocalAxis(t, 0, endValue, duration);
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveY(this Transform t, float endValue, float duration) => LocalAxis(t, 1, endValue, duration);
        static TweenerCore<Vector3, Vector3, VectorOptions> LocalAxis(Transform t, int axis, float endValue, float duration) =>
            Make<Vector3, Vector3, VectorOptions>(t, duration, Lerp(() => t.localPosition[axis], v => t.localPosition = With(t.localPosition, axis, v), endValue));
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveZ(this Transform t, float endValue, float duration) =>
            Make<Vector3, Vector3, VectorOptions>(t, duration, Lerp(() => t.position.z, v => t.position = With(t.position, 2, v), endValue));
        public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DORotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            Make<Quaternion, Vector3, QuaternionOptions>(t, duration, Rotate(() => t.rotation, q => t.rotation = q, endValue, mode));
        public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DOLocalRotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            Make<Quaternion, Vector3, QuaternionOptions>(t, duration, Rotate(() => t.localRotation, q => t.localRotation = q, endValue, mode));

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPos(this RectTransform t, Vector2 endValue, float duration) =>
            Make<Vector2, Vector2, VectorOptions>(t, duration, Lerp(() => (Vector3)t.anchoredPosition, v => t.anchoredPosition = v, endValue));
        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPosY(this RectTransform t, float endValue, float duration) =>
            Make<Vector2, Vector2, VectorOptions>(t, duration, Lerp(() => t.anchoredPosition.y, v => t.anchoredPosition = new Vector2(t.anchoredPosition.x, v), endValue));

        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Graphic g, float endValue, float duration) =>
            Make<Color, Color, ColorOptions>(g, duration, Lerp(() => g.color.a, a => { var c = g.color; c.a = a; g.color = c; }, endValue));
        public static TweenerCore<Color, Color, ColorOptions> DOFade(this SpriteRenderer s, float endValue, float duration) =>
            Make<Color, Color, ColorOptions>(s, duration, Lerp(() => s.color.a, a => { var c = s.color; c.a = a; s.color = c; }, endValue));
        public static TweenerCore<float, float, FloatOptions> DOFade(this CanvasGroup g, float endValue, float duration) =>
            Make<float, float, FloatOptions>(g, duration, Lerp(() => g.alpha, a => g.alpha = a, endValue));

        /// <summary>Kills the tweens (not sequences) made on this target; returns how many.</summary>
        public static int DOKill(this Component target, bool complete = false) => DOTween.KillTarget(target, complete);
    }

    /// <summary>The easing curves: each family's "in" curve, mirrored for Out and joined for InOut.</summary>
    internal static class EaseCurve
    {
        internal static float Evaluate(Ease ease, float t)
        {
            if (ease == Ease.Linear) return t;
            if (ease == Ease.Unset) ease = DOTween.defaultEaseType;
            var name = ease.ToString();
            // InOutBack here joins two plain Back curves. DOTween multiplies the overshoot by
            // 1.525 for the InOut form, so this curve overshoots less than DOTween's.
            if (name.StartsWith("InOut")) { var f = name[5..]; return t < 0.5f ? In(f, 2f * t) / 2f : 1f - In(f, 2f - 2f * t) / 2f; }
            if (name.StartsWith("Out")) return 1f - In(name[3..], 1f - t);
            return In(name[2..], t);
        }

        static float In(string family, float t)
        {
            switch (family)
            {
                case "Sine": return 1f - MathF.Cos(t * MathF.PI / 2f);
                case "Quad": return t * t;
                case "Cubic": return t * t * t;
                case "Quart": return t * t * t * t;
                case "Quint": return t * t * t * t * t;
                case "Expo": return t <= 0f ? 0f : MathF.Pow(2f, 10f * (t - 1f));
                case "Circ": return 1f - MathF.Sqrt(Math.Max(0f, 1f - t * t));
                case "Back": const float s = 1.70158f; return t * t * ((s + 1f) * t - s);
                case "Elastic": return t <= 0f || t >= 1f ? t : -MathF.Pow(2f, 10f * (t - 1f)) * MathF.Sin((t - 1.075f) * 2f * MathF.PI / 0.3f);
                case "Bounce": return 1f - BounceOut(1f - t);
                default: return t;
            }
        }

        static float BounceOut(float t)
        {
            const float n = 7.5625f, d = 2.75f;
            if (t < 1f / d) return n * t * t;
            if (t < 2f / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
            if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
            t -= 2.625f / d; return n * t * t + 0.984375f;
        }
    }
}
