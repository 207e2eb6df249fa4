namespace Metadata
{
    /// <summary>
    /// Stands for a plain framework call at its call sites.
    /// </summary>
    internal static class SingletonHolder43
    {
        public static string Call(object first, object second, object third)
        {
            return string.Concat(first, second, third);
        }
    }
}
