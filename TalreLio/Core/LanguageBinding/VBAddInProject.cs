/*
 * Project binding that always reports Visual Basic and matches identifiers case-insensitively, as
 * that language does.
 */
using System;
using TalreLio.Core.Project;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.Core.LanguageBinding
{
	[Serializable]
	internal sealed class VBAddInProject : AbstractProjectAddIn
	{
		public VBAddInProject(ISolution solution, string name)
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
