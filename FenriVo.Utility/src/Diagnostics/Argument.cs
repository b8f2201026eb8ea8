/*
 * Checks a condition given as an expression tree and, when it is false, throws an exception of the
 * requested type. The exception's parameter name is the condition's own source text.
 */
using FenriVo.Utility.System;
using System;
using System.Linq.Expressions;
using System.Reflection;

namespace FenriVo.Utility.Diagnostics
{
	public static class Argument
	{
		public static void Assert<TException>(Expression<Func<bool>> condition) where TException : Exception
		{
			condition.ThrowIfNull(nameof(condition));

			// The expression is compiled again on every call before it runs.
			if (condition.Compile().Invoke() == true)
				return;

			string message = "assertion of argument failed";
			// The text of the condition's body, such as a comparison, is used as the parameter
			// name in the exception.
			string paramName = condition.Body.ToString();

			Exception exception = null;
			ConstructorInfo constructor = typeof(TException).GetConstructor(new Type[] { typeof(string), typeof(string) });

			// some exception types take (paramName, message) instead of (message, paramName)
			if (constructor != null)
			{
				// The order of the two string arguments is decided by the name of the first
				// constructor parameter, not by its position.
				if (constructor.GetParameters()[0].Name == "paramName")
					exception = constructor.Invoke(new object[] { paramName, message }) as Exception;
				else
					exception = constructor.Invoke(new object[] { message, paramName }) as Exception;
			}
			else
			{
				constructor = typeof(TException).GetConstructor(new Type[] { typeof(string) });

				if (constructor != null)
					exception = constructor.Invoke(new object[] { message }) as Exception;
			}

			// If TException has neither constructor, or the created object isn't an Exception, the
			// method throws an ArgumentException instead.
			throw exception ?? new ArgumentException(message, paramName);
		}
	}
}
