// Stand-in for DOTween's engine and shortcuts (DOTween cannot be had here): a hidden
// MonoBehaviour advances every live top-level tween by Time.deltaTime each frame.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static GameObject host;
        static DOTweenRunner runner;

        public static Sequence Sequence()
        {
            return new Sequence();
        }

        /// <summary>Registers a new tween, (re)creating the runner; a destroyed runner drops the old scene's tweens.</summary>
        internal static void Add(Tween t)
        {
            if (host == null || runner == null)
            {
                tweens.Clear();
                host = new GameObject("[DOTween]");
                Object.DontDestroyOnLoad(host);
                runner = host.AddComponent<DOTweenRunner>();
            }
            tweens.Add(t);
        }

        internal static void Remove(Tween t)
        {
            tweens.Remove(t);
        }

        internal static void Update(float dt)
        {
            foreach (Tween t in tweens.ToArray())
            {
                if (!t.killed && (t.Dead || t.Step(dt)))
                {
                    t.killed = true;
                }
            }
            tweens.RemoveAll(t => t.killed);
        }

        internal static int Kill(Transform target)
        {
            int n = 0;
            foreach (Tween t in tweens)
            {
                if (!t.killed && (object)t.Target == target)
                {
                    t.killed = true;
                    n++;
                }
            }
            tweens.RemoveAll(t => t.killed);
            return n;
        }
    }

    internal sealed class DOTweenRunner : MonoBehaviour
    {
        public void Update()
        {
            DOTween.Update(Time.deltaTime);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        /// <summary>loops = -1 loops for ever.</summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            t.loops = loops;
            t.loopType = loopType;
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onStart = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            return new Tweener(target, () => new Vector3(target.localPosition.x, 0, 0), v =>
            {
                Vector3 p = target.localPosition;
                p.x = v.x;
                target.localPosition = p;
            }, new Vector3(endValue, 0, 0), duration);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return new Tweener(target, () => new Vector3(0, target.localPosition.y, 0), v =>
            {
                Vector3 p = target.localPosition;
                p.y = v.y;
                target.localPosition = p;
            }, new Vector3(0, endValue, 0), duration);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return new Tweener(target, () => target.localPosition, v => target.localPosition = v, endValue, duration);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return new Tweener(target, () => target.localScale, v => target.localScale = v, endValue, duration);
        }

        /// <summary>Kills every tween on target without completing it; returns how many.</summary>
        public static int DOKill(this Transform target)
        {
            // This stub takes no complete flag, unlike DOTween's DOKill, whose optional complete
            // argument can finish the tweens before it kills them.
            return DOTween.Kill(target);
        }
    }
}
