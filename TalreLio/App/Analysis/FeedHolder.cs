namespace App.Analysis
{
    /// <summary>
    /// A framework call the registration tool makes through this holder.
    /// </summary>
    internal static class FeedHolder
    {
        internal static string Call(object value)
        {
            return value.ToString();
        }
    }
}
