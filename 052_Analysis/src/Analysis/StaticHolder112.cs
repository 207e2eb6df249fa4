using System;
using System.Runtime.Remoting.Messaging;

namespace Analysis
{
	/// <summary>
	/// Stands for AsyncResult.AsyncDelegate.
	/// </summary>
	internal static class StaticHolder112
	{
		public static object Invoke(IAsyncResult result)
		{
			return ((AsyncResult)result).AsyncDelegate;
		}
	}
}
