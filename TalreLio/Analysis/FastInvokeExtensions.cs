using System;
using System.Threading;

namespace Analysis
{
	/// <summary>
	/// Runs a FastInvokeDelegate on a thread-pool thread, then calls the callback, if any, with
	/// the state.
	/// </summary>
	internal static class FastInvokeExtensions
	{
		public static void BeginInvokeFast(this FastInvokeDelegate work, AsyncCallback callback, object state)
		{
			ThreadPool.QueueUserWorkItem(delegate
			{
				work();
				if (callback != null)
				{
					callback(null);
				}
			});
		}
	}
}
