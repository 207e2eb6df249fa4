namespace Metadata
{
    /// <summary>
    /// Stands for a plain framework call at its call sites.
    /// </summary>
    internal static class HexFormatter
    {
        public static string Call(ref int value, string format)
        {
            return value.ToString(format);
        }
    }
}
