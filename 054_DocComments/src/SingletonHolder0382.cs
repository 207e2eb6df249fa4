using System.Globalization;

namespace DocComments
{
    /// <summary>
    /// Stands for string.Concat(a, b).
    /// </summary>
    internal static class SingletonHolder0382
    {
        public static string Call(string a, string b)
        {
            return string.Concat(a, b);
        }

        public static string Format(string format, object arg)
        {
            return string.Format(CultureInfo.CurrentCulture, format, arg);
        }
    }
}
