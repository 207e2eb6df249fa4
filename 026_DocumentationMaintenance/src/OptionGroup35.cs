namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for string == and != of two values.
    /// </summary>
    internal static class OptionGroup35
    {
        public static bool AreEqual(string left, string right)
        {
            return left == right;
        }

        public static bool NotEquals(string left, string right)
        {
            return left != right;
        }
    }
}
