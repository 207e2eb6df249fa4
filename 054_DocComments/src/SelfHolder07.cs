using System.Reflection;

namespace DocComments
{
    /// <summary>
    /// Stands for attribute.Product.
    /// </summary>
    internal static class SelfHolder07
    {
        public static string CallVirtual(AssemblyProductAttribute attribute)
        {
            return attribute.Product;
        }
    }
}
