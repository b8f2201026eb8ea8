/*
 * Type classification helpers for Nullable<T>, optional wrappers, Lazy<T>, flag enums,
 * inheritance, open generics and IStrongType<>. Most unwrap or match a closed generic by comparing
 * GetGenericTypeDefinition against an open definition. ImplementsOpenGenericType builds on
 * GetInheritanceHierarchy and IsConstructedGenericTypeOf.
 */
using JetBrains.Annotations;

namespace FenriVo.Utility.System;

public static class TypeExtensions
{
    [Pure]
    public static bool IsNullableType(this Type type)
    {
        type.ThrowIfNull();

        // Closed types only: int? gives true, while the open typeof(Nullable<>) gives false.
        return type.IsGenericType &&
               !type.IsGenericTypeDefinition &&
               type.GetGenericTypeDefinition() == typeof(Nullable<>);
    }

    [Pure]
    public static Type GetNonNullableType(this Type type)
    {
        type.ThrowIfNull();

        // GetUnderlyingType yields null for non-nullable types and for the open Nullable<>, so
        // those come back unchanged; int? gives int.
        return Nullable.GetUnderlyingType(type) ?? type;
    }

    public static bool IsOptionalType(this Type type)
    {
        type.ThrowIfNull();

        // Matches closed OptionalReference<> or OptionalNullable<> only; open definitions give
        // false.
        return type.IsGenericType &&
               !type.IsGenericTypeDefinition &&
               (type.GetGenericTypeDefinition() == typeof(OptionalReference<>) ||
                type.GetGenericTypeDefinition() == typeof(OptionalNullable<>));
    }

    public static bool IsLazyType(this Type type)
    {
        type.ThrowIfNull();

        return type.IsGenericType &&
               !type.IsGenericTypeDefinition &&
               type.GetGenericTypeDefinition() == typeof(Lazy<>);
    }

    public static Type GetNonLazyType(this Type type)
    {
        type.ThrowIfNull();

        // Lazy<int> gives int; any other type comes back unchanged, without unwrapping nested
        // Lazy.
        return IsLazyType(type)
            ? type.GetGenericArguments().First()
            : type;
    }

    public static bool IsFlagsEnumType(this Type type)
    {
        type.ThrowIfNull();

        // Only enums declaring FlagsAttribute themselves count, because inherit is false.
        return type.IsEnum && type.IsDefined(typeof(FlagsAttribute), false);
    }

    public static IEnumerable<Type> GetInheritanceHierarchy(this Type type)
    {
        type.ThrowIfNull();

        // Yields the type itself first, then each base up to object; for an interface only the
        // interface itself is yielded, since its BaseType is null.
        for (var current = type; current != null; current = current.BaseType)
            yield return current;
    }

    public static bool IsConstructedGenericTypeOf(this Type type, Type openGenericType)
    {
        type.ThrowIfNull();
        openGenericType.ThrowIfNull();

        // Passing a closed type such as List<int> as openGenericType throws here.
        if (!openGenericType.IsGenericTypeDefinition)
            throw new ArgumentException("must be an open generic type", nameof(openGenericType));

        return type.IsConstructedGenericType && type.GetGenericTypeDefinition() == openGenericType;
    }

    public static bool ImplementsOpenGenericType(this Type type, Type openGenericType)
    {
        type.ThrowIfNull();
        openGenericType.ThrowIfNull();

        if (!openGenericType.IsGenericTypeDefinition)
            throw new ArgumentException("must be an open generic type", nameof(openGenericType));

        // An open definition never counts as implementing anything here.
        if (type.IsGenericTypeDefinition)
            return false;

        // Interfaces are matched against the type's interfaces plus the type itself, so
        // IEnumerable<int> with IEnumerable<> gives true.
        if (openGenericType.IsInterface)
            return type
                .GetInterfaces()
                .Concat(new[] { type })
                .Any(i => IsConstructedGenericTypeOf(i, openGenericType));
        // Classes are matched along the base chain: a class deriving from List<int> gives true for
        // List<>.
        return type
            .GetInheritanceHierarchy()
            .Any(t => IsConstructedGenericTypeOf(t, openGenericType));
    }

    public static bool IsStrongType(this Type type)
    {
        type.ThrowIfNull();

        // Looks only at implemented interfaces, so an IStrongType<> interface type itself does not
        // count.
        return type
            .GetInterfaces()
            .Any(i =>
                i.IsGenericType &&
                i.GetGenericTypeDefinition() == typeof(IStrongType<>));
    }

    public static Type? TryGetStronglyWrappedType(this Type type)
    {
        type.ThrowIfNull();

        // Returns the type argument of an implemented IStrongType<>, or null when there is none;
        // with several, the one picked depends on GetInterfaces order.
        return type
            .GetInterfaces()
            .FirstOrDefault(i => i.IsGenericType &&
                                 i.GetGenericTypeDefinition() == typeof(IStrongType<>))?
            .GetGenericArguments()[0];
    }
}
