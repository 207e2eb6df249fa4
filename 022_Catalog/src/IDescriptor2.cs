/*
 * Extends IRecord with parameterless queries on a record: its owning IMetaType, a ParamFlags
 * value, thirteen yes/no state checks, an untyped payload and a digest byte array.
 */
namespace Catalog {
    using System.Runtime.CompilerServices;
    
    
    internal interface IDescriptor2 : IRecord {
        
        /// <summary>
        /// Every member carries SpecialName, which marks it to compilers and tools as a specially
        /// named member, as property accessors are; callers still invoke each one as a method.
        /// </summary>
        [SpecialName()]
        IMetaType Owner();
        
        [SpecialName()]
        ParamFlags Parent2();
        
        [SpecialName()]
        bool IsEnabled();
        
        [SpecialName()]
        bool IsVisible();
        
        [SpecialName()]
        bool IsReadOnly();
        
        [SpecialName()]
        bool IsHidden();
        
        [SpecialName()]
        bool IsSystem();
        
        [SpecialName()]
        bool IsArchived();
        
        [SpecialName()]
        bool IsCompressed();
        
        [SpecialName()]
        bool IsEncrypted();
        
        [SpecialName()]
        bool IsTemporary();
        
        [SpecialName()]
        bool IsLocked();
        
        [SpecialName()]
        bool IsDeleted();
        
        [SpecialName()]
        bool IsSealed();
        
        [SpecialName()]
        bool IsPinned();
        
        [SpecialName()]
        object Payload();
        
        [SpecialName()]
        byte[] Digest();
    }
}
