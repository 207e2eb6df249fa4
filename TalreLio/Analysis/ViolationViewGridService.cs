/*
 * Keeps the rule-violation collections for the open solution and pushes them into up to five
 * attached grid views through SetViolations. These are the solution results, the rules list,
 * excluded rules, excluded projects, excluded files and pending rules. CurrentView uses
 * currentScope to pick the grid that commands act on. Incoming results pass through SetRules or
 * FilterRules, which drop rules already in the rules list, the excluded-rules list or an excluded
 * file, and copy earlier user correction choices onto matching new rules. Most mutating methods
 * set IsRefreshSuppressed, show a wait cursor, change a collection and its view, then refresh tab
 * captions through UpdateStatus. Solution open and close events, subscribed in InitializeService,
 * clear the collections, and the ExcludedRules, Projects and Files setters expect their views to
 * be attached already.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Infragistics.Win.UltraWinGrid;
using Microsoft.VisualStudio.Shell.Interop;
using TalreLio.Core;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.CodeItRight.RulesEngine.Services;
using TalreLio.CodeItRight.Sdk.Core.Collections;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Services;
using TalreLio.CodeObjectModel;
using TalreLio.CodeObjectModel.Reflection;

namespace Analysis
{
	/// <summary>
	/// Runs as a service from ServiceManager. Every collection field is created in the constructor,
	/// so the add, remove and lookup methods can run before any grid is attached.
	/// </summary>
	internal sealed class ViolationViewGridService: AbstractService, IViolationViewGridService
	{
		#region Fields

		/// <summary>
		/// The main results grid. Its third ancestor is taken as the AnalyzeFilesPanel that
		/// SetPanelCursor, ShowStatus and ReleaseResources work with.
		/// </summary>
		private AnalysisGridPanel solutionView;
		private ExcludedViolationsLayout rulesView;
		private ExcludedRulesGrid excludedRulesView;
		private ExcludedProjectsPane projectListView;
		private ExcludedFilesGridLayout fileListView;
		/// <summary>
		/// Rules last handed to the solution grid. After each edit it is re-read from
		/// solutionView.DataSource so it follows the grid's own list. SetRules and FilterRules
		/// build their duplicate-options table from it.
		/// </summary>
		private TalreLio.CodeItRight.Sdk.Core.Collections.RulesCollection solutionRules;
		/// <summary>
		/// The list shown in rulesView. IsInGrid matches incoming rules against this collection,
		/// whatever collection is passed to it.
		/// </summary>
		private TalreLio.CodeItRight.Sdk.Core.Collections.RulesCollection rules;
		/// <summary>
		/// Matched only by IRule.ID in IsInExcludedRuleList.
		/// </summary>
		private TalreLio.CodeItRight.Sdk.Core.Collections.RulesCollection excludedRules;
		private ProjectCollection projects;
		/// <summary>
		/// Keyed by full file name. ContainsFile uses that key to drop rules whose file is listed
		/// here.
		/// </summary>
		private FileCollection files;
		/// <summary>
		/// Filled through AddPendingRule. A match in IsPendingRule stops ApplyDuplicateOptions from
		/// copying earlier user options onto a new rule.
		/// </summary>
		private TalreLio.CodeItRight.Sdk.Core.Collections.RulesCollection pendingRules;
		private OutputViewService outputViewService;
		/// <summary>
		/// Backing field of IsRefreshSuppressed. Methods in this class only ever set it to true.
		/// </summary>
		private bool isBusy;
		private ViewScope currentScope;
		private bool isDataLoaded;
		/// <summary>
		/// Lazily built path cache. It is reset to null on solution open and close, so the next
		/// SolutionDataFile call rebuilds it for the new solution.
		/// </summary>
		private string solutionDataFile;

		#endregion

		#region Constructor

		public ViolationViewGridService()
		{
			solutionRules	= new TalreLio.CodeItRight.Sdk.Core.Collections.RulesCollection();
			rules			= new TalreLio.CodeItRight.Sdk.Core.Collections.RulesCollection();
			excludedRules	= new TalreLio.CodeItRight.Sdk.Core.Collections.RulesCollection();
			projects		= new ProjectCollection();
			files			= new FileCollection();
			pendingRules	= new TalreLio.CodeItRight.Sdk.Core.Collections.RulesCollection();

			// Looked up once at construction, so OutputViewService must already be registered when
			// this service is created.
			outputViewService=(OutputViewService)ServiceManager.Services.GetService(typeof(OutputViewService));			
		}
		#endregion

		#region Public Properties

		internal bool IsDataLoaded()
		{
			{
				return isDataLoaded;
			}
		}

		internal void IsDataLoaded(bool value)
		{
			{
				isDataLoaded=value;
			}
		}

		/// <summary>
		/// Maps the scope to its grid. ViewScope.Solution is the enum's first member and therefore
		/// the default, so a new instance starts on the solution grid. An undefined scope value
		/// yields null.
		/// </summary>
		internal RuleGridBase CurrentView()
		{
			{
				switch(currentScope)
				{
					case ViewScope.Solution:
						return solutionView;
					case ViewScope.Rules:
						return rulesView;
					case ViewScope.ExcludedRules:
						return excludedRulesView;
					case ViewScope.Files:
						return fileListView;
					case ViewScope.Projects:
						return projectListView;
					default:
						return null;
				}
			}
		}

		/// <summary>
		/// Builds the data file path from the solution directory and solution name. For example, a
		/// solution named "Foo" in directory D gives D\Foo.crdata. It stays null, and is retried on
		/// the next call, while no solution is open or the directory is missing. IProjectService
		/// must be registered.
		/// </summary>
		internal string SolutionDataFile()
		{
			{
				if(solutionDataFile == null)
				{
					IProjectService ps = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));

					if(ps.CurrentOpenSolution!=null)
					{
						string solutionPath = GridRuleHandlerBase.GetSolutionDirectory(ps.CurrentOpenSolution);

						if(solutionPath != null)
						{
							if(Directory.Exists(solutionPath))
							{
								solutionDataFile = Path.Combine(solutionPath,string.Format("{0}.crdata",ps.CurrentOpenSolution.Name));
							}
						}
					}
				}

				return solutionDataFile;
			}
		}

		public AnalysisGridPanel SolutionView()
		{
			{
				return solutionView;
			}
		}

		public void SolutionView(AnalysisGridPanel value)
		{
			{
				solutionView=value;
			}
		}

		/// <summary>
		/// Prefers the solution grid's DataSource over the field. It returns null when a grid
		/// exists but its DataSource is not a RulesCollection.
		/// </summary>
		internal TalreLio.CodeItRight.Sdk.Core.Collections.RulesCollection CurrentSolutionRules()
		{
			if(solutionView != null)
			{
				return solutionView.DataSource as TalreLio.CodeItRight.Sdk.Core.Collections.RulesCollection;
			}

			return solutionRules;
		}

		/// <summary>
		/// Same rule as CurrentSolutionRules, applied to the rules grid.
		/// </summary>
		public TalreLio.CodeItRight.Sdk.Core.Collections.RulesCollection RulesList
		{
			get
			{
				if(rulesView != null)
				{
					return rulesView.DataSource as TalreLio.CodeItRight.Sdk.Core.Collections.RulesCollection;
				}

				return rules;
			}
		}

		/// <summary>
		/// Binds the current rules immediately, so a view attached late shows what was collected
		/// before it existed.
		/// </summary>
		public void AttachRulesView(ExcludedViolationsLayout view)
		{
			rulesView=view;
			rulesView.SetViolations(rules);
		}

		public TalreLio.CodeItRight.Sdk.Core.Collections.RulesCollection ExcludedRules
		{
			get 
			{
				return excludedRules;
			}
			// Null values are ignored. Index 2 is the tab caption used for excluded rules
			// throughout this class.
			set 
			{ 
				TalreLio.CodeItRight.Sdk.Core.Collections.RulesCollection rc=value;
				if(rc!=null)
				{
					excludedRules=rc;
					excludedRulesView.SetViolations(excludedRules);
					UpdateStatus(2, excludedRules);
				}
			}
		}

		public void AttachExcludedRulesView(ExcludedRulesGrid view)
		{
			excludedRulesView=view;
			excludedRulesView.SetViolations(excludedRules);
		}

		public ICollection Projects
		{
			get
			{
				return projects;
			}
			set
			{
				// Any value that is not a ProjectCollection, including null, leaves the current
				// list and view unchanged. Index 4 is the projects caption.
				ProjectCollection pc=value as ProjectCollection;
				if(pc != null)
				{
					projects=pc;
					projectListView.SetViolations(projects);
					UpdateStatus(4, projects);
				}
			}
		}

		public ICollection Files
		{
			get
			{
				return files;
			}
			set
			{
				// Same pattern as Projects: only a FileCollection is accepted, and index 3 is the
				// files caption.
				FileCollection fc=value as FileCollection;
				if(fc != null) 
				{
					files=fc;
					fileListView.SetViolations(files);
					UpdateStatus(3, files);
				}
			}
		}

		public void AttachFileListView(ExcludedFilesGridLayout view)
		{
			fileListView=view;
			fileListView.SetViolations(files);
		}

		public void AttachProjectListView(ExcludedProjectsPane view)
		{
			projectListView=view;
			projectListView.SetViolations(projects);
		}

		public bool IsSolutionScope()
		{
			{
				return currentScope == ViewScope.Solution;
			}
		}

		public ViewScope CurrentScope()
		{
			{
				return currentScope;
			}
		}

		public void CurrentScope(ViewScope value)
		{
			{
				currentScope=value;
			}
		}

		public bool HasSelectedRows
		{
			get
			{
				RuleGridBase view = CurrentView();
				if(view != null)
				{
					return view.IsActiveRowSelectable();
				}
				return false;
			}
		}

		public bool HasChangedRows()
		{
			RuleGridBase view = CurrentView();
			if(view != null)
			{
				return view.HasActiveColumn();
			}
			return false;
		}

		/// <summary>
		/// Unlike CurrentSolutionRules, this returns null rather than the field when no solution
		/// grid is attached.
		/// </summary>
		public TalreLio.CodeItRight.Sdk.Core.Collections.RulesCollection SolutionRuleCollection()
		{
			{
				RuleGridBase view = SolutionView();
				if(view != null)
				{
					return view.DataSource as TalreLio.CodeItRight.Sdk.Core.Collections.RulesCollection;
				}
				return null;
			}
		}

		/// <summary>
		/// Uses the active row, not the selection. A row whose list object is not an IRule gives
		/// null.
		/// </summary>
		public IRule SelectedRule()
		{
			RuleGridBase view = CurrentView();
			if(view != null)
			{
				UltraGridRow row = view.ActiveRow;
				if(row != null)
				{
					return row.ListObject as IRule;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns a new collection on each call, empty when there is no view or selection. A
		/// selected row whose list object is not an IRule adds a null entry.
		/// </summary>
		public TalreLio.CodeItRight.Sdk.Core.Collections.RulesCollection SelectedRules()
		{
			{
				TalreLio.CodeItRight.Sdk.Core.Collections.RulesCollection selectedRules = new TalreLio.CodeItRight.Sdk.Core.Collections.RulesCollection();
				RuleGridBase view = CurrentView();
				if(view != null)
				{
					Selected selected = view.Selected;
					if(selected != null)
					{
						SelectedRowsCollection selectedRows = selected.Rows;
						if(selectedRows != null)
						{
							int count = selectedRows.Count;
							for(int i=0; i < count; i++)
							{
								UltraGridRow row = selectedRows[i];
								selectedRules.Add(row.ListObject as IRule);
							}
						}
					}
				}
				return selectedRules;
			}
		}

		/// <summary>
		/// Copies each selected FileItem into a new FileCollection. The Parse text becomes a bool,
		/// and only the exact text "Yes" gives true. Rows of other types are skipped.
		/// </summary>
		public FileCollection SelectedFiles()
		{
			{
				FileCollection selectedFiles = new FileCollection();
				RuleGridBase view = CurrentView();
				if(view != null)
				{
					Selected selected = view.Selected;
					if(selected != null)
					{
						SelectedRowsCollection selectedRows = selected.Rows;
						if(selectedRows != null)
						{
							int count = selectedRows.Count;
							for(int i=0; i < count; i++)
							{
								UltraGridRow row = selectedRows[i];
								FileCollection.FileItem item = row.ListObject as FileCollection.FileItem;
								if(item != null)
								{
									selectedFiles.Add(item.Project, item.FileName, item.Parse == "Yes", item.ExclusionNote);
								}
							}
						}
					}
				}
				return selectedFiles;
			}
		}

		/// <summary>
		/// Same copying as SelectedFiles, applied to ProjectItem rows.
		/// </summary>
		public ProjectCollection SelectedProjects()
		{
			{
				ProjectCollection selectedProjects = new ProjectCollection();
				RuleGridBase view = CurrentView();
				if(view != null)
				{
					Selected selected = view.Selected;
					if(selected != null)
					{
						SelectedRowsCollection selectedRows = selected.Rows;
						if(selectedRows != null)
						{
							int count = selectedRows.Count;
							for(int i=0; i < count; i++)
							{
								UltraGridRow row = selectedRows[i];
								ProjectCollection.ProjectItem item = row.ListObject as ProjectCollection.ProjectItem;
								if(item != null)
								{
									selectedProjects.Add(item.Project, item.Parse == "Yes", item.ExclusionNote);
								}
							}
						}
					}
				}
				return selectedProjects;
			}
		}

		public object SelectedItem
		{
			get
			{
				RuleGridBase view = CurrentView();
				if(view != null)
				{
					if(view.ActiveRow != null)
					{
						return view.ActiveRow.ListObject;
					}
				}
				return null;
			}
		}

		/// <summary>
		/// True only when the current view reports exactly one selected row. False when there is no
		/// current view.
		/// </summary>
		public bool CanCorrectSelected
		{
			get
			{
				RuleGridBase view = CurrentView();
				if(view != null)
				{
					return view.IsSingleRowSelected();
				}
				return false;
			}
		}

		public bool CanIgnoreSelected
		{
			get
			{
				RuleGridBase view = CurrentView();
				if(view != null)
				{
					return view.IsCellActionable();
				}
				return false;
			}
		}

		public bool SolutionHasItems
		{
			get
			{
				if(solutionView != null)
				{
					return solutionView.IsCorrectAllEnabled();
				}
				return false;
			}
		}

		public bool SolutionCanCorrect
		{
			get
			{
				if(solutionView != null)
				{
					return solutionView.IsCollapseAllEnabled();
				}
				return false;
			}
		}

		public bool SolutionCanExclude()
		{
			if(solutionView != null)
			{
				return solutionView.IsClearAllEnabled();
			}
			return false;
		}

		/// <summary>
		/// A plain flag: reading it has no side effects, and the class itself only writes it.
		/// </summary>
		public bool IsRefreshSuppressed
		{
			get
			{
				return isBusy;
			}
			set
			{
				isBusy=value;
			}
		}
		#endregion

		#region Public Methods

		/// <summary>
		/// This method and the group checks below each pass the group row to one solution-grid
		/// predicate. Without a solution grid they answer false.
		/// </summary>
		public bool CanCorrectGroup(UltraGridGroupByRow groupRow)
		{
			if(solutionView != null)
			{
				return solutionView.HasCorrectableChildRow(groupRow);
			}
			return false;
		}

		public bool CanExcludeGroup(UltraGridGroupByRow groupRow)
		{
			if(solutionView != null)
			{
				return solutionView.HasCorrectableRowInGroup(groupRow);
			}
			return false;
		}

		/// <summary>
		/// Hands the solution grid's selected rows to its own HasCorrectableSelection check. It
		/// answers false when there is no grid or no Selected object.
		/// </summary>
		public bool HasCorrectableSelection()
		{
			if(solutionView != null)
			{
				if(SolutionView() != null)
				{
					Selected selected = SolutionView().Selected;
					if(selected != null)
					{
						return solutionView.HasCorrectableSelection(selected.Rows);
					}
				}
			}
			return false;
		}

		public bool CanIgnoreGroup(UltraGridGroupByRow groupRow)
		{
			if(solutionView != null)
			{
				return solutionView.HasFixableChildRow(groupRow);
			}
			return false;
		}

		public bool HasIgnorableSelection()
		{
			if(solutionView != null)
			{
				if(SolutionView() != null)
				{
					Selected selected = SolutionView().Selected;
					if(selected != null)
					{
						return solutionView.HasFixableSelection(selected.Rows);
					}
				}
			}
			return false;
		}

		public bool CanUndoGroup(UltraGridGroupByRow groupRow)
		{
			if(solutionView != null)
			{
				return solutionView.HasFixableRowInGroup(groupRow);
			}
			return false;
		}

		public bool CanExpandGroup(UltraGridGroupByRow groupRow)
		{
			if(solutionView != null)
			{
				return solutionView.HasFixableChildRowWhenEnabled(groupRow);
			}
			return false;
		}

		public bool CanCollapseGroup(UltraGridGroupByRow groupRow)
		{
			if(solutionView != null)
			{
				return solutionView.HasFixableRowInGroupWhenEnabled(groupRow);
			}
			return false;
		}

		/// <summary>
		/// Gathers the filtered-in, non-group rows of the solution grid on the user-interface
		/// thread through UserInterfaceInvokerService. It then computes caption 0 by calling
		/// ShowStatus directly rather than through UpdateStatus. Results are read right after the
		/// invocation returns. With no grid or no rows, Results stays empty and the caption becomes
		/// empty text.
		/// </summary>
		public void RefreshViolations()
		{
			RuleCollector collector = new RuleCollector();
			collector.Results = new TalreLio.CodeItRight.Sdk.Core.Collections.RulesCollection();
			collector.SourceView = SolutionView();
			if (collector.SourceView != null)
			{
				if (collector.SourceView.Rows != null)
				{
					UserInterfaceInvokerService uis =
						(UserInterfaceInvokerService)ServiceManager.Services.GetService(
						typeof(UserInterfaceInvokerService));
					uis.InvokeOnUserInterface(new UserInvocationHandler(collector.CollectSelectedRules));
				}
			}
			ShowStatus(0, collector.Results);
		}

		/// <summary>
		/// Saves the layouts of the solution, rules, excluded-rules and file grids; the project
		/// list is not saved here. ReleaseResources calls this before disposing the panel.
		/// </summary>
		public void RefreshAllViews()
		{
			if(solutionView != null)
			{
				solutionView.SaveLayout();
			}
			if(rulesView != null)
			{
				rulesView.SaveLayout();
			}
			if(excludedRulesView != null)
			{
				excludedRulesView.SaveLayout();
			}
			if(fileListView != null)
			{
				fileListView.SaveLayout();
			}
		}

		public void RefreshSolutionView()
		{
			if(solutionView != null)
			{
				solutionView.ResetEditorState();
			}
		}

        /// <summary>
        /// Applies the same filter as the main SetRules path, but only returns the survivors: no
        /// view and no field is changed. matchedRules only gathers the rules-list entries that
        /// IsInGrid matched and is then discarded.
        /// </summary>
        public TalreLio.CodeItRight.Sdk.Core.Collections.RulesCollection FilterRules(TalreLio.CodeItRight.Sdk.Core.Collections.RulesCollection collection)
        {
            TalreLio.CodeItRight.Sdk.Core.Collections.RulesCollection returnValue = new TalreLio.CodeItRight.Sdk.Core.Collections.RulesCollection();
            if (collection != null)
            {
                TalreLio.CodeItRight.Sdk.Core.Collections.RulesCollection matchedRules =
                    new TalreLio.CodeItRight.Sdk.Core.Collections.RulesCollection();
                // The table comes from the current solution results, so user choices already made
                // there carry over to matching incoming rules.
                Hashtable ruleTable = BuildRuleTable(solutionRules);
                int count = collection.Count;
                for (int i = 0; i < count; i++)
                {
                    IRule thisRule = collection[i];
                    if (!IsInGrid(thisRule, matchedRules))
                    {
                        if (!IsInExcludedRuleList(thisRule))
                        {
                            if (!ContainsFile(thisRule))
                            {
                                ApplyDuplicateOptions(ruleTable, ref thisRule);
                                // ApplyDuplicateOptions changes the rule object in place and never
                                // reassigns its ref parameter, so this write stores the same
                                // reference back into the input.
                                collection[i] = thisRule;
                                returnValue.Add(thisRule);
                            }
                        }
                    }
                }
            }
            return returnValue;
        }

        public void SetRules(TalreLio.CodeItRight.Sdk.Core.Collections.RulesCollection collection)
        {
            SetRules(collection, false);
        }

        /// <summary>
        /// Adds edit points for one file to both the solution results and the rules list.
        /// ClearEditPoints removes them from the same two collections.
        /// </summary>
        public void CreateEditPoints(string file)
        {
            if (solutionRules != null)
            {
                solutionRules.CreateRuleEditPoints(file);
            }
            if (rules != null)
            {
                rules.CreateRuleEditPoints(file);
            }
        }

        public void ClearEditPoints()
        {
            if (solutionRules != null)
            {
                solutionRules.ClearRuleEditPoints();
            }
            if (rules != null)
            {
                rules.ClearRuleEditPoints();
            }
        }

        /// <summary>
        /// With changeToFileView the collection is shown as given, with no filtering. Otherwise it
        /// is filtered like FilterRules, and the filtered list replaces solutionRules. The rules,
        /// excluded-rules and file grids are then rebound. Edit points are cleared first so none
        /// point at rules about to be replaced. A null collection does nothing after that.
        /// </summary>
        public void SetRules(TalreLio.CodeItRight.Sdk.Core.Collections.RulesCollection collection, bool changeToFileView)
        {
            ClearEditPoints();
            if (collection != null)
            {
                if (changeToFileView)
                {
                    solutionRules = collection;
                    if (solutionView != null)
                    {
                        solutionView.SetViolations(solutionRules);
                    }
                }
                else
                {
                    IsRefreshSuppressed = true;
                    TalreLio.CodeItRight.Sdk.Core.Collections.RulesCollection newCollection =
                        new TalreLio.CodeItRight.Sdk.Core.Collections.RulesCollection();
                    TalreLio.CodeItRight.Sdk.Core.Collections.RulesCollection tempRulesCollection =
                        new TalreLio.CodeItRight.Sdk.Core.Collections.RulesCollection();
                    // Must be built before solutionRules is overwritten below. Otherwise the
                    // previous results' user options could not be copied onto the new ones.
                    Hashtable ruleTable = BuildRuleTable(solutionRules);
                    int count = collection.Count;
                    for (int i = 0; i < count; i++)
                    {
                        IRule thisRule = collection[i];
                        if (!IsInGrid(thisRule, tempRulesCollection))
                        {
                            if (!IsInExcludedRuleList(thisRule))
                            {
                                if (!ContainsFile(thisRule))
                                {
                                    ApplyDuplicateOptions(ruleTable, ref thisRule);
                                    collection[i] = thisRule;
                                    newCollection.Add(thisRule);
                                }
                            }
                        }
                    }
                    // newCollection is never null here. solutionRules is replaced only when a
                    // solution grid exists; without one, the old list is kept.
                    if (newCollection != null && solutionView != null)
                    {
                        solutionRules = newCollection;
                        solutionView.SetViolations(solutionRules);
                    }
                    if (rulesView != null)
                    {
                        rulesView.SetViolations(rules);
                    }
                    if (excludedRulesView != null)
                    {
                        excludedRulesView.SetViolations(excludedRules);
                    }
                    if (fileListView != null)
                    {
                        fileListView.SetViolations(files);
                    }
                }
                // Captions 0 to 4 are refreshed only with a solution grid, because ShowStatus
                // needs the panel above it.
                if (solutionView != null)
                {
                    RefreshViolations();
                    UpdateStatus(1, rules);
                    UpdateStatus(2, excludedRules);
                    UpdateStatus(3, files);
                    UpdateStatus(4, projects);
                }
            }
        }

		public void ClearPendingRules()
		{
			if(pendingRules != null)
			{
				pendingRules.Clear();
			}
		}

		/// <summary>
		/// A failure to add is logged through IHandledExceptionService and not rethrown.
		/// </summary>
		public void AddPendingRule(IRule rule)
		{
			if ( pendingRules != null )
			{
				try
				{
					pendingRules.Add(rule);
				}
				catch (Exception ex)
				{						
					IHandledExceptionService handledExceptionService=(IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
					handledExceptionService.LogExceptionHandler(ex);
				}
			}	
		}

		/// <summary>
		/// Swaps in the given collection by reference, so later changes made by the caller show in
		/// the rules list. Caption 1 is for the rules list.
		/// </summary>
		public void ReplaceRules(TalreLio.CodeItRight.Sdk.Core.Collections.RulesCollection collection)
		{
			if ( collection != null )
			{
				rules = collection;
				if ( rulesView != null )
				{
					rulesView.SetViolations(collection);
					IsRefreshSuppressed = true;
				}
				if ( solutionView != null )
				{
					UpdateStatus(1, rules);
				}
			}
		}

		/// <summary>
		/// Adds each rule whose ID is not yet in excludedRules. The check runs per item, so
		/// duplicates inside the input are also dropped. For example, input IDs 5, 5, 7 with an
		/// empty list add 5 and 7.
		/// </summary>
		public void AddExcludedRules(TalreLio.CodeItRight.Sdk.Core.Collections.RulesCollection collection)
		{
			if ( collection != null )
			{
				int count = collection.Count;
				for(int i=0; i < count; i++)
				{
					IRule rule = collection[i];
					if ( excludedRules != null )
					{
						if ( !IsInExcludedRuleList(rule) )
						{
							excludedRules.Add(rule);
						}
					}
				}
				if ( excludedRulesView != null )
				{
					excludedRulesView.SetViolations(excludedRules);
					IsRefreshSuppressed = true;
				}
				if ( solutionView != null )
				{
					UpdateStatus(2, excludedRules);
				}
			}
		}

		/// <summary>
		/// A null argument keeps the existing list, but the view is still rebound and the caption
		/// refreshed.
		/// </summary>
		public void SetProjects(ProjectCollection projectCollection)
		{
			if(projectCollection != null)
			{
				projects = projectCollection;
			}
			if ( projectListView != null )
			{
				projectListView.SetViolations(projects);
				IsRefreshSuppressed = true;
			}
			if ( solutionView != null )
			{
				UpdateStatus(4, projects);
			}
		}

		public void SetFiles(FileCollection fileCollection)
		{
			if(fileCollection != null)
			{
				files = fileCollection;
			}
			if ( fileListView != null )
			{
				fileListView.SetViolations(files);
				IsRefreshSuppressed = true;
			}
			if ( solutionView != null )
			{
				UpdateStatus(3, files);
			}
		}

		public void ResetSolutionView()
		{
			if(solutionView != null)
			{
				solutionView.RefreshView();
			}
		}

		public void NotifySolutionChanged()
		{
			if(solutionView != null)
			{
				solutionView.ComputeCorrectionState();
			}
		}

		public void ClearCurrentView()
		{
			if(CurrentView() != null)
			{
				CurrentView().RefreshGrid();
			}
		}

		public void SaveSolutionState()
		{
			if(solutionView != null)
			{
				solutionView.ApplySavedFilter();
			}
		}

		/// <summary>
		/// Called off the user-interface thread, it re-enters itself on that thread through Invoke
		/// and returns. Reading Handle forces the control's window handle to exist before the
		/// refresh runs.
		/// </summary>
		public void UpdateSolutionView()
		{
			if(solutionView != null)
			{
				if(solutionView.InvokeRequired)
				{
					solutionView.Invoke(new MethodInvoker(UpdateSolutionView));
					return;
				}
				IntPtr handle = solutionView.Handle;
				solutionView.RefreshOnUiThread();
			}
		}

		public void BeginSolutionUpdate()
		{
			if(solutionView != null)
			{
				solutionView.MarkSelectedRowsCorrectable();
			}
		}

		public void EndSolutionUpdate()
		{
			if(solutionView != null)
			{
				solutionView.MarkSelectedGroupRowsCorrectable();
			}
		}

		public void SortSolutionRules()
		{
			if(solutionView != null)
			{
				solutionView.ClearSelectedRowsCorrectable();
			}
		}

		public void ApplySolutionFilter()
		{
			if(solutionView != null)
			{
				solutionView.ClearSelectedGroupRowsCorrectable();
			}
		}

		/// <summary>
		/// Refreshes the layout first, then recounts the filtered rows for caption 0.
		/// </summary>
		public void ReloadSolutionRules()
		{
			if(solutionView != null)
			{
				solutionView.RefreshLayoutOnUiThread();
				RefreshViolations();
			}
		}

		/// <summary>
		/// DoEvents pumps pending messages before the wait cursor is shown. The finally block
		/// restores the default cursor even when adding throws. The solution grid drops its
		/// selected rows, and solutionRules is then re-read from the grid's DataSource.
		/// </summary>
		public void AddRules(TalreLio.CodeItRight.Sdk.Core.Collections.RulesCollection collection)
		{
			Application.DoEvents();
			try
			{
				SetPanelCursor(Cursors.WaitCursor);
				IsRefreshSuppressed = true;
				rules.AddRange(collection);
				if ( solutionView != null )
				{
					solutionView.RemoveSelectedRules();
					if ( rulesView != null )
					{
						rulesView.SetViolations(rules);
					}
					solutionRules = solutionView.DataSource as TalreLio.CodeItRight.Sdk.Core.Collections.RulesCollection;
				}
				UpdateStatus(1, rules);
				RefreshViolations();
				NotifySolutionChanged();
			}
			finally
			{
				SetPanelCursor(Cursors.Default);
			}
		}

		/// <summary>
		/// Unlike AddExcludedRules, this adds the rule without checking its ID against the list. It
		/// follows the same cursor, rebind and re-read sequence as AddRules.
		/// </summary>
		public void AddExcludedRule(IRule rule)
		{
			Application.DoEvents();
			try
			{
				SetPanelCursor(Cursors.WaitCursor);
				IsRefreshSuppressed = true;
				excludedRules.Add(rule);
				if ( solutionView != null )
				{
					solutionView.ReplaceRule(rule);
					if ( excludedRulesView != null )
					{
						excludedRulesView.SetViolations(excludedRules);
					}
					solutionRules = solutionView.DataSource as TalreLio.CodeItRight.Sdk.Core.Collections.RulesCollection;
				}
				UpdateStatus(2, excludedRules);
				RefreshViolations();
				NotifySolutionChanged();
			}
			finally
			{
				SetPanelCursor(Cursors.Default);
			}
		}

		/// <summary>
		/// ChoiceKind.Third renames the project entry and reloads the project and file lists;
		/// newName is used only here. ChoiceKind.Second purges every trace of oldName from the
		/// solution results, rules list, excluded projects and excluded files, refreshing each
		/// caption. Any other kind does nothing.
		/// </summary>
		public void OnProjectRenamed(string oldName, string newName, ChoiceKind kind)
		{
			if (kind == ChoiceKind.Third)
			{
				if (projects != null)
				{
					projects.Rename(oldName, newName, true);
				}
				if (projectListView != null)
				{
					ReloadRows(projectListView);
				}
				if (files != null)
				{
					files.Refresh();
				}
				if (fileListView != null)
				{
					ReloadRows(fileListView);
				}
			}
			else if (oldName != null && kind == ChoiceKind.Second)
			{
				if (solutionRules != null)
				{
					solutionRules.RemoveByProject(oldName);
				}
				if (solutionView != null)
				{
					solutionView.RemoveRulesForProject(oldName);
					ReloadRows(solutionView);
				}
				RefreshViolations();
				if (rules != null)
				{
					rules.RemoveByProject(oldName);
				}
				if (rulesView != null)
				{
					rulesView.RemoveRulesForProject(oldName);
					ReloadRows(rulesView);
				}
				UpdateStatus(1, rules);
				if (projects != null)
				{
					projects.Remove(oldName);
				}
				if (projectListView != null)
				{
					projectListView.RemoveProject(oldName);
					ReloadRows(projectListView);
				}
				UpdateStatus(4, projects);
				if (files != null)
				{
					files.RemoveByProject(oldName);
				}
				if (fileListView != null)
				{
					fileListView.RemoveProjectFiles(oldName);
					ReloadRows(fileListView);
				}
				UpdateStatus(3, files);
			}
		}

		/// <summary>
		/// Mirrors OnProjectRenamed for one file, keyed by oldName. A null oldName does nothing for
		/// either kind.
		/// </summary>
		public void OnFileRenamed(string oldName, string newName, ChoiceKind kind)
		{
			if (oldName != null)
			{
				if (kind == ChoiceKind.Third)
				{
					if (files != null)
					{
						files.Rename(oldName, newName);
					}
					if (fileListView != null)
					{
						ReloadRows(fileListView);
					}
				}
				else if (kind == ChoiceKind.Second)
				{
					if (solutionRules != null)
					{
						solutionRules.RemoveByFile(oldName);
					}
					if (solutionView != null)
					{
						solutionView.RemoveRulesForFile(oldName);
						ReloadRows(solutionView);
					}
					RefreshViolations();
					if (rules != null)
					{
						rules.RemoveByFile(oldName);
					}
					if (rulesView != null)
					{
						rulesView.RemoveRulesForFile(oldName);
						ReloadRows(rulesView);
					}
					UpdateStatus(1, rules);
					if (files != null)
					{
						files.Remove(oldName);
					}
					if (fileListView != null)
					{
						fileListView.RemoveSelectedFiles(oldName);
						ReloadRows(fileListView);
					}
					UpdateStatus(3, files);
				}
			}
		}

		/// <summary>
		/// For a rule with a non-empty file name, hands that name, the files collection and the
		/// note to the solution grid's CollectRulesForFile. It then rebinds the file list. Without
		/// a file name only the captions and change notification run. The rule must not be null.
		/// </summary>
		public void UpdateRuleNote(IRule rule, Note note)
		{
			Application.DoEvents();
			try
			{
				SetPanelCursor(Cursors.WaitCursor);
				IsRefreshSuppressed = true;
				if ( solutionView != null )
				{
					string fileName = rule.GetFullFileName();
					if ( fileName != null )
					{
						if ( fileName.Length > 0 )
						{
							solutionView.CollectRulesForFile(fileName, files, note);
							if ( fileListView != null )
							{
								fileListView.SetViolations(files);
							}
						}
					}
					solutionRules = solutionView.DataSource as TalreLio.CodeItRight.Sdk.Core.Collections.RulesCollection;
				}
				UpdateStatus(3, files);
				RefreshViolations();
				NotifySolutionChanged();
			}
			finally
			{
				SetPanelCursor(Cursors.Default);
			}
		}

		/// <summary>
		/// Acts only on a rule with a non-empty project name. It removes the project's rules from
		/// the solution grid and records the project with its parse flag set to true and the note.
		/// The project's files are queued with InstantReviewWorkersPool even when no solution grid
		/// exists.
		/// </summary>
		public void ExcludeProjectRule(IRule rule, Note note)
		{
			Application.DoEvents();
			try
			{
				SetPanelCursor(Cursors.WaitCursor);
				IsRefreshSuppressed = true;
				string projectName = rule.Project;
				if ( projectName != null )
				{
					if ( projectName.Length > 0 )
					{
						if ( solutionView != null )
						{
							solutionView.RemoveRulesForProject(projectName);
							solutionView.Rows.Refresh(RefreshRow.ReloadData, false);
							projects.Add(projectName, true, note);
							if ( projectListView != null )
							{
								projectListView.SetViolations(projects);
							}
							solutionRules = solutionView.DataSource as TalreLio.CodeItRight.Sdk.Core.Collections.RulesCollection;
						}
						InstantReviewWorkersPool.Instance.AddProjectFiles(projectName, false, true);
						UpdateStatus(4, projects);
						RefreshViolations();
						NotifySolutionChanged();
					}
				}
			}
			finally
			{
				SetPanelCursor(Cursors.Default);
			}
		}

		/// <summary>
		/// Undoes entries in the current scope. For each item it clears the ExclusionNote of IRule
		/// items, then removes the item from the scope's collection and view, and re-queues the
		/// affected files for review. In the Rules scope, a rule goes back into the solution grid
		/// only when its ID is not excluded and its file is not in the excluded-files list. The
		/// Projects and Files cases expect items of the matching item type.
		/// </summary>
		public void RemoveItems(object[] items)
		{
			Application.DoEvents();
			try
			{
				SetPanelCursor(Cursors.WaitCursor);
				IsRefreshSuppressed = true;
				TalreLio.CodeItRight.Sdk.Core.Collections.RulesCollection restoredRules = new TalreLio.CodeItRight.Sdk.Core.Collections.RulesCollection();
				int count = items.Length;
				for(int i=0; i < count; i++)
				{
					object item = items[i];
					IRule rule = item as IRule;
					if ( rule != null )
					{
						rule.ExclusionNote = null;
					}
					bool restore = true;
					switch(CurrentScope())
					{
						case ViewScope.Rules:
							// For example, a rule whose ID is in excludedRules is removed from the
							// rules list but not restored, because its exclusion still applies.
							if ( IsInExcludedRuleList(rule) )
							{
								restore = false;
								UpdateStatus(2, excludedRules);
								UpdateStatus(3, files);
								UpdateStatus(4, projects);
							}
							if ( restore )
							{
								if ( ContainsFile(rule) )
								{
									restore = false;
								}
							}
							if ( rule != null )
							{
								string fileName = rule.GetFullFileName();
								if ( fileName != null )
								{
									InstantReviewWorkersPool.Instance.AddFile(fileName, false, true);
								}
							}
							rules.Remove(rule);
							// Runs once per item, so the rules grid is asked to drop its selection
							// once for each removed rule.
							rulesView.RemoveSelectedRules2();
							if ( restore )
							{
								restoredRules.Add(rule);
							}
							UpdateStatus(1, rules);
							break;

						case ViewScope.ExcludedRules:
							excludedRules.Remove(rule);
							if ( excludedRulesView != null )
							{
								excludedRulesView.ReplaceRule(rule);
							}
							InstantReviewWorkersPool.Instance.AddOpenDocuments();
							UpdateStatus(2, excludedRules);
							UpdateStatus(3, files);
							UpdateStatus(4, projects);
							break;

						case ViewScope.Projects:
							ProjectCollection.ProjectItem projectItem = item as ProjectCollection.ProjectItem;
							if ( projectListView != null )
							{
								projectListView.RemoveProject(projectItem.Project);
							}
							string projectName = projectItem.Project;
							if ( projectName != null )
							{
								InstantReviewWorkersPool.Instance.AddProjectFiles(projectName, false, true);
								projects.Remove(projectName);
							}
							UpdateStatus(4, projects);
							break;

						case ViewScope.Files:
							FileCollection.FileItem fileItem = item as FileCollection.FileItem;
							if ( fileListView != null )
							{
								fileListView.RemoveSelectedFiles(fileItem.FileName);
							}
							string itemFileName = fileItem.FileName;
							if ( itemFileName != null )
							{
								InstantReviewWorkersPool.Instance.AddFile(itemFileName, false, true);
								files.Remove(itemFileName);
							}
							UpdateStatus(3, files);
							break;
					}
				}
				// A current view must exist here; the reload makes the grid show the collection
				// changes made above.
				CurrentView().Rows.Refresh(RefreshRow.ReloadData, false);
				CurrentView().RefreshGrid();
				if ( CurrentScope() == ViewScope.Rules )
				{
					rulesView.RefreshRows();
				}
				bool notify = true;
				// restoredRules is never null. So whenever a solution grid exists, AddRules runs
				// even with an empty list, and NotifySolutionChanged is skipped.
				if ( solutionView != null && restoredRules != null )
				{
					solutionView.AddRules(restoredRules);
					solutionRules = solutionView.DataSource as TalreLio.CodeItRight.Sdk.Core.Collections.RulesCollection;
					notify = false;
				}
				RefreshViolations();
				if ( notify )
				{
					NotifySolutionChanged();
				}
			}
			finally
			{
				SetPanelCursor(Cursors.Default);
			}
		}

		/// <summary>
		/// Sets Parse to "Yes" or "No" on each item of the current scope, then syncs the parser.
		/// Turning a project off removes each of its files from parse information; turning it on
		/// registers the project again. Files work the same way one by one. Scopes other than
		/// Projects and Files change nothing.
		/// </summary>
		public void SetItemsParse(object[] items, bool parse)
		{
			Application.DoEvents();
			try
			{
				SetPanelCursor(Cursors.WaitCursor);
				IProjectService projectService=(IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
				IParserService parserService=(IParserService)ServiceManager.Services.GetService(typeof(IParserService));
				// solution stays null unless both services exist, so project-level parser work is
				// skipped when either is missing.
				ISolution solution = null;
				if ( parserService != null && projectService != null )
				{
					solution = projectService.CurrentOpenSolution;
				}
				int count = items.Length;
				for(int i=0; i < count; i++)
				{
					object item = items[i];
					switch(CurrentScope())
					{
						case ViewScope.Projects:
							ProjectCollection.ProjectItem projectItem = item as ProjectCollection.ProjectItem;
							if ( projectItem != null )
							{
								projectItem.Parse = parse ? "Yes" : "No";
								CurrentView().Rows.Refresh(RefreshRow.ReloadData, false);
								if ( solution != null )
								{
									IProject project = solution.GetProjectByProjectName(projectItem.Project);
									if ( project != null )
									{
										if ( !parse )
										{
											ProjectFileListDictionary projectFiles = project.ProjectFiles;
											if ( projectFiles != null )
											{
												int fileCount = projectFiles.Count;
												for(int j=0; j < fileCount; j++)
												{
													IProjectFile projectFile = projectFiles[j];
													if ( projectFile != null )
													{
														parserService.RemoveProjectFileFromParseInformation(projectFile);
													}
												}
											}
										}
										else
										{
											ProjectEntryRegistrar.RegisterProject(project, false);
										}
									}
								}
							}
							break;

						case ViewScope.Files:
							FileCollection.FileItem fileItem = item as FileCollection.FileItem;
							if ( fileItem != null )
							{
								fileItem.Parse = parse ? "Yes" : "No";
								CurrentView().Rows.Refresh(RefreshRow.ReloadData, false);
								if ( parserService != null && projectService != null )
								{
									IProjectFile itemFile = projectService.GetProjectFileByFileName(fileItem.Project, fileItem.FileName);
									if ( itemFile != null )
									{
										if ( !parse )
										{
											parserService.RemoveProjectFileFromParseInformation(itemFile);
										}
										else
										{
											ProjectEntryRegistrar.RegisterProjectFile(itemFile);
										}
									}
								}
							}
							break;
					}
				}
			}
			finally
			{
				SetPanelCursor(Cursors.Default);
			}
		}

		/// <summary>
		/// This and the next five commands each forward to one method of the current view:
		/// ToggleSeverityFilter, SortAscending, SortDescending, AttachSeverityColumn, ExportToExcel
		/// and AttachHandleWindow. Nothing happens without a current view.
		/// </summary>
		public void ExpandAll()
		{
			RuleGridBase view = CurrentView();
			if(view != null)
			{
				view.ToggleSeverityFilter();
			}
		}

		public void CollapseAll()
		{
			RuleGridBase view = CurrentView();
			if(view != null)
			{
				view.SortAscending();
			}
		}

		public void SelectAll()
		{
			RuleGridBase view = CurrentView();
			if(view != null)
			{
				view.SortDescending();
			}
		}

		public void CopySelection()
		{
			RuleGridBase view = CurrentView();
			if(view != null)
			{
				view.AttachSeverityColumn();
			}
		}

		public void FilterRows(string filter)
		{
			RuleGridBase view = CurrentView();
			if(view != null)
			{
				view.ExportToExcel(filter);
			}
		}

		public void ClearFilter()
		{
			RuleGridBase view = CurrentView();
			if(view != null)
			{
				view.AttachHandleWindow();
			}
		}

		/// <summary>
		/// Looks the project up by Name in the excluded projects; project must not be null.
		/// </summary>
		public bool ContainsProject(IProject project)
		{
			if(projects != null)
			{
				if(projects.ContainsKey(project.Name))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Looks the file up by FullName in the excluded files; file must not be null.
		/// </summary>
		public bool ContainsFile(IProjectFile file)
		{
			if(files != null)
			{
				if(files.ContainsKey(file.FullName))
				{
					return true;
				}
			}
			return false;
		}

		public void ClearSolutionRules()
		{
			if(SolutionView() != null)
			{
				SolutionView().ResetState();
			}
		}

		internal void SetSolutionFilter(string fileName)
		{
			if(SolutionView() != null)
			{
				SolutionView().SelectRowForFile(fileName);
			}
		}

		/// <summary>
		/// Finds the AnalyzeFilesPanel three parents above the solution grid. The panel's parent
		/// must be a CrdataEditorPane for the cast, and it supplies the file path. Layouts are
		/// saved before the panel is disposed, and then the window frame for that path is closed.
		/// Finally the solution, rules, excluded-rules and file grids are disposed and their fields
		/// set to null; the project list view is not disposed here.
		/// </summary>
		public void ReleaseResources()
		{
			if(solutionView != null)
			{
				if(solutionView.Parent != null)
				{
					if(solutionView.Parent.Parent != null)
					{
						AnalyzeFilesPanel panel = solutionView.Parent.Parent.Parent as AnalyzeFilesPanel;
						if(panel != null)
						{
							string filePath = "";
							if(panel.Parent != null)
							{
								object editorPane = panel.Parent;
								filePath = ((CrdataEditorPane)editorPane).GetFilePath();
							}
							RefreshAllViews();
							panel.Dispose();
							if(filePath != null)
							{
								if(filePath.Length > 0)
								{
									IVsWindowFrame windowFrame = ShowAnalysisWindowCommand.OpenWindowFrame(filePath);
									if(windowFrame != null)
									{
										windowFrame.CloseFrame(0x10100u);
									}
									else
									{
										// Only logged: the views below are still disposed when no
										// frame is found.
										UnhandledExceptionManager.LogHandler("ViolationViewGridService, Dispose: windowFrame is Null");
									}
								}
							}
						}
					}
				}
				if(solutionView != null)
				{
					solutionView.Dispose();
					solutionView = null;
				}
			}
			if(rulesView != null)
			{
				rulesView.Dispose();
				rulesView = null;
			}
			if(excludedRulesView != null)
			{
				excludedRulesView.Dispose();
				excludedRulesView = null;
			}
			if(fileListView != null)
			{
				fileListView.Dispose();
				fileListView = null;
			}
		}

		/// <summary>
		/// Runs only when the "LogDetails" property equals "advanced". It writes two timestamped
		/// dumps next to the main log file. DataSourceDump.log lists each rule in the grid's
		/// DataSource as tab-separated name, line, type and title, then its correction options each
		/// followed by ';'. ViolationGridDump.log lists the same columns read from the grid's
		/// non-group rows. A row that throws is logged, and the text already appended for it stays
		/// in the dump.
		/// </summary>
		public void DumpRulesToLog()
		{	
			IPropertyService propertyService=(IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
			string logDetailPreferenceSetting= propertyService.GetProperty("LogDetails", "");
			if(logDetailPreferenceSetting != "advanced")
			{
				return;
			}
			if(SolutionView() != null)
			{
				TalreLio.CodeItRight.Sdk.Core.Collections.RulesCollection rulesCollection =
					SolutionView().DataSource as TalreLio.CodeItRight.Sdk.Core.Collections.RulesCollection;
				if(rulesCollection != null)
				{

					// An empty DataSource writes no DataSourceDump.log, but the row dump below
					// still runs.
					int highestRulesTotal=rulesCollection.Count;
					
					if(highestRulesTotal > 0)
					{
                        StringBuilder sb = new StringBuilder();
						sb.Append(Environment.NewLine + DateTime.Now.ToString() + Environment.NewLine);
						for(int i=0; i < highestRulesTotal;i++)
						{
							IRule rule=rulesCollection[i];
							try
							{
								sb.Append(rule.ItemFullyQualifiedName);
								sb.Append('\t');
								sb.Append(rule.LineNumber);
								sb.Append('\t');
								sb.Append(rule.ItemType);
								sb.Append('\t');
								sb.Append(rule.Title);
								sb.Append('\t');
								string[] autoCorrectionPossibilities=rule.AutoCorrectionOptions;
								if(autoCorrectionPossibilities != null)
								{
									int cnt=autoCorrectionPossibilities.Length;
									for(int j=0; j < cnt; j++)
									{
										sb.Append(autoCorrectionPossibilities[j]);
										sb.Append(';');
									}
								}
								sb.Append(Environment.NewLine);
							}
							catch(Exception e)
							{
								UnhandledExceptionManager.LogExceptionHandler(e);
							}
						}

                        UnhandledExceptionManager.LogHandler(sb.ToString(), Path.Combine(Path.GetDirectoryName(UnhandledExceptionManager.LogFileName), "DataSourceDump.log"));
					}
				}
				
				
				if(SolutionView().Rows!=null)
				{
					UltraGridRow[] ugrs=SolutionView().Rows.GetAllNonGroupByRows();
					if(ugrs != null)
					{
						int count=ugrs.Length;
						if(count > 0)
						{
                            StringBuilder sb = new StringBuilder();
							sb.Append(Environment.NewLine + DateTime.Now.ToString() + Environment.NewLine);
							for(int i=0; i < count;i++)
							{
								UltraGridRow ugr=ugrs[i];
								try
								{									
									if(ugr.Cells["ItemName"] != null)
									{
										if(ugr.Cells["ItemName"].Value != null)
										{
											sb.Append(ugr.Cells["ItemName"].Value.ToString());
											sb.Append('\t');
										}
									}

									if(ugr.Cells["LineNumber"] != null)
									{
										if(ugr.Cells["LineNumber"].Value != null)
										{
											sb.Append(ugr.Cells["LineNumber"].Value.ToString());
											sb.Append('\t');
										}
									}

									if(ugr.Cells["ItemType"] != null)
									{
										if(ugr.Cells["ItemType"].Value != null)
										{
											sb.Append(ugr.Cells["ItemType"].Value.ToString());
											sb.Append('\t');
										}
									}

									if(ugr.Cells["Title"] != null)
									{
										if(ugr.Cells["Title"].Value != null)
										{
											sb.Append(ugr.Cells["Title"].Value.ToString());
											sb.Append('\t');
										}
									}
									
									
									// The correction column's value list gives the option texts
									// exactly as the grid displays them.
									if(ugr.Cells["SelectedCorrectionIndex"] != null)
									{
										if(ugr.Cells["SelectedCorrectionIndex"].ValueList != null)
										{
											Infragistics.Win.ValueList vl=ugr.Cells["SelectedCorrectionIndex"].ValueList as Infragistics.Win.ValueList;
											if(vl != null)
											{
												if(vl.ValueListItems != null)
												{
													int vlCount=vl.ValueListItems.Count;
													for(int j=0; j < vlCount;j++)
													{
														sb.Append(vl.ValueListItems[j].DisplayText);
														sb.Append(';');
													}
												}
											}
										}
									}

									sb.Append(Environment.NewLine);
								}
								catch(Exception e)
								{
									UnhandledExceptionManager.LogExceptionHandler(e);
								}
							}

                            UnhandledExceptionManager.LogHandler(sb.ToString(), Path.Combine(Path.GetDirectoryName(UnhandledExceptionManager.LogFileName), "ViolationGridDump.log"));
							
						}
					}
				}
				
			}			
		}
		#endregion

		#region Service Methods

		/// <summary>
		/// Subscribes to solution open and close. UnloadService removes the same handlers, which
		/// works because delegates with the same target and method compare equal.
		/// </summary>
		public override void InitializeService()
		{
			VsProjectService projectService=(VsProjectService)ServiceManager.Services.GetService(typeof(VsProjectService));
			if(projectService != null)
			{
				projectService.SolutionOpened		+= new SolutionEventHandler(OnSolutionOpened);
				projectService.SolutionClosed		+= new SolutionEventHandler(OnSolutionClosed);
			}
		}
		
		public override void UnloadService()
		{
			// Views are released before the handlers are removed, so a close event cannot arrive
			// for views being disposed.
			ReleaseResources();

			VsProjectService projectService=(VsProjectService)ServiceManager.Services.GetService(typeof(VsProjectService));
			if(projectService != null)
			{
				projectService.SolutionOpened		-= new SolutionEventHandler(OnSolutionOpened);
				projectService.SolutionClosed		-= new SolutionEventHandler(OnSolutionClosed);
			}
		}

        /// <summary>
        /// Clears the rule, excluded-rule and file collections in place, so the grids bound to them
        /// stay bound. The projects list is replaced with a new instance and rebound instead. It
        /// then reads the stored report profile name and built-in flag from PageCacheLoader and may
        /// switch the current profile. Any exception there is logged, not rethrown.
        /// </summary>
        private void OnSolutionOpened(object sender, SolutionEventArgs e)
        {
            if (solutionRules != null)
            {
                solutionRules.Clear();
            }

            if (rules != null)
            {
                rules.Clear();
            }

            if (excludedRules != null)
            {
                excludedRules.Clear();
            }

            if (files != null)
            {
                files.Clear();
            }

            projects = new ProjectCollection();
            if (projectListView != null)
            {
                projectListView.SetViolations(projects);
            }

            isDataLoaded = false;
            solutionDataFile = null;

            try
            {
                PageCacheLoader pageCacheLoader =
                    (PageCacheLoader)ServiceManager.Services.GetService(typeof(PageCacheLoader));
                if (pageCacheLoader != null)
                {
                    bool currentProfileBuiltIn;
                    string currentProfileDirFileName =
                        pageCacheLoader.ReadReportProfile(out currentProfileBuiltIn);
                    if (currentProfileDirFileName != null)
                    {
                        ProfileService profileService =
                            (ProfileService)
                            ServiceManager.Services.GetService(typeof(ProfileService));
                        TalreLio.CodeItRight.RulesEngine.RulesProfile rulesProfile = profileService.Profiles[currentProfileDirFileName];
                        if (rulesProfile != null)
                        {
                            // A profile found by name whose built-in flag differs from the stored
                            // one is made current by name, and the method ends.
                            if (rulesProfile.IsBuiltInProfile != currentProfileBuiltIn)
                            {
                                profileService.SetCurrentProfile(currentProfileDirFileName);
                                return;
                            }
                        }
                        // Otherwise the first profile whose built-in flag differs from the stored
                        // one and whose Name matches case-insensitively is made current by index.
                        for (int i = 0; i < profileService.Profiles.Count; i++)
                        {
                            rulesProfile = profileService.Profiles[i];
                            if (rulesProfile != null)
                            {
                                if (rulesProfile.IsBuiltInProfile != currentProfileBuiltIn)
                                {
                                    if (
                                        String.Compare(rulesProfile.Name, currentProfileDirFileName,
                                                       StringComparison.CurrentCultureIgnoreCase) == 0)
                                    {
                                        profileService.SetCurrentProfile(i);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.LogExceptionHandler("ViolationViewGridService->OnSolutionOpened: ", ex);
            }
        }

		/// <summary>
		/// Disposes the views first, then empties the collections. The projects list is left as it
		/// is; OnSolutionOpened replaces it.
		/// </summary>
		private void OnSolutionClosed(object sender, SolutionEventArgs e)
		{
			ReleaseResources();

            if (solutionRules != null)
			{
				solutionRules.Clear();
			}

            if (rules != null)
            {
                rules.Clear();
            }

            if (excludedRules != null)
            {
                excludedRules.Clear();
            }

			if(files != null)
			{
				files.Clear();
			}
			
			isDataLoaded=false;
			solutionDataFile=null;
		}
		#endregion

		#region private methods

		/// <summary>
		/// With a solution grid attached, its third ancestor must be an AnalyzeFilesPanel, since
		/// the cursor is set without a null check.
		/// </summary>
		private void SetPanelCursor(Cursor cursor)
		{
			if(solutionView != null)
			{
				AnalyzeFilesPanel panel = solutionView.Parent.Parent.Parent as AnalyzeFilesPanel;
				panel.Cursor = cursor;
			}
		}

		private static void ReloadRows(RuleGridBase view)
		{
			if(view.Rows != null)
			{
				view.Rows.Refresh(RefreshRow.ReloadData, false);
			}
		}

		/// <summary>
		/// Compares against the rules list, not matchedRules. Name and category lengths are
		/// compared before the ordinal string compare as a cheap early reject. Elements must both
		/// be IComparable and compare equal; a null element never matches. The first match is
		/// appended to matchedRules and ends the scan.
		/// </summary>
		private bool IsInGrid(IRule rule, TalreLio.CodeItRight.Sdk.Core.Collections.RulesCollection matchedRules)
		{
			int count = rules.Count;
			for(int i=0; i < count;i++)
			{
				IRule r = rules[i];
				if(rule.Name.Length == r.Name.Length)
				{
					if(string.Compare(rule.Name, r.Name, StringComparison.Ordinal)==0)
					{
						if(rule.Category.Length == r.Category.Length)
						{
							if(string.Compare(rule.Category, r.Category, StringComparison.Ordinal)==0)
							{
								IComparable thisRuleElement=rule.Element as IComparable;
								IComparable libraryRuleElement=r.Element as IComparable;
								if(thisRuleElement != null && libraryRuleElement != null)
								{
									if(thisRuleElement.CompareTo(libraryRuleElement)==0)
									{
										matchedRules.Add(r);
										return true;
									}
								}								
							}
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// A linear scan by ID, so for n excluded rules each call costs up to n comparisons. It is
		/// public and also used by the add paths.
		/// </summary>
		public bool IsInExcludedRuleList(IRule rule)
		{
			int count = excludedRules.Count;
			for(int i=0; i < count;i++)
			{
				IRule r = excludedRules[i];
				if(rule.ID == r.ID)
				{
					return true; 
				}				
			}
			return false;
		}

		/// <summary>
		/// A null rule, missing file list or null file name all count as not excluded.
		/// </summary>
		private bool ContainsFile(IRule rule)
		{
			if(null != rule)
			{
				if(files != null)
				{
					string fullFileName = rule.GetFullFileName();
					if(fullFileName != null)
					{
						if(files.ContainsKey(fullFileName))
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// The key must be built exactly as BuildRuleTable builds it. For example, rule "R1" in
		/// "a.cs" on element "N.C.M" gives "R1.a.cs.N.C.M", and a null File gives "R1..N.C.M".
		/// Inside the bucket, the first entry with the same name, category and equal element
		/// decides the result. User options, selected correction index and CanCorrect are copied
		/// from it, unless a spelling word differs or the rule is pending.
		/// </summary>
		private bool ApplyDuplicateOptions(Hashtable ruleTable, ref IRule newRule)
		{
			string key = newRule.Name + ".";
			string fileName = ((newRule.File == null) ? String.Empty: newRule.File);
			key = key + fileName;
			ICodeElementInfo codeElementInfo = newRule.Element as ICodeElementInfo;
			if ( codeElementInfo != null )
				if ( codeElementInfo.FullyQualifiedName != null )
					key += "." + codeElementInfo.FullyQualifiedName;
			TalreLio.CodeItRight.Sdk.Core.Collections.RulesCollection r = 
				ruleTable[key] as TalreLio.CodeItRight.Sdk.Core.Collections.RulesCollection;
			if(r != null)
			{
				for(int i=0; i < r.Count;i++)
				{
					IRule er = r[i];
					if(newRule.Name == er.Name)
					{
						if(newRule.Category == er.Category)
						{
							IComparable newRuleElement=newRule.Element;
							IComparable oldRuleElement=er.Element;
							if(newRuleElement != null && oldRuleElement != null)
							{
								if(newRuleElement.CompareTo(oldRuleElement)==0)
								{									
									string thisUserOption=String.Empty;
									string oldUserOption=String.Empty;

									// Spelling rules on the same element are kept apart by their
									// misspelled word. When both words are non-empty and differ,
									// no options are copied.
									if(HasCategory(newRule.Category, "Spelling"))
									{
										thisUserOption=GetIncorrectWord(newRule);
										oldUserOption=GetIncorrectWord(er);

										if(thisUserOption != null)
										{
											if(thisUserOption.Length > 0 && oldUserOption != null)
											{
												if(oldUserOption.Length > 0)
												{

													if(thisUserOption != oldUserOption)
													{														
														return false;
													}
												}
											}
										}
									}

									if(IsPendingRule(newRule))
									{
										return false;
									}
									StringCollection userOptions=er.GetUserOptions();
									newRule.SetUserOptions(userOptions, er.SelectedCorrectionIndex, er.CanCorrect);
									
									return true;
								}
							}
						}
					}
				}
			}
			return false; 
		}

		/// <summary>
		/// Without ';', the whole category must equal the target, ignoring case. With ';', a
		/// case-sensitive substring search is used. So "spelling" matches "Spelling" and
		/// "Naming;Spelling" matches, but "Naming;spelling" does not.
		/// </summary>
		private static bool HasCategory(string ruleCategory, string category)
		{
			if(ruleCategory != null)
			{
				if(ruleCategory.IndexOf(';') < 0)
				{
					return ruleCategory.Equals(category,StringComparison.OrdinalIgnoreCase);
				}
                else
                {
                    return ruleCategory.IndexOf(category) >= 0;
                }
			}
			return false;
		}

		/// <summary>
		/// Uses the same name, category and element match as ApplyDuplicateOptions. The first
		/// matching pending spelling rule with a different word returns false at once, and later
		/// entries are not checked.
		/// </summary>
		private bool IsPendingRule(IRule newRule)
		{
			if(pendingRules!=null)
			{
				int count = pendingRules.Count;
				for(int i=0; i < count;i++)
				{
					IRule lr = pendingRules[i];
					if(newRule.Name == lr.Name)
					{
						if(newRule.Category == lr.Category)
						{
							IComparable newRuleElement=newRule.Element;
							IComparable libraryRuleElement=lr.Element;
							if(newRuleElement != null && libraryRuleElement != null)
							{
								if(newRuleElement.CompareTo(libraryRuleElement)==0)
								{
									if(HasCategory(newRule.Category, "Spelling"))
									{
										string thisUserOption=GetIncorrectWord(newRule);
										string oldUserOption=GetIncorrectWord(lr);
										if(thisUserOption != null)
										{
											if(thisUserOption.Length > 0 && oldUserOption != null)
											{
												if(oldUserOption.Length > 0)
												{

													if(thisUserOption != oldUserOption)
													{														
														return false;
													}
												}
											}
										}
									}
									return true;
								}
							}
						}
					}
				}
			}
			return false;
		}
		
		/// <summary>
		/// Reads the non-public instance field "_invalidWord" from the rule's runtime type by
		/// reflection. It returns empty text when the field holds null or the lookup throws, and a
		/// throw is also logged.
		/// </summary>
		private string GetIncorrectWord(IRule rule)
		{
			try
			{
				Type ruleType = rule.GetType();
				if(ruleType != null)
				{
					object invalidWord = ruleType.InvokeMember("_invalidWord",(System.Reflection.BindingFlags.GetField | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic),null,rule,null);

					if (invalidWord != null )
					{
						return invalidWord.ToString();
					}
				}
			}
			catch (Exception e)
			{
				IHandledExceptionService es=(IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
				es.LogExceptionHandler(e);
			}	
			return string.Empty;
		}

		/// <summary>
		/// BeginInvoke runs ShowStatus on a thread-pool thread and returns immediately; the result
		/// is not waited on. Callers therefore continue before the caption changes.
		/// </summary>
		private void UpdateStatus(int index, ICollection items)
		{
			StatusUpdateHandler hd = new StatusUpdateHandler(ShowStatus);
			IAsyncResult ars = hd.BeginInvoke(index, items, null, null);
		}

        /// <summary>
        /// Index 0 expects a RulesCollection and counts its non-null rules that can be corrected.
        /// For example, 10 rules with 4 correctable show "4 of 10" when AllowBatchCorrectionAction
        /// is on, else "10", and empty text when there are none. Other indexes show the item count,
        /// or empty text for zero, and items must not be null. Nothing is shown without a panel.
        /// </summary>
        private void ShowStatus(int index, ICollection items)
        {
            string statusBar = String.Empty;

            if (index == 0)
            {
                TalreLio.CodeItRight.Sdk.Core.Collections.RulesCollection ruleCollection =
                    (TalreLio.CodeItRight.Sdk.Core.Collections.RulesCollection)items;

                int canCorrect = 0;
                int total = 0;

                if (ruleCollection != null)
                {
                    total = ruleCollection.Count;
                    for (int i = 0; i < total; i++)
                    {
                        IRule rule = ruleCollection[i];
                        if (rule != null)
                        {
                            if (ruleCollection[i].CanCorrect)
                            {
                                canCorrect++;
                            }
                        }
                    }
                }

                if (total > 0)
                {
                    IPropertyService ps =
                        (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
                    if (ps.GetProperty("AllowBatchCorrectionAction", false))
                    {
                        statusBar = canCorrect.ToString() + " of " + total.ToString();
                    }
                    else
                    {
                        statusBar = total.ToString();
                    }
                }
            }
            else if (items.Count != 0)
            {
                int itemsCount = items.Count;
                statusBar = itemsCount.ToString();
            }

            if (solutionView != null)
            {
                AnalyzeFilesPanel panel = solutionView.Parent.Parent.Parent as AnalyzeFilesPanel;
                if (panel != null)
                {
                    panel.SetTabCaption(index, statusBar);
                }
            }
        }

		/// <summary>
		/// Groups rules into buckets under the key Name + "." + File, plus "." + fully qualified
		/// name when the element provides one. Rules sharing a key land in one bucket in input
		/// order, for ApplyDuplicateOptions to search.
		/// </summary>
		private static Hashtable BuildRuleTable(TalreLio.CodeItRight.Sdk.Core.Collections.RulesCollection collection)
		{
			Hashtable ruleTable = new Hashtable();
			int count= collection.Count;
			for(int i=0;i < count; i++)
			{		
				IRule rule=collection[i];
				string key=rule.Name + "." + Convert.ToString( rule.File == null? string.Empty : rule.File);
				ICodeElementInfo codeElementInfo = rule.Element as ICodeElementInfo;
				if ( codeElementInfo != null )
					if ( codeElementInfo.FullyQualifiedName != null )
						key += "." + codeElementInfo.FullyQualifiedName;
				TalreLio.CodeItRight.Sdk.Core.Collections.RulesCollection r = 
					ruleTable[key] as TalreLio.CodeItRight.Sdk.Core.Collections.RulesCollection;
				if(r != null)
				{
					r.Add(rule);
				}
				else
				{	 		
					r=new TalreLio.CodeItRight.Sdk.Core.Collections.RulesCollection();
					r.Add(rule);
					ruleTable.Add(key,r);
				}
			}
			return ruleTable;
		}
		#endregion

		#region Nested Types

		/// <summary>
		/// Carries the source grid and the output collection into the parameterless handler run on
		/// the user-interface thread. A row whose list object is not an IRule adds a null, and any
		/// exception is logged, leaving the rows gathered so far.
		/// </summary>
		private sealed class RuleCollector
		{
			public TalreLio.CodeItRight.Sdk.Core.Collections.RulesCollection Results;
			public RuleGridBase SourceView;

			public void CollectSelectedRules()
			{
				try
				{
					UltraGridRow[] rows = SourceView.Rows.GetFilteredInNonGroupByRows();
					if (rows != null)
					{
						int count = rows.Length;
						for (int i = 0; i < count; i++)
						{
							UltraGridRow row = rows[i];
							Results.Add(row.ListObject as IRule);
						}
					}
				}
				catch (Exception e)
				{
					UnhandledExceptionManager.LogExceptionHandler(e);
				}
			}
		}

		/// <summary>
		/// The signature lets UpdateStatus call ShowStatus asynchronously through BeginInvoke.
		/// </summary>
		private delegate void StatusUpdateHandler(int index, ICollection rules);

		/// <summary>
		/// Solution is first and therefore the default value of currentScope.
		/// </summary>
		public enum ViewScope
		{
			Solution,
			Rules,
			ExcludedRules,
			Files,
			Projects
		}

		#endregion
	}
}
