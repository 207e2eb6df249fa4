/*
 * Holds five GUID strings as compile-time constants, plus parsed System.Guid values for three of
 * them, so code can use either form of the same identifier.
 */
namespace DocumentationMaintenance {
    using System;
    
    
    internal static class ComponentIdentifiers {
        
        public const string GuidText1 = "f646ea44-feb2-4168-802a-80c9b64bb8bb";
        
        public const string GuidText2 = "5aa8a2fd-a6ca-43ff-ab7b-79c4e55bcb68";
        
        public const string GuidText3 = "05EAE6C4-F309-4A78-BBA9-755568FFFF17";
        
        public const string GuidText4 = "3803ED0C-68CE-4664-B255-884C0E5B1CC8";
        
        public const string GuidText5 = "1AD6EC1D-EF0D-4967-9FA8-E5CC36252E49";
        
        /// <summary>
        /// Parses the same literal as GuidText2, so the two must be changed together to stay equal.
        /// </summary>
        public static readonly System.Guid GuidValue2 = new System.Guid("5aa8a2fd-a6ca-43ff-ab7b-79c4e55bcb68");
        
        /// <summary>
        /// Guid parsing ignores letter case, so this uppercase text yields the same value as its
        /// lowercase spelling would.
        /// </summary>
        public static readonly System.Guid GuidValue4 = new System.Guid("3803ED0C-68CE-4664-B255-884C0E5B1CC8");
        
        public static readonly System.Guid GuidValue5 = new System.Guid("1AD6EC1D-EF0D-4967-9FA8-E5CC36252E49");
    }
}
