using System.ComponentModel;

namespace FenriVo.ViewModel.ComponentModel;

/// <summary>
/// This is an abstraction for a variable that can be bound to.
/// </summary>
/// <typeparam name="T">Specifies the type of the variable.</typeparam>
public interface IValue<T>
{
    /// <summary>
    /// Occurs when a property value changes.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Occurs when a value changes.
    /// </summary>
    public event ValueChangedEventHandler<T> ValueChanged;

    /// <summary>
    /// Gets or sets the variable's value.
    /// </summary>
    T Value { get; set; }

    /// <summary>
    /// Checks, whether the current value is valid.
    /// </summary>
    bool IsValid { get; }

    /// <summary>
    /// In case <see cref="IsValid"/> is <see langword="false"/>,
    /// the type of the validation error is given by this property.
    /// Otherwise, it is <see langword="null"/>.
    /// </summary>
    string ValidationError { get; }
}

/// <summary>
/// The value changed event's handler.
/// </summary>
public delegate void ValueChangedEventHandler<T>(object sender, ValueChangedEventArgs<T> e);
