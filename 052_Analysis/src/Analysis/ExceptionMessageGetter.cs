using System;

namespace Analysis
{
	/// <summary>
	/// Stands for Exception.Message.
	/// </summary>
	internal static class ExceptionMessageGetter
	{
		public static string Invoke(Exception exception)
		{
			return exception.Message;
		}
	}
}
