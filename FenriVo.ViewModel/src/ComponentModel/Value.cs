using System;
using System.ComponentModel;

namespace FenriVo.ViewModel.ComponentModel;

/// <summary>
/// Bindable Variable.
/// </summary>
/// <typeparam name="T">Specifies the type of the variable.</typeparam>
public sealed class Value<T> : ValueBase<T>
{
    /// <summary>
    /// Only the base constructor's Setter call assigns this field. A field initializer would run
    /// before that call and be overwritten. The validator-only constructor validates default too,
    /// so a validator that rejects null makes a new reference-typed value start invalid.
    /// </summary>
    private T value;

    /// <summary>
    /// Creates a new <see cref="Value{T}"/> instance.
    /// </summary>
    /// <param name="validator">
    /// Specifies the validator for the variable's value, if any.
    /// It returns <see langword="null"/>, if successful, otherwise the type of the validation error.
    /// </param>
    public Value(
        Func<T, string> validator) : this(default, validator)
    {
    }

    /// <summary>
    /// Creates a new <see cref="Value{T}"/> instance.
    /// </summary>
    /// <param name="value">Specifies the initial value.</param>
    public Value(T value) : this(value, null)
    {
    }

    /// <summary>
    /// Creates a new <see cref="Value{T}"/> instance.
    /// </summary>
    /// <param name="value">Specifies the initial value.</param>
    /// <param name="validator">
    /// Specifies the validator for the variable's value, if any.
    /// It returns <see langword="null"/>, if successful, otherwise the type of the validation error.
    /// </param>
    public Value(
        T value,
        Func<T, string> validator) : base(value, validator)
    {
    }

    /// <summary>
    /// Creates a new <see cref="Value{T}"/> instance.
    /// </summary>
    public Value() : this(default, null)
    {
    }

    /// <summary>
    /// Gets the value from the underlying variable.
    /// </summary>
    protected override T Getter() => value;

    /// <summary>
    /// Sets the value for the underlying variable.
    /// </summary>
    protected override void Setter(T value) => this.value = value;
}
