using System;

using TalreLio.Core.Services;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Collections;

using TalreLio.CodeItRight.RulesEngine.Services;

namespace Singletons
{
	/// <summary>
	/// Analyzes solutions and keeps the analysis state
	/// </summary>
	internal sealed partial class SolutionAnalyzer : AbstractService, IAnalyzeService
	{
		#region Properties
		/// <summary>
		/// Gets the total violations
		/// </summary>
		/// <value>The total violations</value>
		public int TotalViolations
		{
			get
			{
				// Either violation collection may be null; a null one adds nothing, so with both
				// null the total is zero.
				int res = 0;

				if (cff016218ff6067b9c7d19e6438bd0b76 != null)
					res = cff016218ff6067b9c7d19e6438bd0b76.Count;

				// Adds to the first count, so 3 in the first collection and 2 here give 5.
				if (cdf11b48b677fc08bf325cd24e0c782b4 != null)
					res += cdf11b48b677fc08bf325cd24e0c782b4.Count;

				return res;
			}
		}
		#endregion Properties

		#region Methods
		#region AnalyzeService HasNoContent method

		/// <summary>
		/// Gets if there is nothing to analyze
		/// </summary>
		/// <returns>true if there is no content, false otherwise</returns>
		public bool HasNoContent()
		{
			//if the analysis was skipped, return true
			if (cad093adfadc71a135e1c558e3a33236b)
				return true;

			// With no parsed solution model the content is unknown, so this reports content rather
			// than claiming the solution is empty.
			if (cf5440bc16a02a98d8e874e68e6c76b01 == null)
				return false;

			//if there are classes, enums or delegates, return false
			ClassListDictionary classes = cf5440bc16a02a98d8e874e68e6c76b01.Classes;
			// A null collection and an empty one are treated alike; only a non-empty one counts as
			// content.
			if (classes != null && classes.Count != 0)
				return false;

			EnumListDictionary enums = cf5440bc16a02a98d8e874e68e6c76b01.Enums;
			if (enums != null && enums.Count != 0)
				return false;

			DelegateListDictionary delegates = cf5440bc16a02a98d8e874e68e6c76b01.Delegates;
			if (delegates != null && delegates.Count != 0)
				return false;

			//if any project file has tags, variables or functions, return false
			if (c059c77488701273b0cce8bf4baebcd64 != null)
			{
				// Project files are checked only after classes, enums and delegates are all empty,
				// so a solution holding just tagged or scripted files still counts as having
				// content.
				ProjectListDictionary projects = c059c77488701273b0cce8bf4baebcd64.Projects;
				if (projects != null)
				{
					// The count is read once before the loop; items added during the scan are not
					// visited.
					for (int projectCount = projects.Count, i = 0; i < projectCount; i++)
					{
						IProject project = projects[i];
						// Null projects and projects without a file list are skipped rather than
						// ending the scan.
						if (project == null || project.ProjectFiles == null)
							continue;

						for (int fileCount = project.ProjectFiles.Count, j = 0; j < fileCount; j++)
						{
							IProjectFile file = project.ProjectFiles[j];
							if (file == null)
								continue;

							if (file.Tags != null && file.Tags.Count > 0)
								return false;

							if (file.Script != null)
							{
								// Variables and functions are only looked at when the file has a
								// script; a file with neither tags nor a script adds no content.
								if (file.Script.Variables != null && Holder093.GetCount(file.Script.Variables) > 0)
									return false;

								if (file.Script.Functions != null && Holder1122.GetCount(file.Script.Functions) > 0)
									return false;
							}
						}
					}
				}
			}

			// Reached only when every checked collection was null or empty.
			return true;
		}

		/// <summary>
		/// Sets whether the analysis was skipped
		/// </summary>
		/// <param name="a">The new value</param>
		public void SetAnalysisSkipped(bool a)
		{
			cad093adfadc71a135e1c558e3a33236b = a;
		}

		#endregion AnalyzeService HasNoContent method

		#region AnalyzeService IsReloading methods

		/// <summary>
		/// Gets whether the analysis is reloading
		/// </summary>
		/// <returns>true if reloading, false otherwise</returns>
		public bool GetIsReloading()
		{
			return c49fbc8fc3b540ea184e2396daf313a3e;
		}
		
		/// <summary>
		/// Sets whether the analysis is reloading
		/// </summary>
		/// <param name="a">The new value</param>
		public void SetIsReloading(bool a)
		{
			c49fbc8fc3b540ea184e2396daf313a3e = a;
		}
		#endregion AnalyzeService IsReloading methods

		#region AnalyzeService IsValidated methods

		/// <summary>
		/// Gets whether the analysis is validated
		/// </summary>
		/// <returns>true if validated, false otherwise</returns>
		public bool GetIsValidated()
		{
			return c8fb164f19a4d866621562f7ff967b572;
		}

		/// <summary>
		/// Sets whether the analysis is validated
		/// </summary>
		/// <param name="a">The new value</param>
		public void SetIsValidated(bool a)
		{
			c8fb164f19a4d866621562f7ff967b572 = a;
		}
		#endregion AnalyzeService IsValidated methods

		#region AnalyzeService IsDirty methods

		/// <summary>
		/// Gets whether the analysis is dirty
		/// </summary>
		/// <returns>true if dirty, false otherwise</returns>
		public bool GetIsDirty()
		{
			return cc201d0cff9d328d2aab9032f203e2b15;
		}
		
		/// <summary>
		/// Sets whether the analysis is dirty
		/// </summary>
		/// <param name="a">The new value</param>
		public void SetIsDirty(bool a)
		{
			cc201d0cff9d328d2aab9032f203e2b15 = a;
		}
		#endregion AnalyzeService IsDirty methods

		#region AnalyzeService InitializeService method

		/// <summary>
		/// Initializes the service
		/// </summary>
		public override void InitializeService()
		{
			base.InitializeService();

			// The cast assumes the profile service is registered; if it is missing, the event
			// subscription below fails.
			var temp = (IProfileService)ServiceManager.Services.GetService(typeof(IProfileService));

			// Subscribes once per initialization; initializing the same instance again adds a
			// second handler.
			temp.IRProfileIndexChanged += new EventHandler(OnProfileIndexChanged);
		}
		#endregion AnalyzeService InitializeService method

		#region AnalyzeService Clear method

		/// <summary>
		/// Clears this instance
		/// </summary>
		public void Clear()
		{
			ClearAnalysis(true);
		}
		#endregion AnalyzeService Clear method

		#region AnalyzeService AnalyzeSolution method

		/// <summary>
		/// Analyze the specified solution
		/// </summary>
		/// <param name="solution">The solution</param>
		public void AnalyzeSolution(ISolution solution)
		{
			FileCollection sourceFiles = null;
			ProjectCollection sourceProjects = null;

			// Without the review service, analysis still runs with null source files and projects.
			var exp = (CodeReviewService)ServiceManager.Services.GetService(typeof(CodeReviewService));
			if (exp != null)
			{
				// The 'as' casts give null when the service returns another collection type, and
				// the context is then built with null.
				sourceFiles = exp.GetSourceFiles() as FileCollection;
				sourceProjects = exp.GetSourceProjects() as ProjectCollection;
			}

			// Rule lists are passed as null here and the second argument is false; the returned
			// rules are not used by this method.
			RulesCollection rules = AnalyzeElements(solution, false,
				new AnalysisContext((RulesCollection)null, (RulesCollection)null, sourceFiles, sourceProjects, 0, false));
		}
		#endregion AnalyzeService AnalyzeSolution method
		#endregion Methods
	}
}
