// Stand-in for DOTween (DG.Tweening): tweens of a Transform's local position and rotation, and
// sequences of them, that really run on the stand-in engine's frames in scaled time (Engine.FrameUpdate),
// with eases, loops (Restart/Yoyo) and OnComplete. A tween whose target is destroyed is dropped
// silently; DOTween.Clear (and Engine.Reset) stops them all.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease { Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic }
    /// <summary>
    /// Incremental is accepted, but Goto plays it exactly like Restart, whereas DOTween's
    /// Incremental makes each loop start where the previous one ended.
    /// </summary>
    public enum LoopType { Restart, Yoyo, Incremental }
    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }
    public delegate void TweenCallback();

    public abstract class Tween
    {
        internal float duration;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad; // DOTween's default
        internal TweenCallback onComplete;
        internal bool begun;
        float elapsed;

        internal float Total => loops < 0 ? float.PositiveInfinity : duration * Math.Max(1, loops);
        internal virtual bool TargetGone => false;
        internal virtual void Begin() { }
        /// <summary>Shows the tween at t seconds of one loop (0..duration).</summary>
        internal abstract void ApplyAt(float t);

        /// <summary>Shows the tween at time seconds since its start, loops included.</summary>
        internal void Goto(float time)
        {
            if (!begun) { begun = true; Begin(); }
            if (duration <= 0) { ApplyAt(0); return; }
            int loop = (int)(time / duration);
            float inLoop = time - loop * duration;
            if (loops >= 0 && time >= Total) { loop = Math.Max(1, loops) - 1; inLoop = duration; }
            ApplyAt(loopType == LoopType.Yoyo && loop % 2 == 1 ? duration - inLoop : inLoop);
        }

        /// <summary>A frame of a top-level tween: false once it is over (completed or target gone).</summary>
        internal bool Advance(float dt)
        {
            if (TargetGone) return false;
            elapsed += dt;
            Goto(Math.Min(elapsed, Total));
            if (elapsed < Total) return true;
            onComplete?.Invoke();
            return false;
        }

        internal static float Eased(Ease e, float p)
        {
            switch (e)
            {
                case Ease.Linear: return p;
                case Ease.InSine: return 1 - MathF.Cos(p * MathF.PI / 2);
                case Ease.OutSine: return MathF.Sin(p * MathF.PI / 2);
                case Ease.InOutSine: return -(MathF.Cos(MathF.PI * p) - 1) / 2;
                case Ease.InQuad: return p * p;
                case Ease.InOutQuad: return p < 0.5f ? 2 * p * p : 1 - MathF.Pow(-2 * p + 2, 2) / 2;
                case Ease.InCubic: return p * p * p;
                case Ease.OutCubic: return 1 - MathF.Pow(1 - p, 3);
                case Ease.InOutCubic: return p < 0.5f ? 4 * p * p * p : 1 - MathF.Pow(-2 * p + 2, 3) / 2;
                default: return 1 - (1 - p) * (1 - p); // OutQuad
            }
        }
    }

    /// <summary>Moves one Vector3 property of a target from its value at the start to an end value.</summary>
    public class Tweener : Tween
    {
        readonly UnityEngine.Object target;
        readonly Func<Vector3> get;
        readonly Action<Vector3> set;
        readonly Func<Vector3, Vector3> endFrom;
        Vector3 from, to;

        internal Tweener(UnityEngine.Object target, Func<Vector3> get, Action<Vector3> set, Func<Vector3, Vector3> endFrom, float duration)
        {
            this.target = target; this.get = get; this.set = set; this.endFrom = endFrom; this.duration = duration;
        }
        internal override bool TargetGone => target == null;
        internal override void Begin() { from = get(); to = endFrom(from); }
        internal override void ApplyAt(float t)
        {
            if (target == null) return;
            float e = duration <= 0 ? 1 : Eased(ease, Mathf.Clamp01(t / duration));
            set(from + (to - from) * e);
        }
    }

    public class Sequence : Tween
    {
        readonly List<(float start, Tween tween)> items = new List<(float, Tween)>();
        public Sequence Append(Tween t)
        {
            if (t == null) return this;
            DOTween.active.Remove(t);
            items.Add((duration, t));
            duration += t.Total;
            return this;
        }
        internal override void ApplyAt(float t)
        {
            // Not yet reached (and begun: a yoyo going back): back to their start, latest first;
            // then the reached ones in order, so the latest reached shows last.
            for (int i = items.Count - 1; i >= 0; i--)
                if (t < items[i].start && items[i].tween.begun && !items[i].tween.TargetGone) items[i].tween.Goto(0);
            foreach (var (start, tween) in items)
                if (t >= start && !tween.TargetGone) tween.Goto(Math.Min(t - start, tween.Total));
        }
        internal override bool TargetGone => items.Count > 0 && items.All(i => i.tween.TargetGone);
    }

    public static class DOTween
    {
        internal static readonly List<Tween> active = new List<Tween>();

        static DOTween()
        {
            Engine.FrameUpdate += Update;
            Engine.Resetting += () => Clear();
        }

        internal static T Add<T>(T t) where T : Tween { active.Add(t); return t; }

        public static Sequence Sequence() => Add(new Sequence());

        /// <summary>Stops and forgets every tween (no callbacks).</summary>
        public static void Clear(bool destroy = false) => active.Clear();

        static void Update()
        {
            float dt = Time.deltaTime;
            foreach (Tween t in active.ToArray())
            {
                if (!active.Contains(t)) continue;
                bool running;
                try { running = t.Advance(dt); }
                catch (Exception ex) { Debug.LogException(ex); running = false; }
                if (!running) active.Remove(t);
            }
        }
    }

    public static class ShortcutExtensions
    {
        static float Shortest(float from, float to) { float d = (to - from) % 360f; if (d > 180f) d -= 360f; if (d < -180f) d += 360f; return from + d; }

        /// <summary>
        /// The snapping argument is ignored here and in DOLocalMoveX, whereas DOTween rounds the
        /// tweened values to whole numbers when it is true.
        /// </summary>
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            DOTween.Add(new Tweener(target, () => target.localPosition, v => target.localPosition = v, _ => endValue, duration));

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false) =>
            DOTween.Add(new Tweener(target, () => target.localPosition,
                v => { Vector3 p = target.localPosition; p.x = v.x; target.localPosition = p; },
                from => new Vector3(endValue, from.y, from.z), duration));

        /// <summary>
        /// The mode argument is ignored, so each Euler axis always turns the shortest way. DOTween
        /// instead lets FastBeyond360 go past 360 degrees and adds the given angles in the two
        /// axis-add modes.
        /// </summary>
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            DOTween.Add(new Tweener(target, () => target.localEulerAngles, v => target.localEulerAngles = v,
                from => new Vector3(Shortest(from.x, endValue.x), Shortest(from.y, endValue.y), Shortest(from.z, endValue.z)), duration));
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease == Ease.Unset ? Ease.OutQuad : ease; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            t.loops = loops == 0 ? 1 : loops; t.loopType = loopType; return t;
        }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }
}
