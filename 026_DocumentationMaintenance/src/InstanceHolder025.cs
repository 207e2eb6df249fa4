
namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for string.IsNullOrEmpty.
    /// </summary>
    internal static class InstanceHolder025
    {
        public static bool IsNullOrEmpty(string value)
        {
            return string.IsNullOrEmpty(value);
        }

        public static bool IsEmpty(string value)
        {
            return string.IsNullOrEmpty(value);
        }

        public static bool IsBlank(string value)
        {
            return string.IsNullOrEmpty(value);
        }

        public static bool Invoke(string value)
        {
            return string.IsNullOrEmpty(value);
        }
    }
}
