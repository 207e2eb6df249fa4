namespace CodeParsing
{
    /// <summary>
    /// Stands for the plain call its callers make: a region name without surrounding blanks.
    /// </summary>
    internal static class InstanceHolder66
    {
        public static string Invoke(string name)
        {
            return name.Trim();
        }
    }
}
