namespace VELVAVIK.Framework
{
    public static class StringExtensions
    {
        /// <summary>
        /// Vergleicht zwei Zeichenfolgen ordinal; zwei null-Werte sind gleich.
        /// </summary>
        public static bool EqualsNullable(this string value, string other)
        {
            return string.Equals(value, other);
        }
    }
}
