namespace TalreLio.CodeItRight.Sdk.Mapper
{
	using System;

	/// <summary>
	/// Text settings the layout fixes write with.
	/// </summary>
	internal static class Data
	{
		public static string GetDefaultLineDelimiter()
		{
			return Environment.NewLine;
		}
	}
}
