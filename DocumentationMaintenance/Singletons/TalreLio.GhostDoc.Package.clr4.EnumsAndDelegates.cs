/*
 * Declares flag and run-state enums plus delegate signatures for logging, change notification and
 * multi-argument callbacks; none of them carries behavior.
 */
using System;
using TalreLio.GhostDoc;

namespace Singletons
{
    [Flags]
    internal enum AccessFlags2
    {
        Read = 1,
        Write = 2,
        Execute = 4,
        /// <summary>
        /// Combines Write (2) and Execute (4) into 6, so HasFlag with this value needs both bits
        /// set.
        /// </summary>
        WriteExecute = 6,
    }
    internal delegate void LogCallback(Type component, MessageLevel level, string message);
    internal delegate void ChangeNotifier2(Object sender, ChangeNotifierEventArgs e);
    internal delegate void TripleAction<T, T1, T2>(T t, T1 u, T2 v);
    internal enum RunState
    {
        Idle = 0,
        Running = 1,
        Paused = 2,
        Stopped = 3,
    }
    /// <summary>
    /// The result type comes first here, unlike Func, where it comes last.
    /// </summary>
    internal delegate TResult PairFunc<TResult, T1, T2>(T1 t, T2 u);
}
