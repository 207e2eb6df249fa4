using System.Text;

namespace DocumentationMaintenance
{
    /// <summary>
    /// The text encoding of BinaryDataUtility's hidden strings. The strings stay hidden: it names
    /// none.
    /// </summary>
    internal static class SingletonHolder0334
    {
        public static Encoding c9495450a44f85fef6ae7cb241984a67a()
        {
            return null;
        }
    }
}
