
namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for object.ToString().
    /// </summary>
    internal static class InstanceHolder0463
    {
        public static string ToText(object value)
        {
            return value.ToString();
        }
    }
}
