using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace FenriVo.Utility.System;

public static class ObjectExtensions
{
    [return: NotNull]
    public static T ThrowIfNull<T>([NotNull] this T? value, [CallerArgumentExpression("value")] string? parameterName = null)
        => value ?? throw new ArgumentNullException(parameterName);

    /// <summary>
    /// Applies the function to a value that is not null; null gives the result type's default.
    /// </summary>
    public static TResult? IfNotNull<T, TResult>(this T? value, Func<T, TResult> function)
        where T : class
        => value is null ? default : function(value);

    public static void IfNotNull<T>(this T? value, Action<T> action)
        where T : class
    {
        if (value is not null)
            action(value);
    }
}

public static class StringExtensions
{
    public static string ThrowIfNullOrEmpty([NotNull] this string? value, [CallerArgumentExpression("value")] string? parameterName = null)
        => string.IsNullOrEmpty(value.ThrowIfNull(parameterName)) ? throw new ArgumentException("must not be empty", parameterName) : value;

    public static string ThrowIfNullOrWhiteSpace([NotNull] this string? value, [CallerArgumentExpression("value")] string? parameterName = null)
        => string.IsNullOrWhiteSpace(value.ThrowIfNull(parameterName)) ? throw new ArgumentException("must not be empty or white space", parameterName) : value;

    /// <summary>
    /// Both bounds are inclusive.
    /// </summary>
    public static string ThrowIfNullOrLengthOutOfRange([NotNull] this string? value, uint minimumLength, uint maximumLength, [CallerArgumentExpression("value")] string? parameterName = null)
        => value.ThrowIfNull(parameterName).Length < minimumLength || value.Length > maximumLength
            ? throw new ArgumentOutOfRangeException(parameterName, value.Length, $"length must be from {minimumLength} to {maximumLength}")
            : value;

    /// <summary>
    /// Reads JSON with property names in any case, as web APIs write them.
    /// </summary>
    public static T? FromJson<T>(this string value)
        => global::System.Text.Json.JsonSerializer.Deserialize<T>(value, new global::System.Text.Json.JsonSerializerOptions { PropertyNameCaseInsensitive = true });
}

public static class GuidExtensions
{
    public static Guid ThrowIfEmpty(this Guid value, [CallerArgumentExpression("value")] string? parameterName = null)
        => value == Guid.Empty ? throw new ArgumentException("must not be empty", parameterName) : value;

    /// <summary>
    /// Applies the function to a GUID that is not empty; the empty GUID gives the default.
    /// </summary>
    public static TResult? IfNotEmpty<TResult>(this Guid value, Func<Guid, TResult> function)
        => value == Guid.Empty ? default : function(value);
}

public static class DateTimeExtensions
{
    public static string ToRoundTripString(this DateTime value) => value.ToString("o", global::System.Globalization.CultureInfo.InvariantCulture);
}
