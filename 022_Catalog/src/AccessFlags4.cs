/*
 * Bit flags for access rights and storage attributes: the low three bits are Read, Write and
 * Execute, and the higher single bits mark attributes that combine with them.
 */
namespace Catalog {
    using System;
    using System.Runtime.CompilerServices;
    
    
    [Flags()]
    internal enum AccessFlags4 {
        
        AllAccess = 7,
        
        None = 0,
        
        Read = 1,
        
        Write = 2,
        
        ReadWrite = 3,
        
        Execute = 4,
        
        /// <summary>
        /// Modify is Read|Execute, 1|4=5.
        /// </summary>
        Modify = 5,
        
        Control = 6,
        
        Mask = 7,
        
        /// <summary>
        /// Extended is Archive|Hidden, 8|16=24.
        /// </summary>
        Extended = 24,
        
        Default = 0,
        
        Archive = 8,
        
        Hidden = 16,
        
        Compressed = 32,
        
        Unset = 0,
        
        /// <summary>
        /// Encrypted shares 32 with Compressed, so a stored value cannot tell the two apart.
        /// </summary>
        Encrypted = 32,
        
        Temporary = 128,
        
        Sparse = 256,
        
        Reparse = 1024,
        
        Offline = 4096,
        
        NotIndexed = 8192,
        
        Combined = 196608,
        
        Empty = 0,
        
        Virtual = 65536,
        
        Recall = 131072,
        
        Pinned = 1048576,
        
        Mixed = 264192,
        
        Device = 2048,
        
        Integrity = 262144,
    }
}
