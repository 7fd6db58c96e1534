/*
 * Turns any object into a sequence of objects: null and single values, strings included so they
 * are not split into characters, go to F.List with no or one argument, while other enumerables
 * yield their elements cast to object.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace VELVAVIK.Framework.WPF.Behaviors
{
    internal static class Extensions
    {
        internal static IEnumerable<object> AsEnumerable(this object @this)
        {
            return (@this is string) || !(@this is IEnumerable another) ?
                   (@this == null) ? F.List<object>() : F.List<object>(@this) : another.Cast<object>();
        }
    }

}
