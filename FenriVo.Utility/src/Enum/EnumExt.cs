/*
 * Enum helpers that use reflection to find the field behind an enum value or to list every value
 * of an enum.
 */
using FenriVo.Utility.Contracts;
using FenriVo.Utility.Reflection;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace FenriVo.Utility.Enum
{
	public static class EnumExt
	{
		/// <summary>
		/// Matches on the value converted to the enum's underlying type.
		/// </summary>
		public static FieldInfo GetFieldInfo<T>(T field)
		{
			// Throws ArgumentException when T is not an enum type.
			Contract.Requires<ArgumentException>(TypeExt.IsEnum<T>());

			// First throws InvalidOperationException if no field matches, for example with an
			// undefined value. If two fields share a value, the first one found is returned.
			return typeof(T).GetFieldInfos().First(fi => fi.GetRawConstantValue().Equals(Convert.ChangeType(field, typeof(T).GetEnumUnderlyingType(), CultureInfo.InvariantCulture)));
		}

		public static IEnumerable<T> GetEnumerable<T>()
		{
			Contract.Requires<ArgumentException>(TypeExt.IsEnum<T>());

			// Because this is an iterator, the Requires check above runs only on the first
			// MoveNext, not when GetEnumerable is called.
			foreach (FieldInfo fieldInfo in typeof(T).GetFieldInfos())
				yield return (T)fieldInfo.GetRawConstantValue();
		}
	}
}
