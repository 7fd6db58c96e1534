/*
 * Walks a lambda body from its outermost node inward. It unwraps conversions, records property
 * reads and indexer calls as steps, and stops at the first other node, such as the lambda
 * parameter or a constant. ExtractPropertyName then returns either the last step or all steps
 * joined, with a dot written only before a property step, so an indexer attaches directly to the
 * member before it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;

namespace VELVAVIK.Framework.Expression
{
    public static class ExpressionHelper
    {
        /// <summary>
        /// Returns the property name from an expression such as () => Name or x => x.Name. With fullPath
        /// the whole path is returned, e.g. "Adresse.Zeilen[1]" for x => x.Adresse.Zeilen[1].
        /// </summary>
        public static string ExtractPropertyName(LambdaExpression expression, bool fullPath)
        {
            var steps = GetMemberInfoExpressions(expression.Body);
            if (steps.Count == 0)
                throw new ArgumentException("Der Ausdruck '" + expression + "' verweist auf keine Eigenschaft.", nameof(expression));

            // The last step is the outermost access in the body; for x.Adresse.Zeilen[1] it is the
            // indexer step.
            if (!fullPath)
                return steps.Last().ToString();

            var builder = new StringBuilder();
            foreach (var step in steps)
            {
                if (builder.Length > 0 && step is PropertyInfoExpression)
                    builder.Append('.');
                builder.Append(step);
            }
            return builder.ToString();
        }

        private static IList<IMemberInfoExpression> GetMemberInfoExpressions(System.Linq.Expressions.Expression body)
        {
            var steps = new List<IMemberInfoExpression>();
            var current = body;
            while (current != null)
            {
                if (current.NodeType == ExpressionType.Convert || current.NodeType == ExpressionType.ConvertChecked)
                {
                    current = ((UnaryExpression)current).Operand;
                }
                else if (current is MemberExpression memberExpression && memberExpression.Member is PropertyInfo propertyInfo)
                {
                    // Inserting at the front restores source order, because the walk runs from the
                    // outermost access inward.
                    steps.Insert(0, new PropertyInfoExpression(propertyInfo));
                    current = memberExpression.Expression;
                }
                else if (current is MethodCallExpression methodCall && methodCall.Method.IsSpecialName && methodCall.Method.Name == "get_Item")
                {
                    // Each index argument is compiled into a parameterless lambda and invoked, so
                    // a captured variable contributes its current value rather than its name.
                    var arguments = methodCall.Arguments
                        .Select(a => System.Linq.Expressions.Expression.Lambda(a).Compile().DynamicInvoke())
                        .ToArray();
                    steps.Insert(0, new IndexerMethodInfoExpression(methodCall.Method, arguments));
                    current = methodCall.Object;
                }
                else
                {
                    break;
                }
            }
            return steps;
        }
    }
}
