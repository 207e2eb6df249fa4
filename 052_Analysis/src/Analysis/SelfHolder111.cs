using EnvDTE;

namespace Analysis
{
	/// <summary>
	/// Stands for _DTE.AddIns.
	/// </summary>
	internal static class SelfHolder111
	{
		public static AddIns Invoke(_DTE application)
		{
			return application.AddIns;
		}
	}
}
