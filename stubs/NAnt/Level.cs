// Stand-in for NAnt's log levels (NAnt.Core.Level; NAnt is not served by any registry).
namespace NAnt.Core
{
    /// <summary>
    /// The importance of a log message.
    /// </summary>
    public enum Level
    {
        Debug = 1000,
        Verbose = 2000,
        Info = 3000,
        Warning = 4000,
        Error = 5000,
    }
}
