// Stand-in for DOTween's shortcut extensions (DG.Tweening): the DO... methods on Transform, UI graphics, SpriteRenderer, Camera and Component.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static float L(float a, float b, float p)
        {
            return a + (b - a) * p;
        }

        static Vector3 L(Vector3 a, Vector3 b, float p)
        {
            return new Vector3(L(a.x, b.x, p), L(a.y, b.y, p), L(a.z, b.z, p));
        }

        static Vector3 Add(Vector3 a, Vector3 b, float scale)
        {
            return new Vector3(a.x + b.x * scale, a.y + b.y * scale, a.z + b.z * scale);
        }

        static float Snap(float value, bool snapping)
        {
            return snapping ? MathF.Round(value) : value;
        }

        // Tweens one axis (0 x, 1 y) of a vector and keeps the others as they are then.
        static Tweener Axis(Component target, float duration, Func<Vector3> get, Action<Vector3> set, int axis, float endValue, bool snapping = false)
        {
            float start = axis == 0 ? get().x : get().y;
            return new Tweener(target, duration, p =>
            {
                Vector3 v = get();
                float value = Snap(L(start, endValue, p), snapping);
                set(axis == 0 ? new Vector3(value, v.y, v.z) : new Vector3(v.x, value, v.z));
            });
        }

        static Tweener Fade(Component target, float duration, Func<Color> get, Action<Color> set, float endValue)
        {
            float start = get().a;
            return new Tweener(target, duration, p =>
            {
                Color c = get();
                set(new Color(c.r, c.g, c.b, L(start, endValue, p)));
            });
        }

        static Vector3 Wave(Vector3 strength, int vibrato, float p, bool fadeOut)
        {
            float angle = 2f * MathF.PI * Math.Max(1, vibrato) * p;
            float fade = fadeOut ? 1f - p : 1f;
            return new Vector3(strength.x * MathF.Sin(angle) * fade, strength.y * MathF.Sin(angle + 2.1f) * fade,
                strength.z * MathF.Sin(angle + 4.2f) * fade);
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 start = target.position;
            return new Tweener(target, duration, p => target.position = L(start, endValue, p));
        }

        public static Tweener DOMoveX(this Transform target, float endValue, float duration)
        {
            return Axis(target, duration, () => target.position, v => target.position = v, 0, endValue);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration)
        {
            return Axis(target, duration, () => target.position, v => target.position = v, 1, endValue);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 start = target.localPosition;
            return new Tweener(target, duration, p => target.localPosition = L(start, endValue, p));
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Axis(target, duration, () => target.localPosition, v => target.localPosition = v, 0, endValue, snapping);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return Axis(target, duration, () => target.localPosition, v => target.localPosition = v, 1, endValue);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 start = target.localScale;
            return new Tweener(target, duration, p => target.localScale = L(start, endValue, p));
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
        {
            return Axis(target, duration, () => target.localScale, v => target.localScale = v, 0, endValue);
        }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        {
            return Axis(target, duration, () => target.localScale, v => target.localScale = v, 1, endValue);
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode)
        {
            if (mode == RotateMode.LocalAxisAdd)
            {
                Vector3 localStart = target.localEulerAngles;
                return new Tweener(target, duration, p => target.localEulerAngles = Add(localStart, endValue, p));
            }
            Vector3 start = target.eulerAngles;
            return new Tweener(target, duration, p => target.eulerAngles = Add(start, endValue, p));
        }

        public static Tweener DORotateQuaternion(this Transform target, Quaternion endValue, float duration)
        {
            Quaternion a = target.rotation;
            Quaternion b = endValue;
            float sign = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w < 0f ? -1f : 1f;
            return new Tweener(target, duration, p =>
            {
                if (p >= 1f) { target.rotation = endValue; return; }
                float x = L(a.x, sign * b.x, p), y = L(a.y, sign * b.y, p), z = L(a.z, sign * b.z, p), w = L(a.w, sign * b.w, p);
                float n = MathF.Sqrt(x * x + y * y + z * z + w * w);
                target.rotation = new Quaternion(x / n, y / n, z / n, w / n);
            });
        }

        /// <summary>
        /// elasticity is ignored here. The punch is a sine that fades linearly back to the start
        /// scale. In DOTween, elasticity sets how far the bounce swings past the start.
        /// </summary>
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            Vector3 start = target.localScale;
            return new Tweener(target, duration, p =>
                target.localScale = p <= 0f || p >= 1f ? start : Add(start, punch, MathF.Sin(MathF.PI * Math.Max(1, vibrato) * p) * (1f - p)));
        }

        /// <summary>
        /// As with DOPunchScale, elasticity has no effect in this stub, unlike in DOTween.
        /// </summary>
        public static Tweener DOPunchPosition(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            Vector3 start = target.localPosition;
            return new Tweener(target, duration, p =>
                target.localPosition = p <= 0f || p >= 1f ? start : Add(start, punch, MathF.Sin(MathF.PI * Math.Max(1, vibrato) * p) * (1f - p)));
        }

        /// <summary>
        /// randomness is ignored. The shake is a fixed sine on each axis, with the axes offset in
        /// phase, so it repeats the same path each time. DOTween's shake picks its directions at
        /// random within the randomness angle.
        /// </summary>
        public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f,
            bool snapping = false, bool fadeOut = true)
        {
            Vector3 start = target.localPosition;
            return new Tweener(target, duration, p =>
            {
                if (p <= 0f || p >= 1f) { target.localPosition = start; return; }
                Vector3 v = Add(start, Wave(strength, vibrato, p, fadeOut), 1f);
                target.localPosition = new Vector3(Snap(v.x, snapping), Snap(v.y, snapping), Snap(v.z, snapping));
            });
        }

        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f,
            bool snapping = false, bool fadeOut = true)
        {
            return target.DOShakePosition(duration, new Vector3(strength, strength, strength), vibrato, randomness, snapping, fadeOut);
        }

        /// <summary>
        /// randomness is ignored here as well. The same angle strength moves all three axes in a
        /// fixed wave, unlike DOTween's random shake.
        /// </summary>
        public static Tweener DOShakeRotation(this Transform target, float duration, float strength = 90f, int vibrato = 10, float randomness = 90f,
            bool fadeOut = true)
        {
            Quaternion start = target.localRotation;
            Vector3 startAngles = target.localEulerAngles;
            Vector3 size = new Vector3(strength, strength, strength);
            return new Tweener(target, duration, p =>
            {
                if (p <= 0f || p >= 1f) { target.localRotation = start; return; }
                target.localEulerAngles = Add(startAngles, Wave(size, vibrato, p, fadeOut), 1f);
            });
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return Fade(target, duration, () => target.color, c => target.color = c, endValue);
        }

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return Fade(target, duration, () => target.color, c => target.color = c, endValue);
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            Color start = target.color;
            return new Tweener(target, duration, p => target.color = new Color(L(start.r, endValue.r, p), L(start.g, endValue.g, p),
                L(start.b, endValue.b, p), L(start.a, endValue.a, p)));
        }

        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
        {
            float start = target.fillAmount;
            return new Tweener(target, duration, p => target.fillAmount = L(start, endValue, p));
        }

        public static Tweener DOOrthoSize(this Camera target, float endValue, float duration)
        {
            float start = target.orthographicSize;
            return new Tweener(target, duration, p => target.orthographicSize = L(start, endValue, p));
        }

        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }

        public static int DOPause(this Component target)
        {
            return DOTween.SetPaused(target, true);
        }

        public static int DOPlay(this Component target)
        {
            return DOTween.SetPaused(target, false);
        }
    }
}
