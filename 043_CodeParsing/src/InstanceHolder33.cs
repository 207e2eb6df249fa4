namespace CodeParsing
{
    /// <summary>
    /// Stands for the plain call its callers make: replacing text in a string.
    /// </summary>
    internal static class InstanceHolder33
    {
        public static string Invoke(string text, string oldValue, string newValue)
        {
            return text.Replace(oldValue, newValue);
        }
    }
}
