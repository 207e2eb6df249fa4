namespace Metadata
{
    /// <summary>
    /// Stands for a plain framework call at its call sites.
    /// </summary>
    internal static class IntFormatter
    {
        public static string Apply(ref int value)
        {
            return value.ToString();
        }
    }
}
