/*
 * Lets callers test a type argument for being an enum without first obtaining a Type.
 */
using System.Reflection;

namespace FenriVo.Utility.Reflection;

public static class TypeExt
{
    public static bool IsEnum<T>() => TypeExtensions.IsEnum(typeof(T));
}
