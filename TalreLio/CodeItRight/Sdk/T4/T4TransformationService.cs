using System;
using System.IO;
using System.CodeDom.Compiler;
using System.Text;
using Microsoft.VisualStudio.TextTemplating;

using TalreLio.Core.Services;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeItRight.Sdk.T4
{
	/// <summary>
	/// Provides T4 template processing services.
	/// </summary>
	public class T4TransformationService : AbstractService, IT4TransformationService
	{
		/// <summary>
		/// Gets the path of the file that the template is processing.
		/// </summary>
		public string DestinationFilePath
		{
			get { return Context.DestinationFile; }
		}
		
		/// <summary>
		/// Validates the T4 template.
		/// </summary>
		/// <param name="templateText">The T4 template text.</param>
		public void ValidateTemplate(string templateText)
		{
			// Runs against empty default context, so a template that compiles here may still
			// depend on values supplied only at real runs.
			Context.Initialize(null);
			ProcessTemplate(templateText);
		}
		
		/// <summary>
		/// Creates a new instance providing T4 template processing services.
		/// </summary>
		/// <returns>A instance providing T4 template processing services.</returns>
		public static T4TransformationService Create()
		{
			return new T4TransformationService();
		}
		
		/// <summary>
		/// Initializes the service.
		/// </summary>
		public static void Init()
		{
			Context.Clear();
		}

		/// <summary>
		/// Processes the specified text of a T4 template.
		/// </summary>
		/// <param name="templateText">The T4 template text.</param>
		/// <returns>The processed template.</returns>
		public string ProcessTemplate(string templateText)
		{
			// The template goes to a temp file only so the host has a folder for resolving
			// relative includes and assembly references; the engine processes the text itself.
			string tempFile = Path.GetTempFileName();
			try
			{
				File.WriteAllText(tempFile, templateText);
				
				T4EngineHost host = new T4EngineHost();
				host.TemplateFile = tempFile;

				Engine engine = new Engine();
				string output = engine.ProcessTemplate(templateText, host);
				
				CompilerErrorCollection errors = host.Errors; 
				if (errors != null)
				{
					int n = errors.Count;
					if (n > 0)
					{
						StringBuilder sb = new StringBuilder();
						
						for (int i = 0; i < n; i++)
						{
							CompilerError ce = errors[i];
							
							sb.Append(ce.ToString() + Environment.NewLine + Environment.NewLine);
						}
						
						if (sb.Length > 0)
						{
							// Throws with all compiler errors combined, each followed by a blank
							// line; warnings are in the collection too, so any entry at all fails
							// the run.
							throw new T4Exception(sb.ToString(), errors);	
						}
					}
				}
				return output;
			}
			finally
			{
				// Deleted even when processing throws.
				File.Delete(tempFile);
			}
		}
	}
}
