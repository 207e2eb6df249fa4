/*
 * Binding for ASP.NET 5 style web projects. The language is set to C# in the constructor and
 * nothing else writes the field, so Language always returns C#.
 */
using System;
using EnvDTE;
using Microsoft.VisualStudio.Shell.Interop;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.Core.LanguageBinding
{
	using Project;

	[Serializable]
	internal sealed class WebvNextASPNET5AddInProject : AbstractProjectAddIn
	{
		ProjectLanguage _language;

		public WebvNextASPNET5AddInProject(ISolution solution, string name,
			object obj)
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
	}
}
