/*
 * Project stub whose language starts as C# and can be changed later through SetLanguage. Case
 * sensitivity stays true whatever language is set.
 */
using TalreLio.CodeObjectModel.Reflection;

namespace ErrorReporting
{
	internal sealed class MutableLanguageAddInProject : MsBuildProject
	{
		ProjectLanguage _language;

		public MutableLanguageAddInProject(ISolution solution, string name)
		{
			_solution = solution;
			Name = name;
			_caseSensitive = true;
			_language = ProjectLanguage.CSharp;
		}

		public override ProjectLanguage Language
		{
			get { return _language; }
		}

		public void SetLanguage(ProjectLanguage language)
		{
			_language = language;
		}
	}
}
