/*
 * Event data for a worker's status change, made of a thread state and an integer exit code. The
 * constants give the exit-code values defined here. The one-argument constructor sets the code to
 * None (-1). Both values stay writable after construction, so handlers can change them.
 */
using System;

namespace TalreLio.CodeObjectModel.Reflection
{
  [Serializable()]
  public sealed class StatusTickEventArgs : EventArgs
  {
    #region Constants
    public const int None = -1;
    public const int NormalExit = 0;
    public const int StopExit = 1000;
    public const int AbortExit = 1001;
    #endregion

    #region Enums
    public enum ThreadState
    {
      Unknown = 0,
      Parsing,
      Caching,
      Executing,
      Stopped,
      Started,
      Stopping,
      Finished,
      JoiningWithMainThread,
      Ready,
      Pulse,
      SolutionLoading,
      OutOfRange,
    }
    #endregion

    #region Private Members
    private ThreadState _state;
    private int _exitCode;
    #endregion

    public StatusTickEventArgs(ThreadState state)
    {
      _state = state;
      _exitCode = None;
    }

    public StatusTickEventArgs(ThreadState state, int code)
    {
      _state = state;
      _exitCode = code;
    }

    #region Public Props
    public ThreadState State
    {
      get
      {
        return _state;
      }
      set
      {
        _state = value;
      }
    }

    public int ExitCode
    {
      get
      {
        return _exitCode;
      }
      set
      {
        _exitCode = value;
      }
    }
    #endregion
  }
}
