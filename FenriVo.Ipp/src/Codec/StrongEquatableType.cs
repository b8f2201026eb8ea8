/*
 * A value-equality base for wrapper types, where equality and hashing use only Value. Instances of
 * different derived types over the same T, such as an OperationId and a StatusCode both holding 2,
 * therefore compare equal.
 */
using System;

namespace FenriVo.Ipp.Codec;

public class StrongEquatableType<T> : IEquatable<StrongEquatableType<T>> where T : IEquatable<T>
{
    public T Value { get; }

    protected StrongEquatableType(T value)
    {
        Value = value;
    }

    public static bool operator ==(StrongEquatableType<T> left, StrongEquatableType<T> right)
    {
        // object.Equals returns true for two nulls and false for one null before calling the
        // virtual Equals, so == tolerates null operands.
        return object.Equals(left, right);
    }

    public static bool operator !=(StrongEquatableType<T> left, StrongEquatableType<T> right)
    {
        return !(left == right);
    }

    public override bool Equals(object? obj)
    {
        return Equals(obj as StrongEquatableType<T>);
    }

    public bool Equals(StrongEquatableType<T>? other)
    {
        return other != null && Value.Equals(other.Value);
    }

    public override int GetHashCode()
    {
        return Value.GetHashCode();
    }
}
