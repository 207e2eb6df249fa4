namespace CodeParsing
{
    /// <summary>
    /// Turns a full name or documentation id into the form documentation ids use: nested types are joined
    /// with '.', not with the '+' runtime names carry. For example "A.B+C`1" becomes "A.B.C`1".
    /// </summary>
    internal static class DocReflectionUtility
    {
        public static string EscapeReflectionTypeName(string name)
        {
            if (name == null)
                return null;
            return name.Replace('+', '.');
        }
    }
}
