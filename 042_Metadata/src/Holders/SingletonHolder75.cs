namespace Metadata
{
    /// <summary>
    /// Stands for a plain framework call at its call sites.
    /// </summary>
    internal static class SingletonHolder75
    {
        public static string Call(object first, object second)
        {
            return string.Concat(first, second);
        }
    }
}
