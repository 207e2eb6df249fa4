namespace DocComments
{
    /// <summary>
    /// Stands for string equality (a == b).
    /// </summary>
    internal static class ConfigHolder013
    {
        public static bool Call(string a, string b)
        {
            return a == b;
        }
    }
}
