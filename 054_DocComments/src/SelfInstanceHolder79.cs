namespace DocComments
{
    /// <summary>
    /// Stands for value.GetType().
    /// </summary>
    internal static class SelfInstanceHolder79
    {
        public static System.Type Call(object value)
        {
            return value.GetType();
        }
    }
}
