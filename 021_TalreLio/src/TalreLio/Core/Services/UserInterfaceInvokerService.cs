#region Using Directives

using System;
using System.Windows.Forms;
using EnvDTE80;
using TalreLio.Core.Interfaces;
using TalreLio.Core.Logging;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
#endregion

namespace TalreLio.Core.Services
{
  /// <summary>
  /// Provides methods to call methods for the ambience userinterface,
  /// that must be called on the user interface thread.
  /// </summary>
  public sealed class UserInterfaceInvokerService : AbstractService
  {
    #region fields

    /// <summary>
    /// Control for UserInterface-Communication invokes
    /// </summary>
    private readonly Control parentMessageControl;

    #endregion fields

    /// <summary>
    /// Create new instance of UserInterfaceInvokerService
    /// </summary>
    public UserInterfaceInvokerService()
    {
      // A new control has no window handle until one is created, and without it Invoke and
      // InvokeRequired cannot marshal to the creating thread.
      parentMessageControl = new Control();
      // We need an handle to get this work
      IntPtr h = parentMessageControl.Handle;
    }

    /// <summary>
    /// The given control must already belong to the UI thread and have a handle.
    /// </summary>
    public UserInterfaceInvokerService(Control onUiThread)
    {
      parentMessageControl = onUiThread;
    }
    /// <summary>
    /// Invokes the delegate on the user interface thread.
    /// </summary>
    /// <param name="invokeThis">method to invoke</param>
    public void InvokeOnUserInterface(UserInvocationHandler invokeThis)
    {
      // Captured before invoking so a log entry shows the caller's stack, not only the UI
      // thread's.
      string stackTrace = Environment.StackTrace;
      try
      {
        if (parentMessageControl.InvokeRequired)
        {
          // Invoke blocks until the delegate has run on the UI thread, and its exceptions come
          // back here.
          object r = parentMessageControl.Invoke(invokeThis);
        }
        else
        {
          invokeThis();
        }
      }
      catch (System.Runtime.InteropServices.COMException comex)
      {
        // COM errors are logged with their error code in hexadecimal and are not rethrown.
        UnhandledExceptionManager.LogExceptionHandler(" InvokeOnUserInterface ErrorCode: " +
          comex.ErrorCode.ToString("#x") + " ;stackTrace: " + stackTrace + " ", comex);
      }
      catch (Exception e)
      {
        UnhandledExceptionManager.LogExceptionHandler(
          " InvokeOnUserInterface stackTrace: " + stackTrace + " ", e);
      }
    }

    /// <summary>
    /// Invokes the delegate on the user interface thread asynchronous. On exception logs it.
    /// </summary>
    /// <param name="invokeThis">method to invoke</param>
    public void InvokeOnUserInterfaceAsynch(UserInvocationHandler invokeThis)
    {
      try
      {
        // BeginInvoke returns at once; exceptions thrown later by the delegate are not caught
        // here.
        IAsyncResult result = parentMessageControl.BeginInvoke(invokeThis);
      }
      catch (Exception e)
      {
        UnhandledExceptionManager.LogExceptionHandler(e);
      }
    }
  }
}
