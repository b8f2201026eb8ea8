/*
 * Guards arguments by throwing ArgumentException when the parameter name (checked first) is null,
 * or when the reference-type value is null, in which case the message is the parameter name.
 */
using System;

namespace FenriVo.Ipp
{
    internal static class ObjectExtensions
    {
        internal static void ThrowIfNull<T>(this T value, string parameterName)
            where T : class
        {
            if (parameterName is null)
            {
                throw new ArgumentException("parameterName");
            }

            if (value is null)
            {
                throw new ArgumentException(parameterName);
            }
        }
    }
}
