/*
 * Reflection helpers on Type for enum checks, attribute lookups without inheritance, nested-type
 * search, public property lookup, and listing an enum's member fields. The attribute helpers
 * follow one pattern: Has counts matches, Get throws on none, and Find returns null.
 */
using System.Reflection;
using FenriVo.Utility.Contracts;
using FenriVo.Utility.System;

namespace FenriVo.Utility.Reflection;

public static class TypeExtensions
{
    /// <summary>Retrieves a value indicating whether the given type is an enum type.</summary>
    /// <param name="type">The type which state should be evaluated.</param>
    /// <returns>
    /// True if the type is an enum type; otherwise, false.
    /// </returns>
    public static bool IsEnum(this Type type)
    {
        type.ThrowIfNull();

        return type.GetTypeInfo().IsEnum;
    }

    public static bool HasCustomAttribute<TAttribute>(this Type type)
        where TAttribute : Attribute
    {
        type.ThrowIfNull();

        return type.GetTypeInfo().GetCustomAttributes(typeof(TAttribute), false).Length != 0;
    }

    public static TAttribute GetCustomAttribute<TAttribute>(this Type type)
        where TAttribute : Attribute
    {
        type.ThrowIfNull();

        return type.GetTypeInfo().GetCustomAttributes(typeof(TAttribute), false).First() as TAttribute;
    }

    public static TAttribute FindCustomAttribute<TAttribute>(this Type type)
        where TAttribute : Attribute
    {
        type.ThrowIfNull();

        return type.GetTypeInfo().GetCustomAttributes(typeof(TAttribute), false).FirstOrDefault() as TAttribute;
    }

    public static Type FindNestedTypeWithCustomAttribute<TAttribute>(this Type type)
        where TAttribute : Attribute
    {
        type.ThrowIfNull();

        // Only non-public nested types are searched, and the generic method group serves as the
        // predicate; the result is null when none carries the attribute.
        return type.GetNestedTypes(BindingFlags.NonPublic).FirstOrDefault(HasCustomAttribute<TAttribute>);
    }

    public static bool HasProperty(this Type type, string propertyName)
    {
        type.ThrowIfNull();

        // Only public properties are found; a duplicated name makes GetProperty throw
        // AmbiguousMatchException, and a null name throws ArgumentNullException.
        return type.GetTypeInfo().GetProperty(propertyName) != null;
    }

    public static IEnumerable<FieldInfo> GetFieldInfos(this Type type)
    {
        type.ThrowIfNull();
        // Since this is an iterator, the enum requirement is checked at the first MoveNext, not at
        // the call.
        Contract.Requires<ArgumentException>(IsEnum(type));

        // Public static fields of an enum are exactly its named members; the instance field that
        // holds the underlying value is excluded.
        foreach (var x in type.GetFields(BindingFlags.Static | BindingFlags.Public))
            yield return x;
    }
}
