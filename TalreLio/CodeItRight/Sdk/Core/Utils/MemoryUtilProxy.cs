/*
 * Forwards a COM object release to MemoryUtil, passing the reference by ref so the callee can
 * change the caller's variable.
 */
using TalreLio.Core.Win32;

namespace TalreLio.CodeItRight.Sdk.Core.Utils
{
    public sealed class MemoryUtilProxy
    {
        private MemoryUtilProxy()
        {
        }

        public static void ReleaseComObject<T>(ref T comObject)
        {
            MemoryUtil.ReleaseComObject(ref comObject);
        }
    }
}
