namespace Metadata
{
    /// <summary>
    /// Stands for a plain framework call at its call sites.
    /// </summary>
    internal static class MessageBuilder
    {
        public static string Call(string first, string second)
        {
            return string.Concat(first, second);
        }
    }
}
