// Stand-in for the Unity engine's MonoBehaviour: messages called by name, Invoke and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, enableSent;

        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        internal static MethodInfo Message(Type type, string name)
        {
            if (messages.TryGetValue((type, name), out var m)) return m;
            for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == name).OrderByDescending(x => x.GetParameters().Length).FirstOrDefault();
            return messages[(type, name)] = m;
        }

        // Calls a message by name, like the engine: a missing method is fine; an IEnumerator result runs as a coroutine.
        internal bool Send(string method, params object[] args)
        {
            if (destroyed) return false;
            if (method == "OnEnable") { if (enableSent) return false; enableSent = true; }
            if (method == "OnDisable") { if (!enableSent) return false; enableSent = false; }
            MethodInfo m = Message(GetType(), method);
            if (m == null) return false;
            object[] pass = m.GetParameters().Length == 0 ? null : args;
            try
            {
                object result = m.Invoke(this, pass);
                if (result is IEnumerator routine) StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            return true;
        }

        internal void Activate()
        {
            if (destroyed) return;
            if (!awoken) { awoken = true; Send("Awake"); }
            if (enabled && gameObject.activeInHierarchy) Send("OnEnable");
        }

        public Coroutine StartCoroutine(IEnumerator routine) { return FrameLoop.StartCoroutine(this, routine); }
        /// <summary>
        /// A method name that is not found throws a NullReferenceException here, while Unity logs
        /// an error instead.
        /// </summary>
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine((IEnumerator)Message(GetType(), methodName).Invoke(this, null)); }
        public void StopCoroutine(Coroutine routine) { FrameLoop.StopCoroutine(this, routine, null); }
        public void StopCoroutine(IEnumerator routine) { FrameLoop.StopCoroutine(this, null, routine); }
        public void StopAllCoroutines() { FrameLoop.StopCoroutine(this, null, null); }

        public void Invoke(string methodName, float time) { FrameLoop.AddInvoke(this, methodName, time, -1); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { FrameLoop.AddInvoke(this, methodName, time, repeatRate); }
        public void CancelInvoke() { FrameLoop.CancelInvoke(this, null); }
        public void CancelInvoke(string methodName) { FrameLoop.CancelInvoke(this, methodName); }
        public bool IsInvoking(string methodName) { return FrameLoop.IsInvoking(this, methodName); }

        public static void print(object message) { Debug.Log(message); }
    }

    public class YieldInstruction { }
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitingFor;
        internal float waitUntil;
        internal bool realtime, done;
        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; stack.Push(routine); }
    }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSecondsRealtime(float time) { seconds = time; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
}
