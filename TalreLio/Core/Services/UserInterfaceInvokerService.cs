#region usings
using System;
using System.Windows.Forms;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;

#endregion

namespace TalreLio.Core.Services
{
	public sealed class UserInterfaceInvokerService : AbstractService
	{
		/// <summary>
		/// Only used to marshal calls onto the thread that created its handle.
		/// </summary>
		private readonly Control invokeControl;
		
		/// <summary>
		/// Constructs a dummy form which is used to invoke on the UI thread when DDE is used.
		/// </summary>
		public UserInterfaceInvokerService()
		{
			this.invokeControl = new Control();
			// Reading Handle forces window handle creation on the constructing thread, which
			// InvokeRequired and Invoke need to target that thread.
			IntPtr hWndControl = this.invokeControl.Handle;
		}

		/// <summary>
		/// Constructs a dummy form which is used to invoke on the UI thread handle in argument.
		/// </summary>
		public UserInterfaceInvokerService(Control onUiThread)
		{
			this.invokeControl = onUiThread;
		}
		
		/// <summary>
		/// Invokes the method invte on the UI thread.
		/// </summary>
		public void InvokeOnUserInterface(UserInvocationHandler invokeThis)
		{
			// Exceptions from the callback, or from Invoke itself, are logged and never reach the
			// caller.
			try {
				if (this.invokeControl.InvokeRequired) {
					object ret = this.invokeControl.Invoke(invokeThis);
				} else {
					invokeThis();
				}
			} catch (Exception e) {
				UnhandledExceptionManager.LogExceptionHandler(e);
			}
		}
		
		/// <summary>
		/// Invokes the method invte on the UI thread Asynchronously.
		/// </summary>
		public void InvokeOnUserInterfaceAsynch(UserInvocationHandler invokeThis)
		{
			try {
				// Returns without waiting; exceptions thrown later by the callback are not caught
				// here, only failures to queue it.
				IAsyncResult ar = this.invokeControl.BeginInvoke(invokeThis);
			} catch (Exception e) {
				UnhandledExceptionManager.LogExceptionHandler(e);
			}
		}
	}
}
