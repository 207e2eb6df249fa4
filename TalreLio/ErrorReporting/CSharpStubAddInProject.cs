/*
 * MsBuildProject stub that reports C# and case-sensitive identifiers, holding only the given
 * solution and name.
 */
using TalreLio.CodeObjectModel.Reflection;

namespace ErrorReporting
{
	internal sealed class CSharpStubAddInProject : MsBuildProject
	{
		public CSharpStubAddInProject(ISolution solution, string name)
		{
			_solution = solution;
			Name = name;
			_caseSensitive = true;
		}

		public override ProjectLanguage Language
		{
			get { return ProjectLanguage.CSharp; }
		}
	}
}
