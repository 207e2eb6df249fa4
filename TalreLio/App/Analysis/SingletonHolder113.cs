using System.Security.Cryptography;

namespace App.Analysis
{
    /// <summary>
    /// A framework call the registration tool makes through this holder.
    /// </summary>
    internal static class SingletonHolder113
    {
        internal static byte[] Call(HashAlgorithm algorithm, byte[] buffer)
        {
            return algorithm.ComputeHash(buffer);
        }
    }
}
