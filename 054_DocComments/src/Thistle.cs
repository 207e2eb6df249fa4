using System.Reflection;

namespace DocComments
{
    /// <summary>
    /// Stands for Assembly.GetExecutingAssembly(): the package's assembly.
    /// </summary>
    internal static class Thistle
    {
        public static Assembly Call()
        {
            return Assembly.GetExecutingAssembly();
        }
    }
}
