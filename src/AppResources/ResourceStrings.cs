namespace AppResources
{
    /// <summary>
    /// Placeholder for the program's hidden strings. The originals are not decoded: every call
    /// returns the number it is given, as decimal text, and nothing is put in place of the text.
    /// </summary>
    public static class ResourceStrings
    {
        public static string Get(int n)
        {
            return n.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        public static string GetString(int n)
        {
            return Get(n);
        }
    }
}
