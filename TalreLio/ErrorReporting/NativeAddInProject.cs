/*
 * Stub project for native code that reports C++ and case-sensitive identifiers, storing only the
 * solution and name.
 */
using TalreLio.CodeObjectModel.Reflection;

namespace ErrorReporting
{
	internal sealed class NativeAddInProject : MsBuildProject
	{
		public NativeAddInProject(ISolution solution, string name)
		{
			_solution = solution;
			Name = name;
			_caseSensitive = true;
		}

		public override ProjectLanguage Language
		{
			get { return ProjectLanguage.CPlusPlus; }
		}
	}
}
