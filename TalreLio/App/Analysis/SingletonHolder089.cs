using System.Security.Cryptography;

namespace App.Analysis
{
    /// <summary>
    /// A framework call the registration tool makes through this holder.
    /// </summary>
    internal static class SingletonHolder089
    {
        internal static HashAlgorithm Invoke()
        {
            return HashAlgorithm.Create();
        }
    }
}
