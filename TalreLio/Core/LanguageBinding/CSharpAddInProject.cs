/*
 * Project binding that always reports C# as its language, records the owning solution and name,
 * and matches identifiers case-sensitively.
 */
using System;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.Core.LanguageBinding
{
	using Project;

	[Serializable]
	internal sealed class CSharpAddInProject : AbstractProjectAddIn
	{
		public CSharpAddInProject(ISolution solution, string name)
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
