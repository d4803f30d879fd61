namespace EasiCamera.Util
{
    public static class StringExtensionMethod
    {
        /// <summary>
        /// Substring that clips <paramref name="startIndex"/> and <paramref name="length"/> to the
        /// text; null stays null.
        /// </summary>
        public static string SubstringSafe(this string text, int startIndex, int length)
        {
            if (text == null || startIndex >= text.Length)
            {
                return text == null ? null : string.Empty;
            }

            return text.Substring(startIndex, System.Math.Min(length, text.Length - startIndex));
        }
    }
}
