using System.Globalization;

namespace DocComments
{
    /// <summary>
    /// Stands for value.ToString(CultureInfo.InvariantCulture).
    /// </summary>
    internal static class InstanceHolder73
    {
        public static string Call(ref int value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }
    }
}
