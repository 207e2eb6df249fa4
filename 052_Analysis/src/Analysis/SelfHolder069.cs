using System;
using Microsoft.VisualStudio.Shell;

namespace Analysis
{
	/// <summary>
	/// Stands for new ErrorListProvider(serviceProvider).
	/// </summary>
	internal static class SelfHolder069
	{
		public static ErrorListProvider CreateErrorListProvider(IServiceProvider serviceProvider)
		{
			return new ErrorListProvider(serviceProvider);
		}
	}
}
