// Stand-in for DOTween's core (DG.Tweening): tweens, their settings and the per-frame update.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    public enum Ease { Linear, OutCubic, InExpo, OutExpo, InBack, OutBack }

    public enum LoopType { Restart, Yoyo }

    public enum RotateMode { WorldAxisAdd, LocalAxisAdd }

    public delegate void TweenCallback();

    public class Tweener
    {
        internal readonly UnityEngine.Object target;
        readonly float duration;
        readonly Action<float> apply;
        int loops = 1;
        LoopType loopType = LoopType.Restart;
        bool unscaled;
        float elapsed;
        int loopsDone;
        TweenCallback onComplete, onStepComplete;
        internal bool paused, killed;

        internal Tweener(UnityEngine.Object target, float duration, Action<float> apply)
        {
            this.target = target;
            this.duration = duration;
            this.apply = apply;
            if (duration <= 0f) apply(1f);
            DOTween.Add(this);
        }

        /// <summary>
        /// The ease is ignored in this stub, so every tween moves linearly. DOTween itself shapes
        /// progress along the chosen ease curve.
        /// </summary>
        public Tweener SetEase(Ease ease) { return this; }

        public Tweener SetLoops(int loops, LoopType loopType = LoopType.Restart)
        {
            this.loops = loops;
            this.loopType = loopType;
            return this;
        }

        public Tweener SetUpdate(bool isIndependentUpdate)
        {
            unscaled = isIndependentUpdate;
            return this;
        }

        public Tweener OnComplete(TweenCallback action)
        {
            onComplete = action;
            return this;
        }

        public Tweener OnStepComplete(TweenCallback action)
        {
            onStepComplete = action;
            return this;
        }

        float Position(int loop, float fraction)
        {
            return loopType == LoopType.Yoyo && loop % 2 == 1 ? 1f - fraction : fraction;
        }

        void Finish()
        {
            killed = true;
            onStepComplete?.Invoke();
            onComplete?.Invoke();
        }

        internal void Advance(float scaledDt, float unscaledDt)
        {
            if (killed || paused) return;
            if (target == null) { killed = true; return; }
            if (duration <= 0f) { Finish(); return; }
            elapsed += unscaled ? unscaledDt : scaledDt;
            while (elapsed >= duration)
            {
                elapsed -= duration;
                apply(Position(loopsDone, 1f));
                loopsDone++;
                if (loops >= 0 && loopsDone >= Math.Max(loops, 1)) { Finish(); return; }
                onStepComplete?.Invoke();
                if (killed || paused) return;
            }
            apply(Position(loopsDone, elapsed / duration));
        }

        internal void Complete()
        {
            killed = true;
            if (loops < 0) return;
            if (duration > 0f) apply(Position(Math.Max(loops, 1) - 1, 1f));
            onComplete?.Invoke();
        }
    }

    public static class DOTween
    {
        static readonly List<Tweener> tweens = new List<Tweener>();

        internal static void Add(Tweener tween)
        {
            tweens.Add(tween);
        }

        internal static void Step(float scaledDt, float unscaledDt)
        {
            foreach (var tween in tweens.ToArray()) tween.Advance(scaledDt, unscaledDt);
            tweens.RemoveAll(t => t.killed);
        }

        internal static void Reset()
        {
            tweens.Clear();
        }

        internal static int Kill(UnityEngine.Object target, bool complete)
        {
            int count = 0;
            foreach (var tween in tweens.ToArray())
            {
                if (tween.killed || !ReferenceEquals(tween.target, target)) continue;
                if (complete) tween.Complete();
                tween.killed = true;
                count++;
            }
            tweens.RemoveAll(t => t.killed);
            return count;
        }

        internal static int SetPaused(UnityEngine.Object target, bool paused)
        {
            int count = 0;
            foreach (var tween in tweens)
            {
                if (tween.killed || tween.paused == paused || !ReferenceEquals(tween.target, target)) continue;
                tween.paused = paused;
                count++;
            }
            return count;
        }
    }
}
