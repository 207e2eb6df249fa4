/*
 * Lists eight link kinds numbered 0 to 7 in order, so reordering changes values.
 */
namespace TalreLio.GhostDoc {
    
    
    internal enum LinkType {
        
        None,
        
        Self,
        
        Local,
        
        Index,
        
        LocalOrIndex,
        
        Msdn,
        
        Msdn2,
        
        Id,
    }
}
