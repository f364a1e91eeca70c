/*
 * Holds one options container for the SRDebugger options panel, created after the first scene
 * loads and registered with the options registry. Change notices go out both through SRDebugger's
 * own event and through the standard INotifyPropertyChanged event. Nested attribute subclasses let
 * option members be annotated with short names.
 */
using System;
using System.ComponentModel;
using SRDebugger.Internal;
using SRF.Service;
using UnityEngine;
using UnityEngine.Scripting;

#pragma warning disable 1591

// ReSharper disable InconsistentNaming

[Preserve]
public class SROptions : INotifyPropertyChanged
{
    //Replicate the instance of SROptions as Current
    private static SROptions _current;
    /// <summary>
    /// Null until OnStartup has run.
    /// </summary>
    public static SROptions Current
    {
        get
        {
            return _current;
        }
    }

    /// <summary>
    /// Unity calls this once, after the first scene has loaded.
    /// </summary>
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
    public static void OnStartup()
    {
        _current = new SROptions();
        SRServiceManager.GetService<InternalOptionsRegistry>().AddOptionContainer(Current);
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Method)]
    public sealed class DisplayNameAttribute : System.ComponentModel.DisplayNameAttribute
    {
        public DisplayNameAttribute(string displayName)
            : base(displayName)
        {

        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class IncrementAttribute : SRDebugger.IncrementAttribute
    {
        public IncrementAttribute(double increment)
            : base(increment)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class NumberRangeAttribute : SRDebugger.NumberRangeAttribute
    {
        public NumberRangeAttribute(double min, double max)
            : base(min, max)
        {

        }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Method)]
    public sealed class SortAttribute : SRDebugger.SortAttribute
    {
        public SortAttribute(int priority)
            : base(priority)
        {

        }
    }

    public event SROptionsPropertyChanged PropertyChanged;

    /// <summary>
    /// Call this with the property name after changing an option value so both kinds of listeners
    /// are told.
    /// </summary>
    public void OnPropertyChanged(string propertyName)
    {
        if(PropertyChanged != null)
        {
            PropertyChanged(this, propertyName);
        }

        if(InterfacePropertyChangedEventHandler != null)
        {
            InterfacePropertyChangedEventHandler(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// Private backing event for the interface, kept apart from the public PropertyChanged, which
    /// has a different delegate type.
    /// </summary>
    event PropertyChangedEventHandler InterfacePropertyChangedEventHandler;

    /// <summary>
    /// Explicit implementation routes interface subscribers to the private backing event.
    /// </summary>
    event PropertyChangedEventHandler INotifyPropertyChanged.PropertyChanged
    {
        add { InterfacePropertyChangedEventHandler += value; }
        remove { InterfacePropertyChangedEventHandler -= value; }
    }
}
