namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for value.ToString() of a bool.
    /// </summary>
    internal static class SingletonHolder0442
    {
        public static string BoolToString(ref bool value)
        {
            return value.ToString();
        }

        public static string ToText(ref bool value)
        {
            return value.ToString();
        }
    }
}
