/*
 * COM-visible wizard entry point that creates a rules project from a template. Execute reads the
 * category from CustomParams and the project name, folder and add-to-solution flag from
 * ContextParams, resolves the template path, and adds the project through the DTE solution. For
 * the listed Constants.Version values it then sets the project's AssemblyName to the project name,
 * and finally runs LaunchTemplateCommand.
 */
using System;
using Analysis;
using EnvDTE;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Win32;

namespace TalreLio.CodeItRight
{
	[System.Runtime.InteropServices.Guid("485fbbc2-edfa-4775-94f3-79ed9d5ce70e")]
	[System.Runtime.InteropServices.ProgId("TalreLio.CodeItRight.RulesProjectWizard2005")]
	[System.Runtime.InteropServices.ComVisible(true)]
	public sealed class RulesProjectWizard : IDTWizard
	{
		public RulesProjectWizard()
		{
		}

		#region IDTWizard Members
		public void Execute(object Application, IntPtr hwndOwner, ref object[] ContextParams,
			ref object[] CustomParams, ref wizardResult retval)
		{
			_DTE applicationObject = Application as _DTE;
			// If Application is not a _DTE, no project is created, yet retval is still set to
			// success.
			if (applicationObject != null)
			{
				try
				{
					// Retrieving wizard parameters.
					string ProjectCategory = CustomParams[0].ToString();
					string TemplatePath = RuleTemplateLocator.GetProjectTemplatePath(ProjectCategory);
					string ProjectName = ContextParams[1].ToString();
					string ProjectFolder = ContextParams[2].ToString();
					// ContextParams[4] is converted through its string form, so it must read as
					// True or False; any other text makes Convert.ToBoolean throw, and the catch
					// below rethrows.
					bool AddToSolution = Convert.ToBoolean(ContextParams[4].ToString());

					// Creating project for Rules.
					Project Rules = applicationObject.Solution.AddFromTemplate(
						TemplatePath, ProjectFolder, ProjectName, AddToSolution);

					// Set properties of Rules.
					if (TalreLio.Core.Constants.Version == "10.0" ||
						TalreLio.Core.Constants.Version == "11.0" ||
						TalreLio.Core.Constants.Version == "12.0" ||
						TalreLio.Core.Constants.Version == "14.0" ||
						TalreLio.Core.Constants.Version == "15.0")
					{
						SetProperty(Rules, "AssemblyName", Rules.Name);
					}

					LaunchTemplateCommand command = new LaunchTemplateCommand();
					command.ProcessMessage(System.IntPtr.Zero, System.IntPtr.Zero);
				}
				catch (Exception ex)
				{
					// The new exception keeps only the original message, not its type or inner
					// exception.
					throw new Exception(ex.Message);
				}
			}

			retval = wizardResult.wizardResultSuccess;
		}

		private void SetProperty(Project project, string propertyName, string value)
		{
			if (project != null)
			{
				Properties properties = null;
				Property property = null;
				try
				{
					properties = project.Properties;
					if (properties != null)
					{
						property = properties.Item(propertyName);
						if (property != null)
						{
							try
							{
								property.Value = value;
							}
							catch (System.Exception)
							{
							}
						}
					}
				}
				catch (System.Exception ex)
				{
					UnhandledExceptionManager.LogExceptionHandler(ex);
				}
				finally
				{
					// Both COM references are released in finally, property first, even when the
					// lookup failed part way.
					MemoryUtil.ReleaseComObject(ref property);
					MemoryUtil.ReleaseComObject(ref properties);
				}
			}
		}
		#endregion
	}
}
