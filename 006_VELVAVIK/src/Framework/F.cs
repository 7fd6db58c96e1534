using System.Collections.Generic;

namespace VELVAVIK.Framework
{
    /// <summary>
    /// Kurzschreibweisen.
    /// </summary>
    public static class F
    {
        /// <summary>
        /// Liefert die übergebenen Elemente als Aufzählung.
        /// </summary>
        public static IEnumerable<T> List<T>(params T[] items)
        {
            return items;
        }
    }
}
