using System;
using System.Linq.Expressions;

namespace PriraTix.JalsaBex.Common.ExpressionHelpers
{
    /// <summary>
    /// Reads the value and the name of the member that a lambda such as <c>() => argument</c> points at.
    /// </summary>
    public static class ExpressionHelper
    {
        /// <summary>
        /// Evaluates the expression and returns its value.
        /// </summary>
        public static T GetExpressionValue<T>(Expression<Func<T>> expression)
        {
            // The expression is compiled again on every call.
            return expression.Compile().Invoke();
        }

        /// <summary>
        /// Returns the name of the member (variable, field or property) that the expression reads.
        /// </summary>
        public static string GetExpressionName<T>(Expression<Func<T>> expression)
        {
            var body = expression.Body;
            // Unwraps the Convert added when a value type is boxed, as in () => count read as
            // object, so the member name is still found.
            if (body is UnaryExpression unary && (unary.NodeType == ExpressionType.Convert || unary.NodeType == ExpressionType.ConvertChecked))
            {
                body = unary.Operand;
            }

            // A body that is not a member read returns its expression text.
            return body is MemberExpression member ? member.Member.Name : body.ToString();
        }
    }
}
