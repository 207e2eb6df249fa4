namespace DocComments
{
    /// <summary>
    /// Stands for value.ToString().
    /// </summary>
    internal static class InstanceHolder094
    {
        public static string Call(ref bool value)
        {
            return value.ToString();
        }
    }
}
