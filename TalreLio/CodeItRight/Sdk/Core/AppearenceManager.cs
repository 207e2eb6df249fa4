namespace TalreLio.CodeItRight.Sdk.Core
{
	/// <summary>
	/// Stands for the default of the analysis window's buttons: they do not force the style
	/// resources on their appearance, nor show a focus rectangle or outline (false).
	/// </summary>
	internal static class AppearenceManager
	{
		public static bool DefaultForceApplyResources
		{
			get { return false; }
		}
	}
}
