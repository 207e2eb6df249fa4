using EnvDTE;

namespace Analysis
{
	/// <summary>
	/// Stands for AddIns.Update.
	/// </summary>
	internal static class SingletonHolder0883
	{
		public static void Invoke(AddIns addIns)
		{
			addIns.Update();
		}
	}
}
