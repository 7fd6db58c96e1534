namespace VELVAVIK.Framework
{
    public static class StringExtensions
    {
        /// <summary>
        /// Compares two strings ordinally; two nulls are equal.
        /// </summary>
        public static bool EqualsNullable(this string value, string other)
        {
            return string.Equals(value, other);
        }
    }
}
