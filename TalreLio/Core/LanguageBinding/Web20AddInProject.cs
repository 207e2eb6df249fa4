/*
 * Website project binding that settles on C# or Visual Basic in its constructor and keeps the
 * result. It first asks the automation project for its code model and compares the model's
 * language identifier. Only when no code model can be obtained does it read the
 * CurrentWebsiteLanguage property instead. Each automation call that can fail is wrapped, so a
 * failure leaves the C# default in place.
 */
using System;
using EnvDTE;
using EnvDTE80;
using TalreLio.Core.Win32;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.Core.LanguageBinding
{
	using Project;

	[Serializable]
	internal sealed class Web20AddInProject : AbstractProjectAddIn
	{
		ProjectLanguage _language;

		public Web20AddInProject(ISolution solution, string name, object obj)
		{
			var project = obj as EnvDTE.Project;

			_solution = solution;
			Name = name;
			_caseSensitive = true;

			_language = ProjectLanguage.CSharp;
			CodeModel codeModel = null;
			try
			{
				codeModel = project.CodeModel;
			}
			catch (Exception) { }
			if (codeModel != null)
			{
				if (string.Equals(codeModel.Language, "{B5E9BD33-6D3E-4B5D-925E-8A43B79820B4}"))
				{
					_language = ProjectLanguage.VisualBasic;
				}
			}
			else
			{
				EnvDTE.Properties properties = null;
				EnvDTE.Property prop = null;
				try
				{
					properties = project.Properties;
					if (properties != null)
					{
						try
						{
							prop = properties.Item("CurrentWebsiteLanguage");
						}
						catch (Exception) { }
						if (prop != null)
						{
							string lang = string.Empty;
							try
							{
								lang = Convert.ToString(prop.Value);
							}
							catch (Exception) { }
							// The comparison is exact and ordinal, so any other spelling or letter
							// case keeps C#.
							if (string.Equals(lang, "Visual Basic"))
							{
								_language = ProjectLanguage.VisualBasic;
							}
						}
					}
				}
				finally
				{
					// Runs even if reading the properties throws, releasing whichever COM
					// references were obtained, the item before its collection.
					MemoryUtil.ReleaseComObject(ref prop);
					MemoryUtil.ReleaseComObject(ref properties);
				}
			}
		}

		public override ProjectLanguage Language
		{
			get { return _language; }
		}
	}
}
