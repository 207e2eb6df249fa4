/*
 * MsBuildProject stub that reports an unknown language, matches identifiers case-insensitively,
 * and records only the solution and name.
 */
using TalreLio.CodeObjectModel.Reflection;

namespace ErrorReporting
{
	internal sealed class UnknownLanguageAddInProject : MsBuildProject
	{
		public UnknownLanguageAddInProject(ISolution solution, string name)
		{
			_solution = solution;
			Name = name;
			_caseSensitive = false;
		}

		public override ProjectLanguage Language
		{
			get { return ProjectLanguage.Unknown; }
		}
	}
}
