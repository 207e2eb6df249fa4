using System;

namespace TalreLio.Refactoring.Commands
{
	/// <summary>
	/// Holder for disposing a command that may not have been created.
	/// </summary>
	internal static class CommandDisposer
	{
		public static void Dispose(IDisposable disposable)
		{
			if (disposable != null)
			{
				disposable.Dispose();
			}
		}
	}
}
