using System;

namespace DocComments
{
    /// <summary>
    /// Stands for DateTime.Now.
    /// </summary>
    internal static class SingletonHolder077
    {
        public static DateTime Call()
        {
            return DateTime.Now;
        }
    }
}
