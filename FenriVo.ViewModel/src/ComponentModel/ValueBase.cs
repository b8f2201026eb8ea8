using System;
using System.ComponentModel;

namespace FenriVo.ViewModel.ComponentModel;

/// <summary>
/// The base class for observable variables.
/// </summary>
public abstract class ValueBase<T> : IValue<T>, INotifyPropertyChanged
{
    /// <summary>
    /// When null, ValidationError stays null and the value is always valid.
    /// </summary>
    private readonly Func<T, string> validator;

    /// <summary>
    /// Gets the value from the underlying variable.
    /// </summary>
    protected abstract T Getter();

    /// <summary>
    /// Sets the value for the underlying variable.
    /// </summary>
    protected abstract void Setter(T value);

    /// <summary>
    /// Creates a new <see cref="ValueBase{T}"/> instance.
    /// </summary>
    /// <param name="value">Specifies the initial value.</param>
    public ValueBase(T value) : this(value, null)
    {
    }

    /// <summary>
    /// Creates a new <see cref="ValueBase{T}"/> instance.
    /// </summary>
    /// <param name="value">Specifies the initial value.</param>
    /// <param name="validator">
    /// Specifies the validator for the variable's value, if any.
    /// It returns <see langword="null"/>, if successful, otherwise the type of the validation error.
    /// </param>
    public ValueBase(
        T value,
        Func<T, string> validator)
    {
        this.validator = validator;

        // The initial value is validated, but no events are raised because nothing can be
        // subscribed yet.
        if (this.validator is not null)
            ValidationError = this.validator(value);

        // Abstract call from the base constructor: it runs before the derived constructor body, so
        // an override must not depend on state set there.
        Setter(value);
    }

    /// <summary>
    /// Occurs, when a property value changes.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Occurs, when the value changes.
    /// </summary>
    public event ValueChangedEventHandler<T> ValueChanged;

    /// <summary>
    /// Gets or sets the variable's value.
    /// </summary>
    public T Value
    {
        get { return Getter(); }
        set
        {
            T oldValue = Value;
            // Equal values are a no-op: no validation and no events. For reference types without
            // an Equals override, only the same instance counts as equal.
            if ((oldValue is null && value is null) ||
                (oldValue is not null && oldValue.Equals(value)))
                return;

            if (validator is not null)
            {
                // The validator only records an error. An invalid value is still stored, and
                // handlers of these two notifications still see the old Value.
                ValidationError = validator(value);

                NotifyPropertyChanged(nameof(IsValid));
                NotifyPropertyChanged(nameof(ValidationError));
            }

            Setter(value);

            NotifyPropertyChanged(nameof(Value));
            // The old value was read before Setter ran, so handlers receive both values.
            NotifyValueChanged(oldValue, value);
        }
    }

    /// <summary>
    /// Checks, whether the current value is valid.
    /// </summary>
    public bool IsValid => ValidationError is null;

    /// <summary>
    /// In case <see cref="IsValid"/> is <see langword="false"/>,
    /// the type of the validation error is given by this property.
    /// Otherwise, it is <see langword="null"/>.
    /// </summary>
    public string ValidationError { get; private set; }

    private void NotifyPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    private void NotifyValueChanged(T oldValue, T newValue)
    {
        ValueChanged?.Invoke(this, new ValueChangedEventArgs<T>(oldValue, newValue));
    }
}
