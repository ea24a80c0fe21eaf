// Stand-in-only frame loop (the engine's player loop): the host and the tests step it; Reset clears the world for a test.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class FrameLoop
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<(Object obj, float at)> doomed = new List<(Object, float)>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(MonoBehaviour owner, string method, float at, float repeat)> invokes = new List<(MonoBehaviour, string, float, float)>();
        static float fixedAccumulator;
        internal static bool inFrame;

        internal static void Register(GameObject go) { objects.Add(go); }
        internal static IEnumerable<GameObject> Objects() { return objects.Where(o => !o.destroyed).ToList(); }
        internal static int RootIndex(Transform t) { return objects.Where(o => o.transform.parent == null).ToList().IndexOf(t.gameObject); }

        static IEnumerable<MonoBehaviour> Live()
        {
            foreach (var go in objects.ToList())
                if (!go.destroyed && go.activeInHierarchy)
                    foreach (var c in go.components.ToList())
                        if (c is MonoBehaviour b && b.enabled && !b.destroyed && b.awoken) yield return b;
        }

        /// <summary>Runs one frame of dt seconds (unscaled).</summary>
        public static void Step(float dt = 1f / 60f)
        {
            inFrame = true;
            Time.Advance(dt);
            Input.BeginFrame();
            foreach (var b in Live().ToList())
                if (!b.started && !b.destroyed) { b.started = true; b.Send("Start"); }
            fixedAccumulator += Time.deltaTime;
            while (fixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                foreach (var b in Live().ToList()) if (b.started) b.Send("FixedUpdate");
                Physics2D.Simulate(Time.fixedDeltaTime);
            }
            foreach (var b in Live().ToList()) if (b.started) b.Send("Update");
            RunInvokes();
            RunCoroutines(false);
            foreach (var b in Live().ToList()) if (b.started) b.Send("LateUpdate");
            DigitalRuby.Tween.TweenFactory.Tick(Time.deltaTime);
            RunCoroutines(true);
            RunDestroys();
            Input.EndFrame();
            inFrame = false;
            SceneManager.FinishPendingLoad();
        }

        /// <summary>Runs frames of dt seconds until the condition holds or the frame count runs out; true if it held.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames, float dt = 1f / 60f)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                Step(dt);
            }
            return condition();
        }

        public static void Run(float seconds, float dt = 1f / 60f)
        {
            int frames = Mathf.CeilToInt(seconds / dt);
            for (int i = 0; i < frames; i++) Step(dt);
        }

        /// <summary>Sends a message (OnApplicationPause, OnApplicationQuit...) to every live script.</summary>
        public static void Broadcast(string message, params object[] args)
        {
            foreach (var b in Live().ToList()) b.Send(message, args);
        }

        /// <summary>Clears the world: objects, time, input, prefs in memory, scenes, tweens and the stand-in services.</summary>
        public static void Reset()
        {
            foreach (var go in objects) go.destroyed = true;
            foreach (var go in objects) foreach (var c in go.components) c.destroyed = true;
            objects.Clear(); doomed.Clear(); coroutines.Clear(); invokes.Clear();
            fixedAccumulator = 0; inFrame = false;
            Time.Reset(); Input.Reset(); Screen.Reset(); Application.Reset(); PlayerPrefs.Reset(); SceneManager.Reset();
            Physics2D.Reset(); Random.InitState(0);
            DigitalRuby.Tween.TweenFactory.Clear();
            UnityEngine.EventSystems.EventSystem.current = null;
            GameBackend.Reset(); UnityEngine.Advertisements.Advertisement.Reset(); Stores.Store.Reset(); Firebase.FirebaseApp.Reset();
        }

        internal static void ScheduleDestroy(Object obj, float delay) { doomed.Add((obj, Time.time + delay)); }

        static void RunDestroys()
        {
            var due = doomed.Where(d => d.at <= Time.time).ToList();
            doomed.RemoveAll(d => d.at <= Time.time);
            foreach (var d in due) DestroyNow(d.obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            if (obj is Transform) obj = ((Transform)obj).gameObject;
            if (obj is GameObject go)
            {
                bool active = go.activeInHierarchy;
                foreach (var t in go.transform.SelfAndDescendants().Reverse().ToList())
                {
                    foreach (var c in t.gameObject.components.ToList())
                    {
                        if (c is MonoBehaviour b && !c.destroyed)
                        {
                            if (active && b.enabled) b.Send("OnDisable");
                            if (b.awoken) b.Send("OnDestroy");
                        }
                        c.destroyed = true;
                    }
                    t.gameObject.destroyed = true;
                    objects.Remove(t.gameObject);
                }
                go.transform.parentTransform?.children.Remove(go.transform);
                go.transform.parentTransform = null;
            }
            else if (obj is Component comp)
            {
                if (comp is MonoBehaviour b)
                {
                    if (b.isActiveAndEnabled) b.Send("OnDisable");
                    if (b.awoken) b.Send("OnDestroy");
                }
                comp.destroyed = true;
                comp.gameObject.components.Remove(comp);
            }
            else obj.destroyed = true;
        }

        // Scene change: everything not kept by DontDestroyOnLoad goes.
        internal static void UnloadScene()
        {
            foreach (var go in objects.Where(o => o.transform.parent == null && !o.keptOnLoad && !o.destroyed).ToList()) DestroyNow(go);
            doomed.Clear();
            fixedAccumulator = 0;
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float repeat) { invokes.Add((owner, method, Time.time + delay, repeat)); }
        internal static void CancelInvoke(MonoBehaviour owner, string method) { invokes.RemoveAll(i => i.owner == (object)owner && (method == null || i.method == method)); }
        internal static bool IsInvoking(MonoBehaviour owner, string method) { return invokes.Any(i => i.owner == (object)owner && i.method == method); }

        static void RunInvokes()
        {
            foreach (var inv in invokes.ToList())
            {
                if (inv.owner.destroyed) { invokes.Remove(inv); continue; }
                if (inv.at > Time.time) continue;
                invokes.Remove(inv);
                if (inv.repeat >= 0) invokes.Add((inv.owner, inv.method, inv.at + Math.Max(inv.repeat, 0.0001f), inv.repeat));
                if (MonoBehaviour.Message(inv.owner.GetType(), inv.method) == null)
                    Debug.LogError("Trying to Invoke method: " + inv.owner.GetType().Name + "." + inv.method + " couldn't be called.");
                else inv.owner.Send(inv.method);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine(owner, routine);
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                co.done = true;
                return co;
            }
            Advance(co);
            if (!co.done) coroutines.Add(co);
            return co;
        }

        internal static void StopCoroutine(MonoBehaviour owner, Coroutine co, IEnumerator routine)
        {
            foreach (var c in coroutines.Where(c => c.owner == (object)owner && (co == null && routine == null || c == co || c.stack.Contains(routine))).ToList())
            {
                c.done = true;
                coroutines.Remove(c);
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in coroutines.ToList())
            {
                if (co.done) { coroutines.Remove(co); continue; }
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { co.done = true; coroutines.Remove(co); continue; }
                if ((co.waitingFor is WaitForEndOfFrame) != endOfFrame) continue;
                if (!Ready(co)) continue;
                Advance(co);
                if (co.done) coroutines.Remove(co);
            }
        }

        static bool Ready(Coroutine co)
        {
            switch (co.waitingFor)
            {
                case WaitForSeconds _: return Time.time >= co.waitUntil;
                case WaitForSecondsRealtime _: return Time.realtimeSinceStartup >= co.waitUntil;
                case Coroutine inner: return inner.done;
                case WWW www: return www.isDone;
                default: return true;
            }
        }

        static void Advance(Coroutine co)
        {
            while (co.stack.Count > 0)
            {
                IEnumerator top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); co.done = true; return; }
                if (co.done) return;
                if (!moved) { co.stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.waitingFor = y;
                if (y is WaitForSeconds w) co.waitUntil = Time.time + w.seconds;
                if (y is WaitForSecondsRealtime r) co.waitUntil = Time.realtimeSinceStartup + r.seconds;
                return;
            }
            co.done = true;
        }
    }
}
