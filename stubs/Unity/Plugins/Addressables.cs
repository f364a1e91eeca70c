// Stand-in for Unity's Addressables (UnityEngine.AddressableAssets, ResourceManagement.AsyncOperations); not the vendor's code.
// There are no asset bundles or prefabs: a key is what the start registered with Addressables.Register, a builder
// that makes the object. InstantiateAsync completes on a later frame through the frame loop.
using System;
using System.Collections.Generic;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus { None, Succeeded, Failed }

    internal sealed class Operation<TObject>
    {
        internal TObject Result;
        internal AsyncOperationStatus Status;
        internal Action<AsyncOperationHandle<TObject>> Completed;
        internal bool IsDone => Status != AsyncOperationStatus.None;

        internal void Finish(TObject result, Exception exception)
        {
            Result = result;
            Status = exception == null ? AsyncOperationStatus.Succeeded : AsyncOperationStatus.Failed;
            var callbacks = Completed; Completed = null;
            if (callbacks != null) foreach (Action<AsyncOperationHandle<TObject>> c in callbacks.GetInvocationList()) Player.Guard(() => c(new AsyncOperationHandle<TObject>(this)));
        }
    }

    public struct AsyncOperationHandle<TObject>
    {
        readonly Operation<TObject> op;
        internal AsyncOperationHandle(Operation<TObject> op) { this.op = op; }
        public TObject Result => op == null ? default : op.Result;
        public AsyncOperationStatus Status => op?.Status ?? AsyncOperationStatus.None;
        public bool IsDone => op != null && op.IsDone;
        public bool IsValid() => op != null;
        /// <summary>Fires once the operation is done; a handler added after that runs at once.</summary>
        public event Action<AsyncOperationHandle<TObject>> Completed
        {
            add { if (op == null) return; if (op.IsDone) value?.Invoke(this); else op.Completed += value; }
            remove { if (op != null) op.Completed -= value; }
        }
    }
}

namespace UnityEngine.AddressableAssets
{
    public class InvalidKeyException : Exception
    {
        public object Key { get; }
        public InvalidKeyException(object key, Type type) : base($"No Addressable asset is registered for Key={key}, Type={type}") { Key = key; }
    }

    public static class Addressables
    {
        static readonly Dictionary<string, Func<Transform, GameObject>> builders = new();
        static readonly HashSet<GameObject> instances = new();

        /// <summary>Says what a key instantiates: build gets the parent (or null) and returns the new root object.</summary>
        public static void Register(string key, Func<Transform, GameObject> build) => builders[key] = build;
        /// <summary>Registers a template object: each instantiation is a copy of it.</summary>
        public static void Register(string key, GameObject prefab) => Register(key, parent => Object.Instantiate(prefab, parent));

        public static AsyncOperationHandle<GameObject> InstantiateAsync(object key, Transform parent = null, bool instantiateInWorldSpace = false, bool trackHandle = true)
        {
            var op = new Operation<GameObject>();
            Player.After(0f, () =>
            {
                if (key == null || !builders.TryGetValue(key.ToString(), out var build))
                {
                    var missing = new InvalidKeyException(key, typeof(GameObject));
                    Debug.LogError(missing.Message);
                    op.Finish(null, missing);
                    return;
                }
                GameObject go = null;
                try
                {
                    // Awake/OnEnable wait until the whole object is built, as for a prefab.
                    Player.Load(() =>
                    {
                        go = build(parent);
                        if (go != null && parent != null && go.transform.parent != parent) go.transform.SetParent(parent, instantiateInWorldSpace);
                    });
                }
                catch (Exception ex) { Debug.LogException(ex); op.Finish(null, ex); return; }
                instances.RemoveWhere(g => g == null);
                if (go != null) instances.Add(go);
                op.Finish(go, go == null ? new InvalidKeyException(key, typeof(GameObject)) : null);
            });
            return new AsyncOperationHandle<GameObject>(op);
        }

        /// <summary>Destroys an object InstantiateAsync made; false (and nothing destroyed) for any other object.</summary>
        public static bool ReleaseInstance(GameObject instance)
        {
            if (instance is null || !instances.Remove(instance)) return false;
            Object.Destroy(instance);
            return true;
        }
    }
}
