/*
 * Project binding for C++: Language is fixed to CPlusPlus, identifier matching stays
 * case-sensitive, and it records only the solution and name.
 */
using System;
using TalreLio.Core.Project;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.Core.LanguageBinding
{
	[Serializable]
	internal sealed class VCAddInProject : AbstractProjectAddIn
	{
		public VCAddInProject(ISolution solution, string name)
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
