namespace Metadata
{
    /// <summary>
    /// Stands for a plain framework call at its call sites.
    /// </summary>
    internal static class IntToText
    {
        public static string Invoke(ref byte value)
        {
            return value.ToString();
        }
    }
}
