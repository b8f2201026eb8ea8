namespace FenriVo.Utility.System;

/// <summary>
/// A typed wrapper of a value type: equal when the types and the values are equal.
/// </summary>
public abstract class StrongValueType<T> : IStrongType<T>, IEquatable<StrongValueType<T>>
    where T : struct
{
    protected StrongValueType(T value) => this.Value = value;

    public T Value { get; }

    public bool Equals(StrongValueType<T>? other)
        => other is not null && other.GetType() == this.GetType() && EqualityComparer<T>.Default.Equals(this.Value, other.Value);

    public override bool Equals(object? obj) => this.Equals(obj as StrongValueType<T>);

    public override int GetHashCode() => this.Value.GetHashCode();

    public override string ToString() => this.Value.ToString() ?? string.Empty;

    public static bool operator ==(StrongValueType<T>? left, StrongValueType<T>? right) => left?.Equals(right) ?? right is null;

    public static bool operator !=(StrongValueType<T>? left, StrongValueType<T>? right) => !(left == right);
}

/// <summary>
/// A typed wrapper of a reference that is never null: equal when the types and the values are
/// equal.
/// </summary>
public abstract class StrongReferenceType<T> : IStrongType<T>, IEquatable<StrongReferenceType<T>>
    where T : class
{
    protected StrongReferenceType(T value) => this.Value = value.ThrowIfNull(nameof(value));

    public T Value { get; }

    public bool Equals(StrongReferenceType<T>? other)
        => other is not null && other.GetType() == this.GetType() && EqualityComparer<T>.Default.Equals(this.Value, other.Value);

    public override bool Equals(object? obj) => this.Equals(obj as StrongReferenceType<T>);

    public override int GetHashCode() => this.Value.GetHashCode();

    public override string ToString() => this.Value.ToString() ?? string.Empty;

    public static bool operator ==(StrongReferenceType<T>? left, StrongReferenceType<T>? right) => left?.Equals(right) ?? right is null;

    public static bool operator !=(StrongReferenceType<T>? left, StrongReferenceType<T>? right) => !(left == right);
}

public abstract class StrongEquatableReferenceType<T> : StrongReferenceType<T>
    where T : class, IEquatable<T>
{
    protected StrongEquatableReferenceType(T value) : base(value)
    {
    }
}

/// <summary>
/// Orders by the wrapped value; null comes first.
/// </summary>
public abstract class StrongComparableReferenceType<T> : StrongEquatableReferenceType<T>, IComparable<StrongComparableReferenceType<T>>, IComparable
    where T : class, IEquatable<T>, IComparable<T>
{
    protected StrongComparableReferenceType(T value) : base(value)
    {
    }

    public int CompareTo(StrongComparableReferenceType<T>? other) => other is null ? 1 : this.Value.CompareTo(other.Value);

    public int CompareTo(object? obj) => this.CompareTo(obj as StrongComparableReferenceType<T>);
}

/// <summary>
/// A typed GUID; TSelf has a constructor taking the GUID, which Parse and TryParse call.
/// </summary>
public abstract class StrongGuid<TSelf> : StrongValueType<Guid>
    where TSelf : StrongGuid<TSelf>
{
    protected StrongGuid(Guid value) : base(value)
    {
    }

    public static TSelf Parse(string value) => Create(Guid.Parse(value.ThrowIfNull(nameof(value))));

    public static TSelf? TryParse(string? value) => Guid.TryParse(value, out var guid) ? Create(guid) : null;

    /// <summary>
    /// The 32 digits without hyphens or braces.
    /// </summary>
    public string ToDigitString() => this.Value.ToString("N");

    /// <summary>
    /// The 32 digits in groups separated by hyphens.
    /// </summary>
    public string ToHyphenatedString() => this.Value.ToString("D");

    private static TSelf Create(Guid value) => (TSelf)Activator.CreateInstance(typeof(TSelf), value)!;
}

/// <summary>
/// A typed absolute URI; a relative one is refused.
/// </summary>
public abstract class StrongAbsoluteUri<TSelf> : StrongReferenceType<Uri>
    where TSelf : StrongAbsoluteUri<TSelf>
{
    protected StrongAbsoluteUri(Uri value)
        : base(value.ThrowIfNull(nameof(value)).IsAbsoluteUri ? value : throw new ArgumentException("must be an absolute URI", nameof(value)))
    {
    }
}

/// <summary>
/// An optional reference: HasValue tells whether Value was given (which may be null).
/// </summary>
public readonly struct OptionalReference<T> : IOptional
    where T : class
{
    public OptionalReference(T? value)
    {
        this.Value = value;
        this.HasValue = true;
    }

    public bool HasValue { get; }

    public T? Value { get; }
}

/// <summary>
/// An optional nullable value: HasValue tells whether Value was given (which may be null).
/// </summary>
public readonly struct OptionalNullable<T> : IOptional
    where T : struct
{
    public OptionalNullable(T? value)
    {
        this.Value = value;
        this.HasValue = true;
    }

    public bool HasValue { get; }

    public T? Value { get; }
}

/// <summary>
/// Runs its factory once, on the first await.
/// </summary>
public sealed class LazyAsync<T>
{
    private readonly Lazy<Task<T>> value;

    public LazyAsync(Func<Task<T>> factory) => this.value = new Lazy<Task<T>>(factory.ThrowIfNull(nameof(factory)));

    public global::System.Runtime.CompilerServices.TaskAwaiter<T> GetAwaiter() => this.value.Value.GetAwaiter();
}

public static class LazyAsync
{
    public static LazyAsync<T> Create<T>(Func<Task<T>> factory) => new(factory);
}
