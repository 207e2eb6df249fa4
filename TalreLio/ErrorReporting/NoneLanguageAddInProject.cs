/*
 * Binding that reports an unknown language and compares identifiers case-insensitively. Unlike the
 * MsBuildProject stubs, it derives from AbstractProjectAddIn.
 */
using TalreLio.Core.Project;
using TalreLio.CodeObjectModel.Reflection;

namespace ErrorReporting
{
	internal sealed class NoneLanguageAddInProject : AbstractProjectAddIn
	{
		public NoneLanguageAddInProject(ISolution solution, string name)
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
