/*
 * Reads properties by name through reflection on the object's runtime type, using GetProperty's
 * default lookup of public, case-sensitive names.
 */
using System;
using System.Reflection;

namespace VELVAVIK.Framework.Reflection
{
    public class PropertyAccessor
    {
        #region - Methoden -

        public static bool HasProperty(object obj, string propertyName)
        {
            return obj.GetType().GetProperty(propertyName) != null;
        }

        public static object GetProperty(object obj, string propertyName)
        {
            PropertyInfo prop = obj.GetType().GetProperty(propertyName);
            if (prop==null)
            {
                // An absent property fails loudly here. HasProperty returns false for the same
                // case.
                throw new InvalidOperationException("Property " + propertyName + " konnte im Typ " + obj.GetType().FullName + " nicht gefunden werden!");
            }
            return prop.GetValue(obj);

        }

        #endregion

    }
}
