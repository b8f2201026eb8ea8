using System;

namespace FenriVo.ViewModel.ComponentModel;

/// <summary>
/// Event data for the valued changed event.
/// </summary>
public sealed class ValueChangedEventArgs<T> : EventArgs
{
    /// <summary>
    /// Creates a new <see cref="ValueChangedEventArgs{T}"/> instance.
    /// </summary>
    /// <param name="oldValue">Specifies the old value of the variable.</param>
    /// <param name="newValue">Specifies the new value of the variable.</param>
    public ValueChangedEventArgs(T oldValue, T newValue)
    {
        // OldValue is read before the new value is stored, and the setter raises the event only
        // when the two values differ under Equals.
        OldValue = oldValue;
        NewValue = newValue;
    }

    /// <summary>
    /// Gets the old value of the variable.
    /// </summary>
    public T OldValue { get; }

    /// <summary>
    /// Gets the new value of the variable.
    /// </summary>
    public T NewValue { get; }
}
