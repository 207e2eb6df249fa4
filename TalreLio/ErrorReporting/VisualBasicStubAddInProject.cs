/*
 * MsBuildProject stub that reports Visual Basic and, as that language does, treats identifiers as
 * case-insensitive.
 */
using TalreLio.CodeObjectModel.Reflection;

namespace ErrorReporting
{
	internal sealed class VisualBasicStubAddInProject : MsBuildProject
	{
		public VisualBasicStubAddInProject(ISolution solution, string name)
		{
			_solution = solution;
			Name = name;
			_caseSensitive = false;
		}

		public override ProjectLanguage Language
		{
			get { return ProjectLanguage.VisualBasic; }
		}
	}
}
