/*
 * Attribute lookups on a field, each ignoring inherited attributes. HasCustomAttribute tests for
 * any match, GetCustomAttribute requires one, and FindCustomAttribute tolerates none.
 */
using System.Reflection;
using FenriVo.Utility.System;

namespace FenriVo.Utility.Reflection;

public static class FieldInfoExtensions
{
    public static bool HasCustomAttribute<TAttribute>(this FieldInfo info)
        where TAttribute : Attribute
    {
        info.ThrowIfNull();

        return info.GetCustomAttributes(typeof(TAttribute), false).Length != 0;
    }

    public static TAttribute GetCustomAttribute<TAttribute>(this FieldInfo info)
        where TAttribute : Attribute
    {
        info.ThrowIfNull();

        // First throws InvalidOperationException when the field has no such attribute.
        return info.GetCustomAttributes(typeof(TAttribute), false).First() as TAttribute;
    }

    public static TAttribute FindCustomAttribute<TAttribute>(this FieldInfo info)
        where TAttribute : Attribute
    {
        info.ThrowIfNull();

        // Returns null when the field has no such attribute.
        return info.GetCustomAttributes(typeof(TAttribute), false).FirstOrDefault() as TAttribute;
    }
}
