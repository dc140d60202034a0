// Stand-in for the Unity player loop: the frames the host drives, Time, coroutines and their yield
// instructions, and the messages (Awake, OnEnable, Start, FixedUpdate, Update, OnDisable) sent by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameTime = 1f / 60;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static float fixedTime;

        public static IEnumerable<GameObject> Objects { get { return objects; } }

        public static void Frame()
        {
            // Every frame lasts exactly 1/60 second times timeScale here, whereas Unity measures
            // each frame's real duration.
            Time.unscaledDeltaTime = FrameTime;
            Time.deltaTime = FrameTime * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.unscaledTime += FrameTime;
            Time.frameCount++;
            SceneManagement.SceneManager.LoadPending();
            RunStarts();
            fixedTime += Time.deltaTime;
            while (fixedTime >= Time.fixedDeltaTime - 1e-5f)
            {
                fixedTime -= Time.fixedDeltaTime;
                float frameDelta = Time.deltaTime;
                // Only deltaTime is swapped for the fixed step; Unity also makes Time.time read
                // the fixed time inside FixedUpdate, but this loop leaves it at the frame's time.
                Time.deltaTime = Time.fixedDeltaTime;
                SendAll("FixedUpdate");
                Rigidbody2D.Step(Time.fixedDeltaTime);
                Time.deltaTime = frameDelta;
            }
            // Unity sends LateUpdate after Update and the coroutines, but this loop never sends a
            // LateUpdate message.
            SendAll("Update");
            DG.Tweening.DOTween.Step(Time.deltaTime, Time.unscaledDeltaTime);
            foreach (var co in coroutines.ToArray()) co.Step();
            coroutines.RemoveAll(c => c.done);
            foreach (var obj in pendingDestroy.ToArray())
                if (obj.destroyAt <= Time.time + 1e-5f)
                {
                    pendingDestroy.Remove(obj);
                    Object.DestroyImmediate(obj);
                }
            Input.EndFrame();
        }

        public static void Reset()
        {
            foreach (var g in objects) { g.destroyed = true; foreach (var c in g.components) c.destroyed = true; }
            objects.Clear();
            coroutines.Clear();
            pendingDestroy.Clear();
            pendingStart.Clear();
            Time.time = Time.unscaledTime = fixedTime = 0;
            Time.timeScale = 1;
            Time.frameCount = 0;
            SceneManagement.SceneManager.Reset();
            DG.Tweening.DOTween.Reset();
            Input.EndFrame();
            UM_InAppPurchaseManager.Client.Reset();
            IronSourceEvents.Reset();
            Facebook.Unity.FB.Reset();
            MNP.Reset();
            MNPopup.Reset();
            Percent.CrossPromotion.Reset();
        }

        static void RunStarts()
        {
            while (pendingStart.Count > 0)
            {
                var b = pendingStart[0];
                pendingStart.RemoveAt(0);
                if (b.destroyed || b.started || !b.onEnabled) continue;
                b.started = true;
                Send(b, "Start");
            }
        }

        static void SendAll(string message)
        {
            foreach (var g in objects.ToArray())
                foreach (var b in g.components.OfType<MonoBehaviour>().ToArray())
                    if (!b.destroyed && b.started && b.onEnabled && g.activeInHierarchy) Send(b, message);
        }

        internal static void Wake(Component c)
        {
            if (!(c is MonoBehaviour b)) return;
            if (!b.awoken)
            {
                b.awoken = true;
                Send(b, "Awake");
            }
            if (!b.destroyed && b.enabled && b.gameObject.activeInHierarchy) Enable(b);
        }

        internal static void Enable(MonoBehaviour b)
        {
            if (b.onEnabled) return;
            b.onEnabled = true;
            Send(b, "OnEnable");
            if (!b.started) pendingStart.Add(b);
        }

        internal static void Disable(MonoBehaviour b, bool stopCoroutines)
        {
            if (stopCoroutines) b.StopAllCoroutines();
            if (!b.onEnabled) return;
            b.onEnabled = false;
            Send(b, "OnDisable");
        }

        internal static void Send(MonoBehaviour b, string message, object arg = null)
        {
            var key = (b.GetType(), message);
            if (!methods.TryGetValue(key, out var method))
            {
                for (Type t = b.GetType(); method == null && t != null; t = t.BaseType)
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == message && m.GetParameters().Length <= 1);
                methods[key] = method;
            }
            if (method == null) return;
            object result;
            try
            {
                result = method.Invoke(b, method.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException);
                return;
            }
            if (result is IEnumerator routine) b.StartCoroutine(routine);
        }

        /// <summary>A script's exception is logged and the frame goes on, as the player does.</summary>
        internal static void LogException(Exception e)
        {
            Console.Out.WriteLine("Exception: " + e);
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static int frameCount { get; internal set; }
        /// <summary>
        /// The default is one frame (1/60 second) here, whereas Unity's default fixed timestep is
        /// 0.02 seconds, so at time scale 1 FixedUpdate runs once per frame in this loop.
        /// </summary>
        public static float fixedDeltaTime { get; set; } = Engine.FrameTime;
        public static float timeScale { get; set; } = 1;
    }

    public class YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSecondsRealtime(float time) { seconds = time; }
    }

    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }

    public class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        object waitFor;
        float resumeAt;
        int frame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        bool Ready()
        {
            if (waitFor == null) return true;
            if (Time.frameCount < frame) return false;
            switch (waitFor)
            {
                case Coroutine c: return c == this || c.done;
                case CustomYieldInstruction c: return !c.keepWaiting;
                case AsyncOperation a: return a.isDone;
                case WaitForSecondsRealtime _: return Time.unscaledTime >= resumeAt - 1e-5f;
                default: return Time.time >= resumeAt - 1e-5f;
            }
        }

        internal void Step()
        {
            while (!done)
            {
                if (owner.destroyed) { done = true; return; }
                if (!Ready()) return;
                waitFor = null;
                IEnumerator top = stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { done = true; Engine.LogException(e); return; }
                if (!moved)
                {
                    stack.Pop();
                    if (stack.Count == 0) done = true;
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested && !(current is CustomYieldInstruction)) { stack.Push(nested); continue; }
                frame = Time.frameCount + 1;
                waitFor = current is YieldInstruction || current is CustomYieldInstruction ? current : this;
                if (current is WaitForSeconds w) resumeAt = Time.time + w.seconds;
                if (current is WaitForSecondsRealtime r) resumeAt = Time.unscaledTime + r.seconds;
                return;
            }
        }
    }
}
