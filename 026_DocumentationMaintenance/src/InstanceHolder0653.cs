namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for value.ToString() of an int.
    /// </summary>
    internal static class InstanceHolder0653
    {
        public static string ToText(ref int value)
        {
            return value.ToString();
        }
    }
}
