/*
 * Queues files for instant review and runs rule analysis on each one, skipping files whose text
 * has not changed since it was last processed. AddFile, AddProjectFiles, AddOpenDocuments and
 * EnqueueRegions put FileAnalyzer entries on a linked list. ProcessQueue drains that list from its
 * head. For each entry it hashes the file text in the shared buffer and compares the result with
 * the hash stored in _fileWorkers. The rule services are built lazily on the first analysis and
 * unloaded by Shutdown. The queue and the hash table each have their own lock, and Stop makes
 * AddFile, EnqueueRegions and ProcessQueue return early.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Text;

using TalreLio.Core.Services;
using TalreLio.Core.ExceptionHandling;

using TalreLio.CodeItRight.RulesEngine.Services;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Reflection;

using TalreLio.CodeObjectModel.Reflection;

namespace Analysis
{
	internal sealed class InstantReviewWorkersPool
	{
		#region static
		/// <summary>
		/// The first read of Instance creates the pool. Shutdown nulls this field, so the next read
		/// builds a fresh pool whose _exited is false again.
		/// </summary>
		private static InstantReviewWorkersPool _instance = null;
		public static InstantReviewWorkersPool Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new InstantReviewWorkersPool();
				}
				return _instance;
			}
		}
		#endregion

		/// <summary>
		/// Shared 1 MB buffer reused for every file's text; readers fill it under its lock.
		/// </summary>
		private static StringBuilder s_sbSource = new StringBuilder(1048576);

		/// <summary>
		/// Set only by Stop and never cleared here. Only a new instance created after Shutdown
		/// starts unstopped.
		/// </summary>
		private bool _exited = false;
		/// <summary>
		/// Stops ProcessQueue from running twice at once. It is set inside the try and cleared in
		/// the finally, so an exception cannot leave it stuck at true.
		/// </summary>
		private bool _isRunning = false;

		private RuleService _ruleRuntime = null;
		private AnalyzeService _ruleSchedulingSink = null;

		/// <summary>
		/// Holds the text hash of each project file at the time it was last processed. A file with
		/// no entry, or whose new hash differs from its entry, is analyzed.
		/// </summary>
		IDictionary<IProjectFile, long> _fileWorkers = new Dictionary<IProjectFile, long>();

		/// <summary>
		/// Pending work. Entries added with AddFirst are taken before all the others, because
		/// ProcessQueue always reads the head.
		/// </summary>
		LinkedList<FileAnalyzer> _instantReviewWorkers = new LinkedList<FileAnalyzer>();

		public InstantReviewWorkersPool()
		{
		}

		/// <summary>
		/// Stops the current pool, unloads each service under that service's own lock, then nulls
		/// the shared instance so Instance builds a new pool.
		/// </summary>
		public void Shutdown()
		{
			if (_instance != null)
			{
				lock (_instance)
				{
					if (_instance != null)
					{
						_instance.Stop();
					}
					if (_ruleRuntime != null)
					{
						lock (_ruleRuntime)
						{
							_ruleRuntime.UnloadService();
							_ruleRuntime = null;
						}
					}
					if (_ruleSchedulingSink != null)
					{
						lock (_ruleSchedulingSink)
						{
							_ruleSchedulingSink.UnloadService();
							_ruleSchedulingSink = null;
						}
					}
					_instance = null;
				}
			}
		}

		public bool IsRunning
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				return _isRunning;
			}
		}

		public bool IsStopped
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				return _exited;
			}
		}

		/// <summary>
		/// Only _ruleSchedulingSink is tested, so both services are rebuilt together once Shutdown
		/// has nulled them. The RuleService is initialized before the AnalyzeService wraps it.
		/// </summary>
		private AnalyzeService ScheduleResolveService
		{
			get
			{
				if (_ruleSchedulingSink == null)
				{
					_ruleRuntime = new RuleService();
					_ruleRuntime.InitializeService();

					_ruleSchedulingSink = new AnalyzeService(_ruleRuntime);
				}
				return _ruleSchedulingSink;
			}
		}

		/// <summary>
		/// Sets the entry to 0 instead of removing it, so the next hash almost surely differs and
		/// the file is analyzed again. Files that have no entry are left alone.
		/// </summary>
		public void ResetFileHash(IProjectFile projectFile)
		{
			if (projectFile == null)
			{
				return;
			}
			lock (_fileWorkers)
			{
				if (_fileWorkers != null)
				{
					if (_fileWorkers.ContainsKey(projectFile))
					{
						_fileWorkers[projectFile] = 0L;
					}
				}
			}
		}

		/// <summary>
		/// Finds the project by name in the open solution and queues each of its files by full
		/// path. If the service, solution, project or file list is missing, nothing is queued. A
		/// true b_isForceClean clears the hash table once for every file queued.
		/// </summary>
		public void AddProjectFiles(string projectName, bool b_isClean, bool b_isForceClean)
		{
			IProjectService _projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));

			if (_projectService != null)
			{
				if (_projectService.CurrentOpenSolution != null)
				{
					IProject proj = _projectService.CurrentOpenSolution.GetProjectByProjectName(projectName);
					if (proj != null)
					{
						ProjectFileListDictionary _allProjectFiles = proj.ProjectFiles;
						if (_allProjectFiles != null)
						{
							for (int i = 0, n = _allProjectFiles.Count; i < n; i++)
							{
								IProjectFile _projectFile = _allProjectFiles[i];
								if (_projectFile != null)
								{
									AddFile(_projectFile.FullName, b_isClean, b_isForceClean);
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Removing the entry makes the next processing treat the file as new, so it is analyzed
		/// whatever its text is.
		/// </summary>
		public void RemoveFileHash(IProjectFile projectFile)
		{
			lock (_fileWorkers)
			{
				if (_fileWorkers.ContainsKey(projectFile))
				{
					bool _isRemove = _fileWorkers.Remove(projectFile);
				}
			}
		}

		/// <summary>
		/// Clearing every hash first means each open document, and any entry already queued, will
		/// be analyzed. Documents go to the back of the queue. Exceptions are swallowed, so a
		/// failure partway through keeps the documents that were already queued.
		/// </summary>
		public void AddOpenDocuments()
		{
			lock (_fileWorkers)
			{
				_fileWorkers.Clear();
			}
			try
			{
				IAmbienceAddInService _addInService = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
				if (_addInService != null)
				{
					EnvDTE._DTE _dte = _addInService.ApplicationObject;
					if (_dte != null)
					{
						foreach (EnvDTE.Document _document in _dte.Documents)
						{
							AddFile(_document.FullName, false);
						}
					}
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Region entries are appended without the duplicate check that AddFile makes, and null
		/// region sets are ignored.
		/// </summary>
		public void EnqueueRegions(string fileName, RegionCollection regionsForCollapsing)
		{
			if (regionsForCollapsing == null)
				return;
			if (_exited)
				return;
			lock (_instantReviewWorkers)
			{
				_instantReviewWorkers.AddLast(new FileAnalyzer(fileName, regionsForCollapsing));
			}
		}

		public void AddFile(string fileName, bool b_isClean)
		{
			AddFile(fileName, b_isClean, false);
		}

		/// <summary>
		/// The order matters: first the stop check, then the document must open, then, under the
		/// queue lock, the path is skipped if a whole-file entry for it is already queued. A true
		/// b_isClean puts the entry at the front so it is processed next.
		/// </summary>
		public void AddFile(string fileName, bool b_isClean, bool b_isForceClean)
		{
			if (_exited) return;

			if (!VsWindowHelper.TryOpenDocument(fileName))
			{
				return;
			}

			IHandledExceptionService _handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));

			lock (_instantReviewWorkers)
			{
				// IsSkipPath takes the queue lock again. Monitor locks are reentrant, so this
				// nested lock on the same thread does not block.
				if (IsSkipPath(fileName) == true)
				{
					return;
				}
				if (_handledExceptionService != null)
				{
					_handledExceptionService.LogHandler(String.Format("InstantReviewWorkersPool: AddFile '{0}'", fileName));
				}
				if (b_isForceClean)
				{
					lock (_fileWorkers)
					{
						_fileWorkers.Clear();
					}
				}
				if (b_isClean)
				{
					_instantReviewWorkers.AddFirst(new FileAnalyzer(fileName));
				}
				else
				{
					_instantReviewWorkers.AddLast(new FileAnalyzer(fileName));
				}
			}
		}

		/// <summary>
		/// Loops while entries remain, always working on the head entry. An entry without a project
		/// file is dropped. Otherwise its hash is stored, and an entry that is not already
		/// analyzing is removed and analyzed only if its hash changed. For example, with a stored
		/// hash of 42 and unedited text, the new hash is 42 again and the entry is removed
		/// unanalyzed. After an edit the new hash is stored and analysis runs.
		/// </summary>
		public void ProcessQueue()
		{
			if (_isRunning)
			{
				return;
			}

			IHandledExceptionService _handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));

			try
			{
				_isRunning = true;

				while (_instantReviewWorkers.Count > 0)
				{
					if (_exited)
					{
						return;
					}

					FileAnalyzer _idFile = _instantReviewWorkers.First.Value;
					if (_idFile == null)
					{
						return;
					}
					string _fileName = _idFile.FileName;
					IProjectFile pf = _idFile.ProjectFile;
					if (pf == null)
					{
						RemoveWorker(_idFile);
						continue;
					}
					long newFileHash = -1;
					// GetText clears the shared buffer before filling it; the lock keeps
					// IsFileUnchanged from using it at the same time.
					lock (s_sbSource)
					{
						pf.GetText(s_sbSource);
						newFileHash = GetDataBlockHash(s_sbSource);
					}
					if (s_sbSource != null)
					{
						bool isFileHashChanged = false;
						// TryEnter does not wait. If the table is busy, the entry stays at the
						// head and the loop tries it again.
						if (Monitor.TryEnter(_fileWorkers))
						{
							try
							{
								if (_fileWorkers.ContainsKey(pf))
								{
									if (newFileHash != _fileWorkers[pf])
									{
										_fileWorkers[pf] = newFileHash;
										isFileHashChanged = true;
									}
								}
								else
								{
									_fileWorkers.Add(pf, newFileHash);
									isFileHashChanged = true;
								}
							}
							finally
							{
								Monitor.Exit(_fileWorkers);
							}
						}
						else
						{
							UnhandledExceptionManager.LogHandler("Start->_fileWorkers lock failed.");
							continue;
						}

						// The new hash is stored before analysis runs, so the same text is not
						// analyzed again on a later pass.
						if (!_idFile.IsAnalyzing)
						{
							RemoveWorker(_idFile);
							if (isFileHashChanged)
							{
								_idFile.AnalyzeFilesSafely(ScheduleResolveService);
								if (_handledExceptionService != null)
								{
									// Integer division by 1048576 gives whole megabytes: 5.5 MB
									// logs as 5.
									_handledExceptionService.LogHandler("InstantReviewWorkersPool: finish, total memory = " +
										(GC.GetTotalMemory(false) / 1048576).ToString());
								}
							}
						}
					}
				}

				if (_exited == true)
				{
					return;
				}
			}
			catch (Exception e)
			{
				if (_handledExceptionService != null)
				{
					_handledExceptionService.LogExceptionHandler(e);
				}
			}
			finally
			{
				_isRunning = false;
			}
		}

		/// <summary>
		/// The flag is set before the queue is cleared, so AddFile and EnqueueRegions calls that
		/// check it afterwards return without queuing.
		/// </summary>
		public void Stop()
		{
			_exited = true;
			lock (_instantReviewWorkers)
			{
				_instantReviewWorkers.Clear();
			}
		}

		/// <summary>
		/// Looks only at the first project file matching the name and never updates the table. It
		/// returns false when no project file matches or when a stored hash differs. It returns
		/// true for a null project file or one with no stored hash.
		/// </summary>
		public bool IsFileUnchanged(string fileName)
		{
			IProjectService _projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
			ProjectFileCollection _projectFiles = _projectService.GetProjectFilesByFileName(fileName);
			if (_projectFiles != null && _projectFiles.Count > 0)
			{
				IProjectFile pf = _projectFiles[0];
				if (pf == null)
				{
					return true;
				}
				long newFileHash;
				lock (s_sbSource)
				{
					s_sbSource.Length = 0;
					pf.GetText(s_sbSource);
					newFileHash = GetDataBlockHash(s_sbSource);
					s_sbSource.Length = 0;
				}
				lock (_fileWorkers)
				{
					if (_fileWorkers.ContainsKey(pf) && newFileHash != _fileWorkers[pf])
					{
						return false;
					}
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns null when the InstantReview property is false. Otherwise, only Naming-category
		/// rules whose element is a type or a member, and whose location resolves, give a
		/// collection with one region built by the parser service.
		/// </summary>
		public RegionCollection GetNamingRegions(IRule rule)
		{
			IPropertyService _propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
			if (_propertyService != null)
			{
				if (_propertyService.GetProperty("InstantReview", true) == false)
				{
					return null;
				}
			}
			IProjectFileInfo _info;
			IRegionInfo _region;
			if (MatchesCategory(rule.Category, "Naming"))
			{
				if ((rule.Element is ITypeInfo) || (rule.Element is IMemberInfo))
				{
					rule.ResolveElementLocation(out _info, out _region, false);
					if ((_info != null) && (_region != null))
					{
						RegionCollection _regionCollection = new RegionCollection(1);
						IParserService _parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
						_regionCollection.Add(_parserService.CreateRegion(_region.StartLine, _region.StartColumn, _region.StartOffset, _region.EndLine, _region.EndColumn, _region.EndOffset));
						return _regionCollection;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// LinkedList.Remove(T) removes the first node that holds this analyzer.
		/// </summary>
		private void RemoveWorker(FileAnalyzer worker)
		{
			// If the queue lock is busy the entry is not removed and ProcessQueue will see it
			// again.
			if (Monitor.TryEnter(_instantReviewWorkers))
			{
				try
				{
					_instantReviewWorkers.Remove(worker);
				}
				finally
				{
					Monitor.Exit(_instantReviewWorkers);
				}
			}
			else
			{
				UnhandledExceptionManager.LogHandler("RemoveFirst->_instantReviewWorkers lock failed.");
			}
		}

		/// <summary>
		/// Equal text gives equal hashes within one process, and that is all the change check
		/// depends on.
		/// </summary>
		private static long GetDataBlockHash(StringBuilder buf)
		{
			return buf.ToString().GetHashCode();
		}

		/// <summary>
		/// Only entries without regions count as duplicates, so region entries for the same file
		/// never block a whole-file request.
		/// </summary>
		private bool IsSkipPath(string fileName)
		{
			if (_instantReviewWorkers != null)
			{
				lock (_instantReviewWorkers)
				{
					foreach (FileAnalyzer _idFile in _instantReviewWorkers)
					{
						if ((string.Compare(_idFile.FileName, fileName, StringComparison.CurrentCultureIgnoreCase) == 0) &&
							(_idFile.Regions == null))
							return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// A single category is compared ignoring case. A list containing ';' is searched as a
		/// substring and case does count. For example, "naming" matches "Naming" and
		/// "Design;Naming" matches, but "Design;naming" does not.
		/// </summary>
		private static bool MatchesCategory(string category, string name)
		{
			if (category != null)
			{
				if (category.IndexOf(';') < 0)
				{
					return string.Equals(category, name, StringComparison.OrdinalIgnoreCase);
				}
				return category.IndexOf(name) >= 0;
			}
			return false;
		}
	}
}
