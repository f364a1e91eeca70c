// Stand-in for UnityEngine.Events: UnityEvent and UnityEvent<T> with listeners added in code, and the calls a scene
// wires (persistent calls, added through UnityEditor.Events.UnityEventTools). Not Unity's code.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public abstract class UnityEventBase
    {
        protected readonly List<Delegate> listeners = new();
        /// <summary>The scene's calls: a method of an object, with an object argument. Instantiate's copy points them at the copies.</summary>
        internal readonly List<(Object target, MethodInfo method, Object argument)> persistent = new();
        public void RemoveAllListeners() => listeners.Clear();
        /// <summary>How many listeners the scene and code have added (the console screen and tests read it).</summary>
        public int ListenerCount => listeners.Count + persistent.Count;
        protected void InvokePersistent()
        {
            foreach (var (target, method, argument) in persistent.ToArray()) method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, new object[] { argument }, null);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveListener(UnityAction call) => listeners.Remove(call);
        public void Invoke() { InvokePersistent(); foreach (UnityAction listener in listeners.ToArray()) listener(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void RemoveListener(UnityAction<T0> call) => listeners.Remove(call);
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> listener in listeners.ToArray()) listener(arg0); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => listeners.Add(call);
        public void RemoveListener(UnityAction<T0, T1> call) => listeners.Remove(call);
        public void Invoke(T0 arg0, T1 arg1) { foreach (UnityAction<T0, T1> listener in listeners.ToArray()) listener(arg0, arg1); }
    }
}

namespace UnityEditor.Events
{
    public static class UnityEventTools
    {
        /// <summary>Wires a scene's call: call's method on its object, with argument.</summary>
        public static void AddObjectPersistentListener<T>(UnityEngine.Events.UnityEventBase unityEvent, UnityEngine.Events.UnityAction<T> call, T argument) where T : UnityEngine.Object =>
            unityEvent.persistent.Add(((UnityEngine.Object)call.Target, call.Method, argument));
    }
}
