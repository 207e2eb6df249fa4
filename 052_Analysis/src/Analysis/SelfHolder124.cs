using Microsoft.VisualStudio.Shell;

namespace Analysis
{
	/// <summary>
	/// Stands for setting ErrorListProvider.ProviderName.
	/// </summary>
	internal static class SelfHolder124
	{
		public static void RegisterCategory(ErrorListProvider provider, string name)
		{
			provider.ProviderName = name;
		}
	}
}
