using System;
using System.IO;

namespace DocumentationMaintenance
{
    /// <summary>
    /// The Pro edition's licence gate. IsReady throws FileNotFoundException while no licence is
    /// installed, and the callers then show the about or registration screens. What would let it
    /// pass is not part of this build: it never passes, and the licence details answer as for an
    /// unlicensed copy.
    /// </summary>
    internal static class LookupTables
    {
        public static void IsReady()
        {
            throw new FileNotFoundException();
        }

        public static bool GetActive()
        {
            return false;
        }

        /// <summary>
        /// Whether the licence is expired.
        /// </summary>
        public static bool GetVisible()
        {
            return false;
        }

        /// <summary>
        /// Whether the copy is unlicensed.
        /// </summary>
        public static bool GetReady()
        {
            return true;
        }

        public static bool GetEnabled()
        {
            return false;
        }

        /// <summary>
        /// Days to the end of the subscription.
        /// </summary>
        public static int GetIndex()
        {
            return 0;
        }

        /// <summary>
        /// Days of the subscription left.
        /// </summary>
        public static int GetCount()
        {
            return 0;
        }

        /// <summary>
        /// The number of users the licence is for.
        /// </summary>
        public static string GetName()
        {
            return string.Empty;
        }

        public static string GetTitle()
        {
            return string.Empty;
        }

        /// <summary>
        /// When the licence was last checked; MinValue for never.
        /// </summary>
        public static DateTime GetTime()
        {
            return DateTime.MinValue;
        }

        /// <summary>
        /// Whether a stored licence value is a valid one.
        /// </summary>
        public static bool IsNameValid(string value)
        {
            return false;
        }
    }
}
