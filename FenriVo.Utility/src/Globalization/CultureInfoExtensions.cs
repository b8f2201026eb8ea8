/*
 * Switches the current thread's culture and UI culture, and also sets the static Culture property
 * of the given resource types.
 */
using FenriVo.Utility.Linq;
using FenriVo.Utility.System;
using System;
using System.Globalization;
using System.Reflection;
using System.Threading;

namespace FenriVo.Utility.Globalization
{
	public static class CultureInfoExtensions
	{
		public static void Apply<TResource>(this CultureInfo cultureInfo) where TResource : class
		{
			cultureInfo.ThrowIfNull(nameof(cultureInfo));

			Apply(cultureInfo, typeof(TResource));
		}

		public static void Apply(this CultureInfo cultureInfo, params Type[] resources)
		{
			cultureInfo.ThrowIfNull(nameof(cultureInfo));

			// Only the calling thread is affected, not other threads or the process default.
			Thread.CurrentThread.CurrentCulture = cultureInfo;
			Thread.CurrentThread.CurrentUICulture = cultureInfo;

			// Null entries in resources are skipped.
			foreach (Type resource in resources.NonNull())
			{
				// Looks for a public static property named Culture. Types without one are silently
				// skipped.
				PropertyInfo cultureProperty = resource.GetTypeInfo().GetProperty("Culture", BindingFlags.Static | BindingFlags.Public);

				// For a static property, the target argument passed to SetValue is ignored.
				if (cultureProperty != null)
					cultureProperty.SetValue(resource, cultureInfo);
			}
		}
	}
}
