/*
 * Wraps a reflected property as one member step of an expression, using the property's type as the
 * result type and its bare name as text.
 */
using System;
using System.Reflection;

namespace VELVAVIK.Framework.Expression
{
    public class PropertyInfoExpression : IMemberInfoExpression
    {
        public PropertyInfoExpression(PropertyInfo propertyInfo)
        {
            this.PropertyInfo = propertyInfo ?? throw new ArgumentNullException(nameof(propertyInfo));
        }

        public PropertyInfo PropertyInfo { get; }

        public Type ReturnType { get { return PropertyInfo.PropertyType; } }

        public override string ToString()
        {
            return PropertyInfo.Name;
        }
    }
}
