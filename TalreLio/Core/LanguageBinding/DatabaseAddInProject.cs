/*
 * Database project binding that picks C# or Visual Basic once, in the constructor, by reading the
 * TargetLanguage property of the wrapped automation project's inner object. Language then returns
 * that stored choice.
 */
using System;
using EnvDTE;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.Core.LanguageBinding
{
	using Project;
	using Utils;

	[Serializable]
	internal sealed class DatabaseAddInProject : AbstractProjectAddIn
	{
		ProjectLanguage _language;

		public DatabaseAddInProject(ISolution solution, string name, object obj)
		{
			var project = obj as EnvDTE.Project;

			_solution = solution;
			Name = name;
			_caseSensitive = true;

			var proj = project.Object;
			if (proj != null)
			{
				string lang = Convert.ToString(ReflectionUtility.GetProperty(
					"TargetLanguage", proj));
				// Any TargetLanguage other than "CS" in any letter case, including an empty one,
				// falls through to Visual Basic. If there is no inner object, the field keeps the
				// enum's default value.
				if (!string.IsNullOrEmpty(lang))
				{
					if (string.Compare(lang, "CS", StringComparison.OrdinalIgnoreCase) == 0)
					{
						_language = ProjectLanguage.CSharp;
						return;
					}
				}
				_language = ProjectLanguage.VisualBasic;
			}
		}

		public override ProjectLanguage Language
		{
			get { return _language; }
		}
	}
}
