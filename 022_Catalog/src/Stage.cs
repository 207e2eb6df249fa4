namespace Catalog {
    using System.Runtime.CompilerServices;
    
    
    internal enum Stage {
        
        /// <summary>
        /// Initial is 0, so default(Stage) and any unassigned field start here.
        /// </summary>
        Initial = 0,
        
        Loading = 1,
        
        Ready = 2,
        
        Running = 3,
        
        Paused = 4,
        
        Stopping = 5,
        
        Closed = 6,
    }
}
