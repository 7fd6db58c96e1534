/*
 * Describes an indexer access as the reflected method that performs it plus the fixed argument
 * values it is called with. It exposes that method's return type as the result type and renders
 * the arguments as text.
 */
using System;
using System.Reflection;
using System.Text;

namespace VELVAVIK.Framework.Expression
{
    public class IndexerMethodInfoExpression : IMemberInfoExpression
    {
        public IndexerMethodInfoExpression(MethodInfo methodInfo, object[] arguments)
        {
            this.MethodInfo = methodInfo ?? throw new ArgumentNullException(nameof(methodInfo));
            this.Arguments = arguments ?? throw new ArgumentNullException(nameof(arguments));
        }

        public object[] Arguments { get; }

        public MethodInfo MethodInfo { get; }

        public Type ReturnType { get { return MethodInfo.ReturnType; } }

        /// <summary>
        /// Arguments are joined with commas inside brackets using each argument's own ToString, so
        /// the arguments 1 and "a" give [1,a] and an empty array gives [].
        /// </summary>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append('[');
            for(int i = 0; i < Arguments.Length; i++)
            {
                if(i > 0)
                {
                    builder.Append(',');
                }
                builder.Append(Arguments[i].ToString());
            }
            builder.Append(']');
            return builder.ToString();
        }
    }
}
