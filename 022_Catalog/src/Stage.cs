namespace Metadata {
    using System.Runtime.CompilerServices;
    
    
    /// <summary>
    /// The kind of a type in the data file (TypeNode). Joined from the twin's Stage enum, renamed to
    /// the names TypeNode uses.
    /// </summary>
    internal enum TypeKind {
        
        /// <summary>
        /// Struct2 is 0, so default(TypeKind) and any unassigned field start here.
        /// </summary>
        Struct2 = 0,
        
        Interface2 = 1,
        
        Class = 2,
        
        Enum = 3,
        
        Delegate2 = 4,
        
        Module = 6,
    }
}
