using System;

namespace DocComments
{
    /// <summary>
    /// Stands for an assignment of a window handle given as a number.
    /// </summary>
    internal static class InstanceHolder76
    {
        public static void Call(ref IntPtr handle, long value)
        {
            handle = new IntPtr(value);
        }

        public static void InvokeStatic(ref IntPtr handle, long value)
        {
            handle = new IntPtr(value);
        }
    }
}
