/*
 * Declares integer protocol codes as compile-time constants, each named after its own value, with
 * no state or behaviour of its own.
 */
namespace DocComments {
    /// <summary>
    /// Being static and internal, the class cannot be instantiated and is visible only inside its
    /// own assembly.
    /// </summary>
    internal static class ProtocolCodes {
        /// <summary>
        /// This is the only code below 8192.
        /// </summary>
        public const int Code321 = 321;
        public const int Code8192 = 8192;
        public const int Code8193 = 8193;
        public const int Code8194 = 8194;
        public const int Code8195 = 8195;
        public const int Code8196 = 8196;
        public const int Code8197 = 8197;
        public const int Code8198 = 8198;
        public const int Code8199 = 8199;
        public const int Code8200 = 8200;
        public const int Code8201 = 8201;
        public const int Code8208 = 8208;
        public const int Code8209 = 8209;
        public const int Code8211 = 8211;
        public const int Code8221 = 8221;
        public const int Code8226 = 8226;
        public const int Code8227 = 8227;
        public const int Code8230 = 8230;
        public const int Code8231 = 8231;
        public const int Code8232 = 8232;
        public const int Code8244 = 8244;
        public const int Code8245 = 8245;
        /// <summary>
        /// Declaration order is not numeric order, so sort explicitly if order matters.
        /// </summary>
        public const int Code8240 = 8240;
        public const int Code8241 = 8241;
        public const int Code8223 = 8223;
        public const int Code8224 = 8224;
    }
}
