namespace TalreLio.CodeItRight.Sdk.Model.Util
{
	using App.Support;

	/// <summary>
	/// The shell settings the plug-in's rules read.
	/// </summary>
	internal static class ShellUtil
	{
		public static ApplicationContext ShellSetting
		{
			get { return ApplicationContext.Instance; }
		}
	}
}
