// Stand-in for the Unity engine's player loop: the messages (Awake, OnEnable, Start, Update, LateUpdate,
// OnDisable, OnDestroy), coroutines, Invoke/InvokeRepeating, deferred Destroy and simulated time.
// A frame advances Time by a fixed step; while web requests are in flight a frame waits a little for them,
// so simulated time keeps pace with real input and output. Not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class Player
    {
        public const float FrameTime = 1f / 30f;
        static readonly List<MonoBehaviour> behaviours = new();
        static readonly List<Routine> routines = new();
        static readonly List<Invocation> invocations = new();
        static readonly List<Object> destroyQueue = new();
        static readonly List<Action> frameHooks = new();
        static readonly List<Action> resetHooks = new();
        static readonly List<Action> mainThreadQueue = new();
        static readonly List<Task> pendingTasks = new();
        static readonly Stack<List<MonoBehaviour>> deferred = new();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new();
        /// <summary>Exceptions thrown by the app's messages and coroutines, as the engine logs them.</summary>
        public static readonly List<Exception> Exceptions = new();

        public static float time => Time.time;

        /// <summary>Runs build with Awake/OnEnable held back until it returns, as a scene load does.</summary>
        public static void Load(Action build)
        {
            deferred.Push(new List<MonoBehaviour>());
            List<MonoBehaviour> added;
            try { build(); }
            finally { added = deferred.Pop(); }
            foreach (var mb in added) Activate(mb);
        }

        /// <summary>Calls the [RuntimeInitializeOnLoadMethod] methods of an assembly, as the engine does after the scene loads.</summary>
        public static void RunInitializeOnLoadMethods(Assembly assembly)
        {
            var found = assembly.GetTypes().SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Where(m => m.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute)) && m.GetParameters().Length == 0);
            foreach (var method in found) Guard(() => method.Invoke(null, null));
        }

        /// <summary>Called each frame after LateUpdate (DOTween and other plug-ins run here).</summary>
        public static void AddFrameHook(Action hook) => frameHooks.Add(hook);
        /// <summary>Called first by Reset (plug-ins such as DOTween drop their state here).</summary>
        public static void AddResetHook(Action hook) => resetHooks.Add(hook);
        /// <summary>Runs action on the main thread at the next frame.</summary>
        public static void Post(Action action) { lock (mainThreadQueue) mainThreadQueue.Add(action); }
        /// <summary>Registers input/output in flight: frames wait a little for it.</summary>
        public static void Track(Task task) { lock (pendingTasks) pendingTasks.Add(task); }
        public static bool Busy { get { lock (pendingTasks) return pendingTasks.Any(t => !t.IsCompleted); } }
        public static void After(float seconds, Action action) => invocations.Add(new Invocation { Due = time + seconds, Action = action, Rate = -1 });

        /// <summary>
        /// Runs action on the main thread as the engine runs scripts: tasks continued there
        /// (ContinueWith, await) come back to the main thread at the next frame.
        /// </summary>
        public static void Do(Action action)
        {
            var previous = SynchronizationContext.Current;
            MainThread.Scheduler.threadId = Environment.CurrentManagedThreadId;
            SynchronizationContext.SetSynchronizationContext(MainThread.Context);
            try
            {
                var task = new Task(action);
                task.RunSynchronously(MainThread.Scheduler);
                if (task.IsFaulted) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(task.Exception.InnerException).Throw();
            }
            finally { SynchronizationContext.SetSynchronizationContext(previous); }
        }

        public static void Frame() => Do(FrameBody);

        static void FrameBody()
        {
            MainThread.Scheduler.RunPending();
            Task[] pending;
            lock (pendingTasks) { pendingTasks.RemoveAll(t => t.IsCompleted); pending = pendingTasks.ToArray(); }
            if (pending.Length > 0) Task.WaitAny(pending, 50);
            // Every frame advances by exactly FrameTime, however long it took. Unity's deltaTime
            // follows real elapsed time and varies from frame to frame.
            Time.deltaTime = FrameTime;
            Time.time += FrameTime;
            Action[] posted;
            lock (mainThreadQueue) { posted = mainThreadQueue.ToArray(); mainThreadQueue.Clear(); }
            foreach (var a in posted) Guard(a);
            // No FixedUpdate message is ever sent in this stub, unlike Unity, which calls it on
            // its fixed physics step.
            foreach (var mb in behaviours.ToArray())
                if (mb.awoken && !mb.started && mb.isActiveAndEnabled && !mb.destroyed)
                {
                    mb.started = true;
                    if (CallMessage(mb, "Start") is IEnumerator e) StartCoroutine(mb, e);
                }
            foreach (var mb in behaviours.ToArray())
                if (mb.started && mb.isActiveAndEnabled && !mb.destroyed) CallMessage(mb, "Update");
            foreach (var r in routines.ToArray()) if (!r.Done && r.Ready(false)) Step(r);
            foreach (var inv in invocations.ToArray())
            {
                if (inv.Due > time + 1e-5f || !invocations.Contains(inv)) continue;
                if (inv.Rate >= 0) inv.Due += Math.Max(inv.Rate, FrameTime); else invocations.Remove(inv);
                if (inv.Action != null) Guard(inv.Action);
                else if (!inv.Owner.destroyed) CallMessage(inv.Owner, inv.Method);
            }
            foreach (var mb in behaviours.ToArray())
                if (mb.started && mb.isActiveAndEnabled && !mb.destroyed) CallMessage(mb, "LateUpdate");
            foreach (var hook in frameHooks.ToArray()) Guard(hook);
            foreach (var r in routines.ToArray()) if (!r.Done && r.Ready(true)) Step(r);
            routines.RemoveAll(r => r.Done);
            var doomed = destroyQueue.ToArray();
            destroyQueue.Clear();
            foreach (var o in doomed) DestroyNow(o);
            Time.frameCount++;
        }

        /// <summary>Runs frames for the given simulated seconds.</summary>
        public static void Run(float seconds)
        {
            float end = time + seconds;
            while (time < end - 1e-5f) Frame();
        }

        /// <summary>Runs frames until the condition holds or the simulated seconds run out; returns the condition.</summary>
        public static bool RunUntil(Func<bool> condition, float maxSeconds = 30f)
        {
            float end = time + maxSeconds;
            while (!condition())
            {
                if (time >= end) return false;
                Frame();
            }
            return true;
        }

        /// <summary>Destroys every object and forgets all state: a fresh player, as for a new run.</summary>
        public static void Reset()
        {
            foreach (var hook in resetHooks.ToArray()) hook();
            foreach (var go in GameObject.all.ToArray()) if (go.transform.parent == null) DestroyNow(go);
            GameObject.all.Clear(); behaviours.Clear(); routines.Clear(); invocations.Clear(); destroyQueue.Clear();
            lock (mainThreadQueue) mainThreadQueue.Clear();
            lock (pendingTasks) pendingTasks.Clear();
            Exceptions.Clear();
        }

        internal static void Guard(Action action)
        {
            try { action(); }
            catch (Exception ex) { Exceptions.Add(ex); Debug.LogException(ex); }
        }

        // ---- messages ----
        internal static MethodInfo FindMethod(Type type, string name)
        {
            var key = (type, name);
            if (methods.TryGetValue(key, out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethodDefinition);
            return methods[key] = m;
        }

        /// <summary>Calls a message by name as the engine does; exceptions are logged, not thrown.</summary>
        public static object CallMessage(MonoBehaviour mb, string name, object arg = null)
        {
            var m = FindMethod(mb.GetType(), name);
            if (m == null) return null;
            try { return m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { arg }); }
            catch (TargetInvocationException ex) { Exceptions.Add(ex.InnerException); Debug.LogException(ex.InnerException); }
            return null;
        }

        internal static void ComponentAdded(Component c)
        {
            if (c is not MonoBehaviour mb) return;
            behaviours.Add(mb);
            if (deferred.Count > 0) deferred.Peek().Add(mb);
            else Activate(mb);
        }

        static void Activate(MonoBehaviour mb)
        {
            if (mb.destroyed || !mb.gameObject.activeInHierarchy) return;
            if (!mb.awoken) { mb.awoken = true; CallMessage(mb, "Awake"); }
            if (!mb.enabledCalled && mb.isActiveAndEnabled) { mb.enabledCalled = true; CallMessage(mb, "OnEnable"); }
        }

        static void Deactivate(MonoBehaviour mb)
        {
            if (mb.enabledCalled && !mb.isActiveAndEnabled)
            {
                mb.enabledCalled = false;
                CallMessage(mb, "OnDisable");
            }
        }

        internal static void HierarchyActivationChanged(GameObject go, bool nowActive)
        {
            var all = go.transform.Walk().SelectMany(t => t.gameObject.components.OfType<MonoBehaviour>()).ToList();
            if (deferred.Count > 0 && nowActive) { deferred.Peek().AddRange(all); return; }
            foreach (var mb in all)
            {
                if (nowActive) Activate(mb);
                else
                {
                    if (!mb.gameObject.activeInHierarchy) StopAllCoroutines(mb);
                    Deactivate(mb);
                }
            }
        }

        internal static void EnabledChanged(Behaviour b, bool nowEnabled)
        {
            if (b is not MonoBehaviour mb) return;
            if (nowEnabled) { if (deferred.Count > 0) deferred.Peek().Add(mb); else Activate(mb); }
            else Deactivate(mb);
        }

        internal static void DestroyAtEndOfFrame(Object obj) { if (!destroyQueue.Contains(obj)) destroyQueue.Add(obj); }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                var tree = go.transform.Walk().Reverse().ToList();
                foreach (var t in tree)
                    foreach (var c in t.gameObject.components.ToArray()) DestroyComponent(c);
                go.transform.parentValue?.children.Remove(go.transform);
                go.transform.parentValue = null;
                foreach (var t in tree) { t.gameObject.destroyed = true; GameObject.all.RemoveAll(g => ReferenceEquals(g, t.gameObject)); }
            }
            else if (obj is Component c) DestroyComponent(c);
            else obj.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour mb)
            {
                StopAllCoroutines(mb);
                CancelInvoke(mb, null);
                if (mb.enabledCalled) { mb.enabledCalled = false; CallMessage(mb, "OnDisable"); }
                if (mb.awoken) CallMessage(mb, "OnDestroy");
                behaviours.Remove(mb);
            }
            c.destroyed = true;
            // By reference: destroyed objects compare equal, so Remove(c) could take out the destroyed Transform.
            if (c is not Transform) c.owner?.components.RemoveAll(x => ReferenceEquals(x, c));
        }

        // ---- coroutines ----
        sealed class Routine
        {
            public MonoBehaviour Owner;
            public IEnumerator Root;
            public readonly Stack<IEnumerator> Stack = new();
            public object Waiting;
            public float WakeAt;
            public bool Done;
            public Coroutine Handle;

            public bool Ready(bool endOfFrame)
            {
                if (Owner.destroyed) { Done = true; return false; }
                switch (Waiting)
                {
                    case WaitForEndOfFrame: return endOfFrame;
                    case Coroutine c: return !endOfFrame && ((Routine)c.routine).Done;
                    case AsyncOperation op: return !endOfFrame && op.isDone;
                    default: return !endOfFrame && time >= WakeAt - 1e-5f;
                }
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{owner.name}' is inactive!");
                return null;
            }
            var r = new Routine { Owner = owner, Root = routine };
            r.Stack.Push(routine);
            r.Handle = new Coroutine { routine = r };
            routines.Add(r);
            Step(r);
            return r.Handle;
        }

        static void Step(Routine r)
        {
            r.Waiting = null;
            while (!r.Done)
            {
                var top = r.Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception ex) { Exceptions.Add(ex); Debug.LogException(ex); r.Done = true; return; }
                if (!moved)
                {
                    r.Stack.Pop();
                    if (r.Stack.Count == 0) r.Done = true;
                    continue;
                }
                var current = top.Current;
                switch (current)
                {
                    // WaitForSecondsRealtime waits in simulated Time.time here, so it resumes
                    // after a count of frames rather than by the clock as in Unity.
                    case WaitForSecondsRealtime w: r.WakeAt = time + w.waitTime; break;
                    case IEnumerator nested: r.Stack.Push(nested); continue;
                    case WaitForSeconds w: r.WakeAt = time + w.seconds; break;
                    case Coroutine or AsyncOperation or WaitForEndOfFrame: r.Waiting = current; break;
                    // A WaitForFixedUpdate falls here along with null and resumes at the next
                    // frame's coroutine pass, whereas Unity resumes it after the next FixedUpdate.
                    default: r.WakeAt = time + FrameTime / 2; break;
                }
                return;
            }
        }

        internal static void StopCoroutine(MonoBehaviour owner, Coroutine c) { if (c?.routine is Routine r && r.Owner == owner) r.Done = true; }
        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator e) { foreach (var r in routines) if (r.Owner == owner && r.Root == e) r.Done = true; }
        internal static void StopAllCoroutines(MonoBehaviour owner) { foreach (var r in routines) if (r.Owner == owner) r.Done = true; }

        // ---- Invoke ----
        sealed class Invocation { public MonoBehaviour Owner; public string Method; public float Due, Rate; public Action Action; }
        internal static void Invoke(MonoBehaviour owner, string method, float delay, float rate) =>
            invocations.Add(new Invocation { Owner = owner, Method = method, Due = time + Math.Max(delay, 0f), Rate = rate });
        internal static void CancelInvoke(MonoBehaviour owner, string method) => invocations.RemoveAll(i => i.Owner == owner && (method == null || i.Method == method));
        internal static bool IsInvoking(MonoBehaviour owner, string method) => invocations.Any(i => i.Owner == owner && (method == null || i.Method == method));
    }

    /// <summary>The main thread's task scheduler and synchronization context: both run their work at the next frame.</summary>
    static class MainThread
    {
        internal static readonly FrameScheduler Scheduler = new();
        internal static readonly SynchronizationContext Context = new FrameContext();

        internal sealed class FrameScheduler : TaskScheduler
        {
            readonly List<Task> queue = new();
            protected override void QueueTask(Task task) { lock (queue) queue.Add(task); }
            internal int threadId;
            protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued) => Environment.CurrentManagedThreadId == threadId && TryExecuteTask(task);
            protected override IEnumerable<Task> GetScheduledTasks() { lock (queue) return queue.ToArray(); }
            internal void RunPending()
            {
                Task[] tasks;
                lock (queue) { tasks = queue.ToArray(); queue.Clear(); }
                foreach (var task in tasks)
                    if (TryExecuteTask(task) && task.IsFaulted && task.Exception.InnerException is Exception ex) { Player.Exceptions.Add(ex); Debug.LogException(ex); }
            }
        }

        sealed class FrameContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => Player.Post(() => d(state));
            public override void Send(SendOrPostCallback d, object state) => d(state);
        }
    }

    public class YieldInstruction { }
    public sealed class Coroutine : YieldInstruction { internal object routine; }
    public sealed class WaitForSeconds : YieldInstruction { internal readonly float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }
    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        /// <summary>
        /// Always false in this stub, because the wait comes from Player.Step reading waitTime.
        /// Unity's keepWaiting stays true until the real-time deadline passes.
        /// </summary>
        public override bool keepWaiting => false;
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => predicate();
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }
    public class AsyncOperation : YieldInstruction
    {
        public virtual bool isDone { get; internal set; }
        /// <summary>
        /// Only 0 or 1 here. Unity reports fractional progress while an operation runs.
        /// </summary>
        public virtual float progress => isDone ? 1f : 0f;
        public event Action<AsyncOperation> completed;
        internal void Complete() { isDone = true; completed?.Invoke(this); }
    }
}
