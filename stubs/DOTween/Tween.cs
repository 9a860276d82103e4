// Stand-in for DOTween's tween types (DOTween cannot be had here): tweens that ease a Transform
// value over frames, and sequences that play appended tweens one after another.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    using DG.Tweening.Core;

    public delegate void TweenCallback();

    /// <summary>
    /// This stub has only three of DOTween's eases, so other DOTween ease names, such as InOutSine,
    /// do not exist here.
    /// </summary>
    public enum Ease { Linear, InBack, OutQuad }

    public enum LoopType { Restart, Yoyo }

    public abstract class Tween
    {
        internal TweenCallback onStart, onComplete;
        internal Ease ease = Ease.OutQuad;
        internal int loops = 1;
        internal LoopType loopType;
        internal bool started, completed, killed;
        float elapsed;

        internal abstract float Duration { get; }
        internal virtual Transform Target => null;
        internal bool Dead => Target is Transform t && t == null;
        internal float Full => Duration * Math.Max(loops, 1);
        internal abstract void Begin();
        internal abstract void Goto(float f);

        /// <summary>Advances a top-level tween; true once it has completed.</summary>
        internal bool Step(float dt)
        {
            elapsed += dt;
            Seek(elapsed);
            return completed;
        }

        /// <summary>Shows the tween at time t from its start, loops counted.</summary>
        internal void Seek(float t)
        {
            if (!started)
            {
                started = true;
                Begin();
                if (onStart != null)
                {
                    onStart();
                }
            }
            float d = Duration;
            int n = loops < 0 ? int.MaxValue : Math.Max(loops, 1);
            bool end = loops >= 0 && t >= d * n;
            int i = end ? n - 1 : d > 0 ? (int)(t / d) : 0;
            float f = end || d <= 0 ? 1 : Math.Clamp((t - i * d) / d, 0, 1);
            if (loopType == LoopType.Yoyo && i % 2 == 1)
            {
                f = 1 - f;
            }
            Goto(Eval(f));
            if (!end)
            {
                completed = false;
            }
            else if (!completed)
            {
                completed = true;
                if (onComplete != null)
                {
                    onComplete();
                }
            }
        }

        float Eval(float f)
        {
            if (f >= 1)
            {
                return 1;
            }
            switch (ease)
            {
                case Ease.Linear: return f;
                case Ease.InBack: return f * f * (2.70158f * f - 1.70158f);
                default: return f * (2 - f);
            }
        }
    }

    public sealed class Tweener : Tween
    {
        readonly Transform target;
        readonly DOGetter<Vector3> getter;
        readonly DOSetter<Vector3> setter;
        readonly float duration;
        Vector3 start, end;
        bool fromSet;

        internal Tweener(Transform target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 end, float duration)
        {
            this.target = target;
            this.getter = getter;
            this.setter = setter;
            this.end = end;
            this.duration = duration;
            DOTween.Add(this);
        }

        internal override float Duration => duration;
        internal override Transform Target => target;

        /// <summary>Jumps the target to the given value now and tweens it back to where it was.</summary>
        public Tweener From()
        {
            start = end;
            end = getter();
            fromSet = true;
            setter(start);
            return this;
        }

        internal override void Begin()
        {
            if (!fromSet)
            {
                start = getter();
            }
        }

        internal override void Goto(float f)
        {
            float g = 1 - f;
            setter(new Vector3(start.x * g + end.x * f, start.y * g + end.y * f, start.z * g + end.z * f));
        }
    }

    public sealed class Sequence : Tween
    {
        readonly List<Tween> items = new List<Tween>();
        readonly List<float> at = new List<float>();
        float duration;

        internal Sequence()
        {
            ease = Ease.Linear;
            DOTween.Add(this);
        }

        internal override float Duration => duration;

        /// <summary>Plays t after everything appended so far; the sequence now drives t.</summary>
        public Sequence Append(Tween t)
        {
            DOTween.Remove(t);
            items.Add(t);
            at.Add(duration);
            duration += t.Full;
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            duration += interval;
            return this;
        }

        internal override void Begin()
        {
        }

        internal override void Goto(float f)
        {
            float time = f * duration;
            for (int i = 0; i < items.Count; i++)
            {
                Tween t = items[i];
                if (!t.Dead && (t.started || time >= at[i]))
                {
                    t.Seek(Math.Clamp(time - at[i], 0, t.Full));
                }
            }
        }
    }
}
