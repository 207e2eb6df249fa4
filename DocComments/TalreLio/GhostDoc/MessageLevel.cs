/*
 * Lists four message levels, Ignore through Error, numbered 0 to 3 in order.
 */
namespace TalreLio.GhostDoc {
    
    
    internal enum MessageLevel {
        
        Ignore,
        
        Info,
        
        Warn,
        
        Error,
    }
}
