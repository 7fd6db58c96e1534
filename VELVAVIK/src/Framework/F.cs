using System.Collections.Generic;

namespace VELVAVIK.Framework
{
    /// <summary>
    /// Shorthands.
    /// </summary>
    public static class F
    {
        /// <summary>
        /// Returns the given items as a sequence.
        /// </summary>
        public static IEnumerable<T> List<T>(params T[] items)
        {
            return items;
        }
    }
}
