/*
 * Guard methods that return the value unchanged when it is acceptable, so they can be used inline
 * in assignments. CallerArgumentExpression fills parameterName with the caller's argument text,
 * which the exceptions carry.
 */
using System.Runtime.CompilerServices;

namespace FenriVo.Utility.System;

public static class TimeSpanExtensions
{
    public static TimeSpan ThrowIfNegative(
        this TimeSpan value,
        [CallerArgumentExpression("value")] string? parameterName = null)
    {
        return value.ThrowIfTooSmall(TimeSpan.Zero, parameterName);
    }

    public static TimeSpan ThrowIfTooSmall(this TimeSpan value,
        TimeSpan minimum,
        [CallerArgumentExpression("value")] string? parameterName = null)
    {
        // The minimum is inclusive: a value equal to it passes, and ThrowIfNegative therefore
        // accepts TimeSpan.Zero.
        return value < minimum
            ? throw new ArgumentOutOfRangeException(
                parameterName,
                value,
                $"must not be smaller than {minimum}")
            : value;
    }

    public static TimeSpan ThrowIfTooLarge(this TimeSpan value,
        TimeSpan maximum,
        [CallerArgumentExpression("value")] string? parameterName = null)
    {
        // The maximum is inclusive: only values strictly above it throw.
        return value > maximum
            ? throw new ArgumentOutOfRangeException(
                parameterName,
                value,
                $"must not be greater {maximum}")
            : value;
    }

    public static TimeSpan ThrowIfOutOfRange(this TimeSpan value,
        TimeSpan minimum,
        TimeSpan maximum,
        [CallerArgumentExpression("value")] string? parameterName = null)
    {
        // Equal bounds are rejected as well, and this is checked before value is looked at.
        if (minimum >= maximum)
            throw new ArgumentException("minimum must be less than maximum");

        // Both bounds are inclusive: with [1s; 5s], 5s passes and 6s throws.
        return value < minimum || value > maximum
            ? throw new ArgumentOutOfRangeException(
                parameterName,
                value,
                $"must be within [{minimum}; {maximum}]")
            : value;
    }
}
