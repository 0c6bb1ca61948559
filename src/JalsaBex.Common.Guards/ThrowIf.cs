/*
 * Guard checks that throw when a value or argument fails a condition and otherwise return with no
 * effect. The Value checks raise a caller-built exception, a generic exception type or
 * NullReferenceException, while the Argument checks raise ArgumentException or its subtypes. Most
 * Argument overloads take a lambda such as () => name. They read the value through
 * ExpressionHelper.GetExpressionValue and the reported name through GetExpressionName, so the
 * caller does not repeat the name as a string. Paired overloads take the value and its name
 * directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PriraTix.JalsaBex.Common.ExpressionHelpers;

namespace JalsaBex.Common.Guards
{
	public static class ThrowIf
	{
		public static class Value
		{
			/// <summary>
			/// The factory runs only when value is null, so building the exception costs nothing
			/// when the check passes.
			/// </summary>
			public static void IsNull(object value, Func<Exception> exceptionBuilder)
			{
				if (value == null)
				{
					throw exceptionBuilder();
				}
			}
			/// <summary>
			/// The new() constraint lets the exception be created with no arguments, so the thrown
			/// error carries no message of the caller's choosing.
			/// </summary>
			public static void IsNull<TException>(object value) where TException : Exception, new()
			{
				if (value == null)
				{
					throw new TException();
				}
			}

			public static void IsNullOrEmpty(string value, string objectName)
			{
				if (string.IsNullOrEmpty(value))
				{
					throw new NullReferenceException($"{objectName} cannot be null or empty.");
				}
			}

			/// <summary>
			/// Unlike the string overload above, null and empty are told apart, and each case gets
			/// its own message naming the expression.
			/// </summary>
			public static void IsNullOrEmpty(System.Linq.Expressions.Expression<Func<string>> obj)
			{
				var value = ExpressionHelper.GetExpressionValue(obj);
				if (value == null)
				{
					throw new NullReferenceException($"{ExpressionHelper.GetExpressionName(obj)} cannot be null.");
				}

				if (value == string.Empty)
				{
					throw new NullReferenceException($"{ExpressionHelper.GetExpressionName(obj)} cannot be empty.");
				}
			}
		}

		public static class Argument
		{
			public static void IsNull(object argument, string argumentName)
			{
				if (argument == null)
				{
					throw new ArgumentNullException(argumentName);
				}
			}

			public static void IsNull(System.Linq.Expressions.Expression<Func<object>> argument)
			{
				if (ExpressionHelper.GetExpressionValue(argument) == null)
				{
					throw new ArgumentNullException(ExpressionHelper.GetExpressionName(argument));
				}
			}

			/// <summary>
			/// Throws when the value is set, the reverse of IsNull, and raises
			/// ArgumentOutOfRangeException carrying the expression name.
			/// </summary>
			public static void IsNotNull(System.Linq.Expressions.Expression<Func<object>> argument)
			{
				if (ExpressionHelper.GetExpressionValue(argument) != null)
				{
					throw new ArgumentOutOfRangeException(ExpressionHelper.GetExpressionName(argument));
				}
			}

			public static void IsNullOrEmpty(string argument, string argumentName)
			{
				if (string.IsNullOrEmpty(argument))
				{
					throw new ArgumentNullException(argumentName, "Value cannot be null or empty.");
				}
			}

			/// <summary>
			/// Null gives ArgumentNullException and empty gives ArgumentException, and both carry
			/// the expression name as the parameter name.
			/// </summary>
			public static void IsNullOrEmpty(System.Linq.Expressions.Expression<Func<string>> argument)
			{
				var value = ExpressionHelper.GetExpressionValue(argument);
				if (value == null)
				{
					throw new ArgumentNullException(ExpressionHelper.GetExpressionName(argument));
				}

				if (value == string.Empty)
				{
					throw new ArgumentException("Value cannot be empty.", ExpressionHelper.GetExpressionName(argument));
				}
			}

			/// <summary>
			/// Throws only when the length exceeds maxLength, so a length equal to it passes: with
			/// maxLength 10, ten characters pass and eleven throw. The exception names no
			/// parameter.
			/// </summary>
			public static void IsGreaterThan(System.Linq.Expressions.Expression<Func<string>> argument, int maxLength)
			{
				if (ExpressionHelper.GetExpressionValue(argument).Length > maxLength)
				{
					throw new ArgumentException(string.Format("Value must be less than {0} characters", maxLength));
				}
			}

			/// <summary>
			/// Any() reads at most the first element, so a lazy sequence is started but not fully
			/// enumerated.
			/// </summary>
			public static void IsNullOrEmptyCollection<T>(System.Linq.Expressions.Expression<Func<IEnumerable<T>>> argument)
			{
				var value = ExpressionHelper.GetExpressionValue(argument);
				if (value == null)
				{
					throw new ArgumentNullException(ExpressionHelper.GetExpressionName(argument));
				}

				if (!value.Any())
				{
					throw new ArgumentException("Value must contain at least one element.", ExpressionHelper.GetExpressionName(argument));
				}
			}

			/// <summary>
			/// Zero and negative values throw and 1 passes, and the name appears only in the
			/// message text, not as ParamName.
			/// </summary>
			public static void IsNotGreaterThanZero(System.Linq.Expressions.Expression<Func<int>> argument)
			{
				var value = ExpressionHelper.GetExpressionValue(argument);
				if (value <= 0)
				{
					throw new ArgumentException($"{ExpressionHelper.GetExpressionName(argument)} must be greater than zero.");
				}
			}

			public static void IsNotGreaterThanZero(System.Linq.Expressions.Expression<Func<long>> argument)
			{
				var value = ExpressionHelper.GetExpressionValue(argument);
				if (value <= 0)
				{
					throw new ArgumentException($"{ExpressionHelper.GetExpressionName(argument)} must be greater than zero.");
				}
			}

			/// <summary>
			/// Ticks are compared, so TimeSpan.Zero and any negative span throw, while a single
			/// tick passes.
			/// </summary>
			public static void IsNotGreaterThanZero(System.Linq.Expressions.Expression<Func<TimeSpan>> argument)
			{
				var value = ExpressionHelper.GetExpressionValue(argument);
				if (value.Ticks <= 0)
				{
					throw new ArgumentException($"{ExpressionHelper.GetExpressionName(argument)} must be greater than zero.");
				}
			}

			/// <summary>
			/// As in the expression overloads, the name goes into the message text only, not into
			/// ParamName.
			/// </summary>
			public static void IsNotGreaterThanZero(int argument, string argumentName)
			{
				if (argument <= 0)
				{
					throw new ArgumentException($"{argumentName} must be greater than zero.");
				}
			}

			public static void IsNotGreaterThanZero(long argument, string argumentName)
			{
				if (argument <= 0)
				{
					throw new ArgumentException($"{argumentName} must be greater than zero.");
				}
			}

			/// <summary>
			/// Throws when the expression evaluates to true, and returns normally when it is false.
			/// </summary>
			public static void IsFalse(System.Linq.Expressions.Expression<Func<bool>> argument)
			{
				if (ExpressionHelper.GetExpressionValue(argument))
				{
					throw new ArgumentException($@"""{ExpressionHelper.GetExpressionName(argument)}"" must be false.");
				}
			}
		}
	}
}
