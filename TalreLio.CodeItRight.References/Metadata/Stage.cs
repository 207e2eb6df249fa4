namespace Metadata {
    using System.Runtime.CompilerServices;
    
    
    /// <summary>
    /// The kind of a type in the data file (TypeNode). Joined from the twin's Stage enum, renamed to
    /// the names TypeNode uses; the numbers are ClassType's, which the cache's readers cast the
    /// stored kind to (ClassRecord, ReflectedClass).
    /// </summary>
    internal enum TypeKind {
        
        /// <summary>
        /// Class is 0, so default(TypeKind) and any unassigned field start here.
        /// </summary>
        Class = 0,
        
        Enum = 1,
        
        Interface2 = 2,
        
        Struct2 = 3,
        
        Delegate2 = 4,
        
        Module = 6,
    }
}
