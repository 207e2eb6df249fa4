/*
 * Runs code analysis over one project and then over each of its files, collecting violations per
 * project and adding them to a running total. The per-file pass covers several kinds of content in
 * order: preprocessor regions, plain comments, XML comments, types and their members, script
 * variables and functions, HTML tags, and then file validation. Suppress rules and excluded
 * attribute and region names are looked up once per project and handed down to every file. A false
 * result means a MaxViolationsExceedException was caught and the caller should stop. In
 * instant-review mode the code checks for a stop request between steps and leaves early.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using TalreLio.Core;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.CodeItRight.Exceptions;
using TalreLio.CodeItRight.Sdk.Core.Collections;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using System.Windows.Forms;

namespace Analysis
{
	internal sealed partial class AnalyzeService : AbstractService, IAnalyzeService
	{
		/// <summary>
		/// Returns true without analyzing when the project is null, is already shown in the
		/// violation grid, or carries an excluded attribute. Returns false when project-level
		/// analysis hits the violation cap. Otherwise it returns the result of the last file
		/// analyzed, which is false only if that file hit the cap.
		/// </summary>
		private bool AnalyzeProject2(IProject project, AnalysisOptions options, Languages language)
		{
			bool result;
			if (project == null)
			{
				result = true;
			}
			else
			{
				project.CacheProperties();
				ViolationViewGridService gridService = (ViolationViewGridService)ServiceManager.Services.GetService(typeof(ViolationViewGridService));
				if (gridService != null && gridService.ContainsProject(project))
				{
					result = true;
				}
				else
				{
					if (outputView != null)
					{
						outputView.AddRow(string.Format("\n  ------ Analysis started: Project: {0} ------", project.Name));
						outputView.AddRow("\n  Analyzing...");
					}
					LogUnhandledException(string.Concat("AnalyzeService -> InternalAnalyzeProject -> Analyze project: ", project.Name));
					// Fetched once here so every file in the project reuses the same suppress
					// rules and excluded names.
					FxCopMappingAttribute[] suppressRules = ExclusionFilter.GetProjectSuppressRules(project);
					string[] excludedAttributes = ExclusionFilter.GetExcludedAttributeNames();
					string[] excludedRegions = ExclusionFilter.GetExcludedRegionNames();
					if (ExclusionFilter.HasExcludedAttribute(project, excludedAttributes))
					{
						UnhandledExceptionManager.LogHandler(string.Format(CultureInfo.CurrentCulture, "Project \"{0}\" contains exclude attribute.", project.Name));
						if (LogUnhandledExceptions && excludedAttributes != null)
						{
							string[] array = excludedAttributes;
							for (int i = 0; i < array.Length; i++)
							{
								string attribute = array[i];
								LogUnhandledException(string.Format(CultureInfo.CurrentCulture, "Project exclude attribute: \"{0}\".", attribute));
							}
						}
						result = true;
					}
					else
					{
						LogUnhandledException("AnalyzeService -> InternalAnalyzeProject -> Validate project...");
						try
						{
							// Project-level analysis runs before any file is analyzed. If it
							// reaches the violation cap, the method returns at once, with no
							// progress, statistics or summary output.
							AnalyzeProject4(project, suppressRules);
						}
						catch (MaxViolationsExceedException)
						{
							result = false;
							return result;
						}
						// num is the 1-based progress step. It increases for every non-null file,
						// including excluded ones, so the progress bar still reaches the file
						// count.
						int num = 1;
						int num2 = 0;
						if (project.ProjectFiles != null)
						{
							num2 = project.ProjectFiles.Count;
						}
						if (progressMonitor != null)
						{
							progressMonitor.BeginProgress(string.Concat("Analyzing project \"", project.Name, "\""), num2);
						}
						LogUnhandledException(string.Concat("AnalyzeService -> InternalAnalyzeProject -> Analyzing project files:", num2.ToString()));
						// num3 adds up lines only for files that were not excluded, because
						// excluded files hit continue before the add, while num2 counts every
						// file. For example, 10 files with 2 excluded report the lines of 8 files
						// against a count of 10.
						int num3 = 0;
						bool flag = true;
						for (int j = 0; j < num2; j++)
						{
							IProjectFile projectFile = project.ProjectFiles[j];
							if (projectFile != null)
							{
								if (progressMonitor != null && projectFile != null)
								{
									progressMonitor.Worked(NativeMethods.CompactPath(string.Concat("Processing \"", projectFile.FullName, "\""), 50), num++);
									progressMonitor.TotalWorked();
								}
								if (options.ExcludeFiles != null && ContainsFile(projectFile, options.ExcludeFiles))
								{
									continue;
								}
								flag = this.AnalyzeProjectFile(project, projectFile, options, excludedAttributes, excludedRegions, suppressRules, language);
								this.Refresh();
								if (projectFile != null)
								{
									num3 += projectFile.Lines;
								}
								// A false flag means the file reached the violation cap. The
								// remaining files are skipped and the method returns false.
								if (!flag)
								{
									break;
								}
							}
						}
						LogUnhandledException("AnalyzeService -> InternalAnalyzeProject -> Analyzed project files");
						if (progressMonitor != null)
						{
							progressMonitor.Done();
						}
						IStatisticsService statisticsService = (IStatisticsService)ServiceManager.Services.GetService(typeof(IStatisticsService));
						if (statisticsService != null && project.Solution != null)
						{
							statisticsService.UpdateProjectStatistics(project.Solution.Name, num3, num2);
						}
						// Pumps pending Windows messages so the UI can update before the summary
						// is written.
						Application.DoEvents();
						if (ParseErrorCount > 0)
						{
							this.pendingCount += ParseErrorCount;
						}
						if (this.Violations != null)
						{
							int num4 = this.Violations.Count;
							// Plurals are fixed by text replacement: 1 violation and 3 errors
							// become "1 violation, 3 errors".
							string text = string.Format("\n\n  Analysis complete --  {0} violations, {1} errors\n", num4.ToString(), this.ParseErrorCount.ToString());
							if (num4 == 1)
							{
								text = text.Replace("violations", "violation");
							}
							if (this.ParseErrorCount == 1)
							{
								text = text.Replace("errors", "error");
							}
							if (this.outputView != null)
							{
								this.outputView.AddRow(text);
							}
							// This project's violations are moved into the running list and
							// cleared, so the count for the next project starts from zero.
							this.violationCount += num4;
							if (this.violations != null)
							{
								this.violations.AddRange(this.Violations);
							}
							this.Violations.Clear();
						}
						// Reset on every path that reaches the summary, after its value has been
						// added to pendingCount, so parse errors are not counted twice.
						this.ParseErrorCount = 0;
						result = flag;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Returns false only when a MaxViolationsExceedException is caught. Every early exit,
		/// including a stop request, returns true. Other exceptions are logged and treated as a
		/// finished file, while the two memory exceptions are rethrown.
		/// </summary>
		private bool AnalyzeProjectFile(IProject project, IProjectFile projectFile, AnalysisOptions options, string[] excludedAttributes, string[] excludedRegions, FxCopMappingAttribute[] suppressRules, Languages language)
		{
			if (projectFile == null)
			{
				return true;
			}
			// Defaults to case-sensitive when the file has no project. It is used for class cache
			// lookups; suppress-message lookups below use project.CaseSensitive instead.
			bool caseSensitive = (projectFile.Project != null) ? projectFile.Project.CaseSensitive : true;
			LogUnhandledException(string.Concat("AnalyzeService -> InternalAnalyzeProjectFile -> Analyzing project file: ", projectFile.FullName));
			ViolationViewGridService gridService = (ViolationViewGridService)ServiceManager.Services.GetService(typeof(ViolationViewGridService));
			if (gridService != null && gridService.ContainsFile(projectFile))
			{
				return true;
			}
			if (ExclusionFilter.IsDesignerFile(projectFile))
			{
				return true;
			}
			if (options.ShouldSkipFile(projectFile.FullName))
			{
				return true;
			}
			try
			{
				// The file-level overload runs before parsing, and its line count is added even if
				// parsing later gives no information.
				this.AnalyzeProjectFile(projectFile, suppressRules);
				this.totalLines += projectFile.Lines;
				// Returning true on a stop request makes the caller treat this file as finished.
				if (this.SuppressExceptionHandler && InstantReviewWorkersPool.Instance.IsStopped)
				{
					return true;
				}
				IParseInformation parseInformation = null;
				parseInformation = this.parserService.GetParseInformation(projectFile, language);
				if (parseInformation != null)
				{
					this.LogUnhandledException("AnalyzeService -> InternalAnalyzeProjectFile -> Has parse info...");
					ICompilationUnit compilationUnit = parseInformation.CompilationUnit;
					if (compilationUnit != null)
					{
						bool flag = false;
						PPRegionCollection pPRegionCollection = null;
						PPRegionCollection pPRegions = compilationUnit.PPRegions;
						if (pPRegions != null)
						{
							// Holds the regions whose names match the excluded list. It stays null
							// when the unit has no regions, and every later exclusion check gets
							// that same value.
							pPRegionCollection = pPRegions.FilterByName(excludedRegions);
							int count = pPRegions.Count;
							this.LogUnhandledException(string.Concat("AnalyzeService -> InternalAnalyzeProjectFile -> Analyze code regions: ", count.ToString()));
							for (int k = 0; k < count; k++)
							{
								IPPRegion iPPRegion = pPRegions[k];
								if (!ExclusionFilter.IsInExcludedRegion(iPPRegion, projectFile.FullName, pPRegionCollection))
								{
									this.AnalyzePPRegion(iPPRegion, projectFile, suppressRules);
									if (this.SuppressExceptionHandler && InstantReviewWorkersPool.Instance.IsStopped)
									{
										return true;
									}
								}
							}
						}
						CommentCollection miscComments = compilationUnit.MiscComments;
						if (miscComments != null)
						{
							int count2 = miscComments.Count;
							for (int l = 0; l < count2; l++)
							{
								IComment iComment = miscComments[l];
								if (!ExclusionFilter.IsInExcludedRegion(iComment, projectFile.FullName, pPRegionCollection))
								{
									this.AnalyzeComment(iComment, l, projectFile, suppressRules);
									if (this.SuppressExceptionHandler && InstantReviewWorkersPool.Instance.IsStopped)
									{
										return true;
									}
								}
							}
						}
						// The comment variable is reused for XML comments, which follow the same
						// exclusion filter.
						miscComments = compilationUnit.XmlComments;
						if (miscComments != null)
						{
							int count3 = miscComments.Count;
							for (int m = 0; m < count3; m++)
							{
								IComment iComment = miscComments[m];
								if (!ExclusionFilter.IsInExcludedRegion(iComment, projectFile.FullName, pPRegionCollection))
								{
									this.AnalyzeXmlComment(iComment, m, projectFile, suppressRules);
									if (this.SuppressExceptionHandler && InstantReviewWorkersPool.Instance.IsStopped)
									{
										return true;
									}
								}
							}
						}
						ClassBaseCollection typesTable = compilationUnit.TypesTable;
						int num = 0;
						if (typesTable != null)
						{
							num = typesTable.Count;
						}
						LogUnhandledException(string.Concat("AnalyzeService -> InternalAnalyzeProjectFile -> Analyze types: ", num.ToString()));
						// Maps each type to its SuppressMessage rules, which members look up
						// through member.Parent. A type without attributes has no entry, so that
						// lookup gives null.
						Hashtable hashtable = new Hashtable();
						if (this.SuppressExceptionHandler && InstantReviewWorkersPool.Instance.IsStopped)
						{
							return true;
						}
						try
						{
							// Paired with CleanupClasses in the finally block, so cleanup runs
							// even when analysis throws or returns early.
							this.DeserializeClasses(typesTable, caseSensitive);
							for (int n = 0; n < num; n++)
							{
								IClassBase classBase = typesTable[n];
								FxCopMappingAttribute[] array = null;
								if (classBase.Attributes != null && !hashtable.Contains(classBase))
								{
									array = ExclusionFilter.GetSuppressMessageRules(classBase.Attributes, project.CaseSensitive);
									hashtable.Add(classBase, array);
								}
								IClassInterface iClassInterface = classBase as IClassInterface;
								// A type already in ClassCache was analyzed by an earlier file, so
								// it is skipped. Its suppress rules were already stored above, so
								// its members still find them.
								if (iClassInterface != null && this.ClassCache.Contains(iClassInterface.Key, caseSensitive))
								{
									continue;
								}
								if (!ExclusionFilter.HasExcludedAttribute(classBase, excludedAttributes) && !ExclusionFilter.IsInExcludedRegion(classBase, projectFile.FullName, pPRegionCollection))
								{
									// flag is passed by ref. Its value after the type loop is
									// passed to every AnalyzeMember call.
									this.AnalyzeClassBase(projectFile, classBase, suppressRules, array, ref flag);
									if (this.SuppressExceptionHandler && InstantReviewWorkersPool.Instance.IsStopped)
									{
										return true;
									}
								}
							}
							MemberCollectionDictionary typeMembersTable = compilationUnit.TypeMembersTable;
							if (typeMembersTable != null && typeMembersTable.Count > 0)
							{
								// Only the first collection in TypeMembersTable is read.
								MemberCollection memberCollection = typeMembersTable[0];
								int count4 = memberCollection.Count;
								this.LogUnhandledException(string.Concat("AnalyzeService -> InternalAnalyzeProjectFile -> Analyze members: ", count4.ToString()));
								for (int num2 = 0; num2 < count4; num2++)
								{
									IMember member = memberCollection[num2];
									if (!ExclusionFilter.HasExcludedAttribute(member, excludedAttributes) && !ExclusionFilter.IsInExcludedRegion(member, projectFile.FullName, pPRegionCollection))
									{
										FxCopMappingAttribute[] array2 = (FxCopMappingAttribute[])hashtable[member.Parent];
										FxCopMappingAttribute[] array3 = null;
										if (member.Attributes != null)
										{
											array3 = ExclusionFilter.GetSuppressMessageRules(member.Attributes, project.CaseSensitive);
										}
										this.AnalyzeMember(member, projectFile, suppressRules, array2, array3, flag);
										if (this.SuppressExceptionHandler && InstantReviewWorkersPool.Instance.IsStopped)
										{
											return true;
										}
										this.AnalyzeAnonymousMethods(member.AnonymousMethods, excludedAttributes, pPRegionCollection, suppressRules, array3);
										this.AnalyzeParameters(member, excludedAttributes, pPRegionCollection, suppressRules, array2, array3);
										if (this.SuppressExceptionHandler && InstantReviewWorkersPool.Instance.IsStopped)
										{
											return true;
										}
										this.AnalyzeRoutine(member, pPRegionCollection, suppressRules, array3);
										// Cleared before the next member so one member's rules
										// cannot carry over.
										array3 = null;
										if (this.SuppressExceptionHandler && InstantReviewWorkersPool.Instance.IsStopped)
										{
											return true;
										}
									}
								}
							}
						}
						finally
						{
							this.CleanupClasses(typesTable, caseSensitive);
							// Each type interface not yet cached is added here, so later files
							// skip it at the cache check in the type loop.
							for (int num3 = 0; num3 < num; num3++)
							{
								IClassInterface iClassInterface2 = typesTable[num3] as IClassInterface;
								if (iClassInterface2 != null && !this.ClassCache.Contains(iClassInterface2.Key, caseSensitive))
								{
									this.ClassCache.Add(iClassInterface2);
								}
							}
							hashtable.Clear();
							hashtable = null;
						}
					}
					else
					{
						// The file parsed, but its compilation unit is null. This is logged as an
						// exception, and the script and tag analysis below still runs.
						Exception ex = new Exception(string.Format(NoParseInfoMessage, projectFile.FullName));
						IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
						handledExceptionService.LogExceptionHandler(ex);
					}
				}
				// Script content and tags are analyzed whether or not parse information was
				// available.
				if (projectFile.Script != null)
				{
					ScriptVariableCollection variables = projectFile.Script.Variables;
					if (variables != null)
					{
						int num4 = variables.Count;
						for (int num5 = 0; num5 < num4; num5++)
						{
							this.AnalyzeJavaScriptGlobalVariable(variables[num5], projectFile);
						}
					}
					if (this.SuppressExceptionHandler && InstantReviewWorkersPool.Instance.IsStopped)
					{
						return true;
					}
					ScriptFunctionCollection functions = projectFile.Script.Functions;
					if (functions != null)
					{
						int num6 = functions.Count;
						for (int num7 = 0; num7 < num6; num7++)
						{
							IScriptFunction function = functions[num7];
							this.AnalyzeJavaScriptFunction(function, projectFile);
							if (this.SuppressExceptionHandler && InstantReviewWorkersPool.Instance.IsStopped)
							{
								return true;
							}
							this.AnalyzeScriptParameters(function, projectFile);
							if (this.SuppressExceptionHandler && InstantReviewWorkersPool.Instance.IsStopped)
							{
								return true;
							}
							this.AnalyzeScriptVariables(function, projectFile);
						}
					}
				}
				if (projectFile.Tags != null)
				{
					int count5 = projectFile.Tags.Count;
					for (int num8 = 0; num8 < count5; num8++)
					{
						this.AnalyzeHtmlTag(projectFile.Tags[num8], projectFile);
					}
					if (this.SuppressExceptionHandler && InstantReviewWorkersPool.Instance.IsStopped)
					{
						return true;
					}
				}
				// In normal mode the file is always validated. In instant-review mode it is
				// validated only when the InstantReviewIncludeStyleCopRules property is true,
				// which defaults to false.
				if (!this.SuppressExceptionHandler)
				{
					this.ValidateFile(projectFile);
				}
				else
				{
					IPropertyService propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
					if (propertyService.GetProperty("InstantReviewIncludeStyleCopRules", false))
					{
						this.ValidateFile(projectFile);
					}
				}
			}
			catch (MaxViolationsExceedException)
			{
				// Returning false makes the caller's file loop break.
				return false;
			}
			catch (InsufficientMemoryException)
			{
				throw;
			}
			catch (OutOfMemoryException)
			{
				throw;
			}
			catch (Exception exception)
			{
				// Any other failure is logged and swallowed, so analysis goes on with the next
				// file.
				IHandledExceptionService exceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
				exceptionService.LogExceptionHandler(exception);
			}
			LogUnhandledException("AnalyzeService -> InternalAnalyzeProjectFile -> Analyzed project file");
			return true;
		}
	}
}
