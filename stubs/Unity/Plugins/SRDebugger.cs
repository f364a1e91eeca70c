// Stand-in for SRDebugger and SRF (SRDebugger, SRDebugger.Internal, SRF.Service): the option attributes and the
// options registry, which keeps the containers it is given in a list; no debug panel. Not the vendor's code.
using System;
using System.Collections.Generic;

namespace SRDebugger
{
    [AttributeUsage(AttributeTargets.Property)]
    public class IncrementAttribute : Attribute
    {
        public readonly double Increment;
        public IncrementAttribute(double increment) { Increment = increment; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class NumberRangeAttribute : Attribute
    {
        public readonly double Min, Max;
        public NumberRangeAttribute(double min, double max) { Min = min; Max = max; }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Method)]
    public class SortAttribute : Attribute
    {
        public readonly int SortPriority;
        public SortAttribute(int priority) { SortPriority = priority; }
    }
}

namespace SRDebugger.Internal
{
    public class InternalOptionsRegistry
    {
        /// <summary>The option containers added so far (SROptions.Current among them once it has started).</summary>
        public readonly List<object> Containers = new();
        public void AddOptionContainer(object obj) { if (obj != null && !Containers.Contains(obj)) Containers.Add(obj); }
    }
}

namespace SRF.Service
{
    public static class SRServiceManager
    {
        static readonly Dictionary<Type, object> services = new();
        /// <summary>The one instance of the service, made on first request.</summary>
        public static T GetService<T>() where T : class
        {
            lock (services)
            {
                if (!services.TryGetValue(typeof(T), out var service)) services[typeof(T)] = service = Activator.CreateInstance<T>();
                return (T)service;
            }
        }
    }
}
