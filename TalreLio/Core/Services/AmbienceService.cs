using System;
using TalreLio.CodeObjectModel.Reflection;
using ZetaLongPaths;
namespace TalreLio.Core.Services
{
	/// <summary>
	/// Service that creates AmbienceReflectionDecorator objects
	/// </summary>
	public sealed class AmbienceService:AbstractService
	{
		/// <summary>
		/// Class constructor
		/// </summary>
		public AmbienceService()
		{
		}
		
		/// <summary>
		/// Creates the right instance language for the current document file
		/// </summary>
		/// <param name="projectFile">The project file object</param>
		/// <returns>AmbienceReflectionDecorator instance for the projectFile</returns>
		public static AmbienceReflectionDecorator CurrentAmbience(IProjectFile projectFile)
		{
			// A file that belongs to no project passes a null project name on to the parser lookup
			// instead of failing here.
			return CurrentAmbience(projectFile.Project != null ? projectFile.Project.Name : null, projectFile.FullName);

		}

		/// <summary>
		/// Creates a concrete instance language for the current document file
		/// </summary>
		/// <param name="projectName">The project name</param>
		/// <param name="fileName">The file name</param>
		/// <returns>AmbienceReflectionDecorator instance for the current document's file</returns>
		public static AmbienceReflectionDecorator CurrentAmbience(string projectName, string fileName)
		{
			AmbienceReflectionDecorator ambient = null;
			// Upper-casing with the invariant culture makes the test case-insensitive and
			// independent of the user's locale, so "Form1.cs" and "Form1.CS" both give ".CS".
			string fileExtension = ZlpPathHelper.GetExtension(fileName).ToUpperInvariant();
			// first check against file extension for performance reason
			if (fileExtension == ".CS")
			{
				ambient = new AmbienceReflectionDecorator(new ErrorReporting.CSharpCodeGenerator());
			}
			else if (fileExtension == ".VB")
			{
				ambient = new AmbienceReflectionDecorator(new ErrorReporting.VisualBasicConverter());
			}
			else
			{
				// Only reached for other extensions. This asks the parser service for the file's
				// compilation unit, which is why the cheaper extension test comes first.
				ICompilationUnit fi = ((IParserService)ServiceManager.Services.GetService(typeof(IParserService))).GetCompilationUnitFromProjectFileName(projectName,fileName);
				// With no compilation unit, or a language other than C# or VB.NET, nothing is
				// assigned and the method returns null.
				if (fi != null)
				{
					if (fi.Language.Equals(ProjectLanguage.CSharp))
					{
						ambient = new AmbienceReflectionDecorator(new ErrorReporting.CSharpCodeGenerator());
					}
					else if (fi.Language.Equals(ProjectLanguage.VisualBasic))
					{
						ambient = new AmbienceReflectionDecorator(new ErrorReporting.VisualBasicConverter());
					}
				}
			}
			// May be null, so callers must check before use. Every call builds a new writer, so
			// Conversions changed on one result does not affect later ones.
			return ambient;
		}
		
		/// <summary>
		/// Inizialize the service
		/// </summary>
		public override void InitializeService()
		{
		}
		
		/// <summary>
		/// Unload the service
		/// </summary>
		public override void UnloadService()
		{
		}
	}
}
