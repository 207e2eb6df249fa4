namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for string.Equals(left, right), the == of two strings.
    /// </summary>
    internal static class HarborPulley
    {
        public static bool Equals2(string left, string right)
        {
            return string.Equals(left, right);
        }
    }
}
