using System.Reflection;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for Assembly.GetExecutingAssembly().
    /// </summary>
    internal static class StaticHolder119
    {
        public static Assembly Get()
        {
            return Assembly.GetExecutingAssembly();
        }

        public static Assembly GetAssembly()
        {
            return Assembly.GetExecutingAssembly();
        }
    }
}
