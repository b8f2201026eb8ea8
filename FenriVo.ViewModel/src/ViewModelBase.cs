using System;
using System.ComponentModel;

using FenriVo.Utility.System;
using FenriVo.Utility.Reflection;


namespace FenriVo.ViewModel;

/// <summary>
/// The base class for view model implementations.
/// </summary>
public abstract class ViewModelBase : ManagedResource, INotifyPropertyChanged
{
    /// <summary>
    /// Creates a new instance of <see cref="ViewModelBase"/>.
    /// </summary>
    protected ViewModelBase()
    {
    }

    /// <summary>
    /// Occurs when a property value changes.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Raises the <see cref="PropertyChanged"/> event.
    /// </summary>
    protected void NotifyPropertyChanged(string propertyName)
    {
        // Names are checked against the runtime type, so properties declared in derived view
        // models pass. A misspelled name throws here instead of raising an event that bindings
        // would ignore.
        if (!GetType().HasProperty(propertyName))
            throw new ArgumentOutOfRangeException(
                nameof(propertyName), propertyName, $"View model '{GetType()}' has no property with the given name.");

        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Cleans up managed objects used by the view model.
    /// </summary>
    protected override void DisposeManaged()
    {
    }
}
