namespace DocumentationMaintenance
{
    /// <summary>
    /// The 64-bit FNV-1a hash of a text (the maintenance worker's change check).
    /// </summary>
    internal static class FNV64
    {
        /// <summary>
        /// Hashes the UTF-16 characters of the text, one char at a time; equal text gives an equal
        /// hash.
        /// </summary>
        public static long GetHash(string text)
        {
            ulong hash = 14695981039346656037UL;
            for (int index = 0; index < text.Length; index++)
            {
                hash = (hash ^ text[index]) * 1099511628211UL;
            }
            return (long)hash;
        }
    }
}
