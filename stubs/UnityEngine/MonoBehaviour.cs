// Stand-in for the Unity engine: script messages, coroutines, time and the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Sends script messages by reflection and runs frames only when Engine.Step is called; the
    /// enabled flag from Behaviour is never read, so clearing it does not stop Update as it would
    /// in Unity.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool live;
        internal bool started;
        readonly Dictionary<string, Action> messages = new Dictionary<string, Action>();

        public Coroutine StartCoroutine(IEnumerator routine) {
            var coroutine = new Coroutine(this, routine);
            Engine.coroutines.Add(coroutine);
            coroutine.Run();
            return coroutine;
        }

        // Calls the message of that name if the script has one, private ones too.
        internal void Send(string message) {
            Action action;
            if (!messages.TryGetValue(message, out action)) {
                for (var type = GetType(); action == null && type != typeof(MonoBehaviour); type = type.BaseType) {
                    var method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                    if (method != null) {
                        action = (Action)method.CreateDelegate(typeof(Action), this);
                    }
                }
                messages[message] = action;
            }
            if (action != null) {
                action();
            }
        }
    }

    public static class Engine
    {
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();

        internal static void Enable(MonoBehaviour behaviour) {
            if (behaviour.live) {
                return;
            }
            behaviour.live = true;
            if (!behaviour.awoken) {
                behaviour.awoken = true;
                behaviour.Send("Awake");
            }
            behaviour.Send("OnEnable");
        }

        /// <summary>
        /// Deactivation marks the owner's coroutines done but sends no OnDisable, unlike Unity,
        /// which calls it.
        /// </summary>
        internal static void Disable(MonoBehaviour behaviour) {
            if (!behaviour.live) {
                return;
            }
            behaviour.live = false;
            foreach (var coroutine in coroutines) {
                if (coroutine.owner == behaviour) {
                    coroutine.done = true;
                }
            }
        }

        // One frame: advances the time, starts and updates the active scripts, resumes their routines.
        public static void Step(float deltaTime) {
            Time.deltaTime = deltaTime;
            Time.elapsed += deltaTime;
            foreach (var behaviour in behaviours.ToArray()) {
                if (behaviour.live && !behaviour.started) {
                    behaviour.started = true;
                    behaviour.Send("Start");
                }
            }
            foreach (var behaviour in behaviours.ToArray()) {
                if (behaviour.live) {
                    behaviour.Send("Update");
                }
            }
            foreach (var coroutine in coroutines.ToArray()) {
                coroutine.Resume();
            }
            coroutines.RemoveAll(coroutine => coroutine.done);
        }
    }

    public static class Time
    {
        internal static double elapsed;

        public static float time {
            get { return (float)elapsed; }
        }

        public static float deltaTime { get; internal set; }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) {
            this.seconds = seconds;
        }
    }

    public sealed class WaitUntil : YieldInstruction
    {
        internal readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate) {
            this.predicate = predicate;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        readonly Stack<IEnumerator> routines = new Stack<IEnumerator>();
        internal readonly MonoBehaviour owner;
        internal bool done;
        object waitingFor;
        double resumeAt;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) {
            this.owner = owner;
            routines.Push(routine);
        }

        // Runs the routine, and the routines it yields, until it waits for something or ends.
        internal void Run() {
            while (!done) {
                var routine = routines.Peek();
                if (!routine.MoveNext()) {
                    routines.Pop();
                    done |= routines.Count == 0;
                    continue;
                }
                if (done) {
                    return;
                }
                var nested = routine.Current as IEnumerator;
                if (nested != null) {
                    routines.Push(nested);
                    continue;
                }
                waitingFor = routine.Current;
                var wait = waitingFor as WaitForSeconds;
                if (wait != null) {
                    resumeAt = Time.elapsed + wait.seconds - 1e-6;
                }
                return;
            }
        }

        internal void Resume() {
            if (done || !Ready()) {
                return;
            }
            waitingFor = null;
            Run();
        }

        bool Ready() {
            if (waitingFor is WaitForSeconds) {
                return Time.elapsed >= resumeAt;
            }
            var until = waitingFor as WaitUntil;
            if (until != null) {
                return until.predicate();
            }
            var coroutine = waitingFor as Coroutine;
            return coroutine == null || coroutine.done;
        }
    }
}
