using System;
using TalreLio.CodeItRight.AddInCommands;

namespace Analysis
{
	/// <summary>
	/// Whether a file takes part in a command-line analysis: every file does when there is no
	/// include list (the AnalyzeList of the .crdata file); otherwise only the files it names.
	/// </summary>
	internal sealed class IncludeListFilter
	{
		public static readonly IncludeListFilter Default = new IncludeListFilter();

		public bool Invoke(AnalyzeFromCommandLineCommand command, string fileName, string[] includes)
		{
			if (includes == null)
				return true;
			foreach (string include in includes)
			{
				if (string.Equals(include.Trim(), fileName, StringComparison.OrdinalIgnoreCase))
					return true;
			}
			return false;
		}
	}
}
