// Stand-in for the DigitalRuby.Tween package (a small working Vector3 tween, advanced by UnityEngine.FrameLoop).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DigitalRuby.Tween
{
    /// <summary>A running tween of values of type T.</summary>
    public interface ITween<T>
    {
        object Key { get; }
        T StartValue { get; }
        T EndValue { get; }
        float Duration { get; }
        float CurrentTime { get; }
        /// <summary>Eased progress, scaleFunc(CurrentTime / Duration).</summary>
        float CurrentProgress { get; }
        T CurrentValue { get; }
    }

    /// <summary>Easing functions: map linear progress 0..1 to eased progress.</summary>
    public static class TweenScaleFunctions
    {
        public static readonly Func<float, float> Linear = t => t;
        public static readonly Func<float, float> CubicEaseIn = t => t * t * t;
    }

    /// <summary>A tween between two Vector3 values.</summary>
    public class Vector3Tween : ITween<Vector3>
    {
        public object Key { get; private set; }
        public Vector3 StartValue { get; private set; }
        public Vector3 EndValue { get; private set; }
        public float Duration { get; private set; }
        public float CurrentTime { get; private set; }
        public float CurrentProgress { get; private set; }
        public Vector3 CurrentValue { get; private set; }

        internal bool finished;
        readonly Func<float, float> scaleFunc;
        readonly Action<ITween<Vector3>> progress;
        readonly Action<ITween<Vector3>> completion;

        internal Vector3Tween(object key, Vector3 start, Vector3 end, float duration, Func<float, float> scaleFunc,
            Action<ITween<Vector3>> progress, Action<ITween<Vector3>> completion)
        {
            Key = key;
            StartValue = start;
            EndValue = end;
            Duration = duration;
            CurrentValue = start;
            this.scaleFunc = scaleFunc ?? TweenScaleFunctions.Linear;
            this.progress = progress;
            this.completion = completion;
        }

        /// <summary>Advances by dt: updates the value, calls progress, and on reaching the end calls completion.</summary>
        internal void Advance(float dt)
        {
            CurrentTime = Math.Min(CurrentTime + dt, Math.Max(Duration, 0f));
            float linear = Duration > 0f ? CurrentTime / Duration : 1f;
            CurrentProgress = scaleFunc(linear);
            CurrentValue = StartValue + (EndValue - StartValue) * CurrentProgress;
            bool done = linear >= 1f;
            if (done)
            {
                finished = true;
            }
            progress?.Invoke(this);
            if (done)
            {
                completion?.Invoke(this);
            }
        }
    }

    /// <summary>Starts tweens; the frame loop advances them with Tick each frame.</summary>
    public static class TweenFactory
    {
        static readonly List<Vector3Tween> tweens = new List<Vector3Tween>();

        /// <summary>The running tweens (read-only view).</summary>
        public static IReadOnlyList<Vector3Tween> Tweens { get { return tweens; } }

        /// <summary>
        /// Starts a Vector3 tween from start to end over duration seconds of scaled time. A running tween with the
        /// same (non-null) key is dropped first, without its completion being called. Progress is called at every
        /// tick with the tween; completion once, after the last progress call.
        /// </summary>
        public static Vector3Tween Tween(object key, Vector3 start, Vector3 end, float duration,
            Func<float, float> scaleFunc, Action<ITween<Vector3>> progress, Action<ITween<Vector3>> completion = null)
        {
            if (key != null)
            {
                for (int i = tweens.Count - 1; i >= 0; i--)
                {
                    if (Equals(tweens[i].Key, key))
                    {
                        tweens[i].finished = true;
                        tweens.RemoveAt(i);
                    }
                }
            }
            Vector3Tween tween = new Vector3Tween(key, start, end, duration, scaleFunc, progress, completion);
            tweens.Add(tween);
            return tween;
        }

        /// <summary>Advances every running tween by deltaTime (scaled) and drops the finished ones.</summary>
        internal static void Tick(float deltaTime)
        {
            // Tweens started by a callback during this tick begin advancing at the next tick.
            Vector3Tween[] running = tweens.ToArray();
            foreach (Vector3Tween tween in running)
            {
                if (!tween.finished)
                {
                    tween.Advance(deltaTime);
                }
            }
            tweens.RemoveAll(t => t.finished);
        }

        /// <summary>Drops all tweens without calling their callbacks.</summary>
        internal static void Clear()
        {
            foreach (Vector3Tween tween in tweens)
            {
                tween.finished = true;
            }
            tweens.Clear();
        }
    }
}
