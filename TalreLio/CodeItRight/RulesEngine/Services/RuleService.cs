/*
 * Loads rule classes from assembly files, builds a per-analysis set of configured rule instances
 * and checks code elements against them while honouring suppression attributes. InitializeService
 * must run first: it sets the rules folder and creates the constructor list that GetRuleStore
 * fills on first use. BeforeAnalyze then creates one instance per profile-configured rule
 * instance, keeps naming rules at the end of rulesEngine, and stores a serialized copy of each at
 * the same index in rulesCopy. Validate runs those rules on an element and replaces each firing
 * rule with a fresh copy. AfterAnalyze drops the set and the table of elements already reported by
 * naming rules.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Collections;
using System.Globalization;
using TalreLio.Core.Services;
using TalreLio.Core.ExceptionHandling;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;

using App.Services;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.Services;
using TalreLio.CodeItRight.Sdk.Core.Collections;

#pragma warning disable 1591		// Warning CS1591: Missing XML comment for publicly visible
namespace TalreLio.CodeItRight.RulesEngine.Services
{
	/// <summary>
	/// IRuleService - Rule Service Interface
	/// </summary>
	public sealed class RuleService : AbstractService, IRuleService
	{
		#region Constants
		/// <summary>
		/// The extension of .net assembly
		/// </summary>
		private const string DLL_EXTENTION = ".dll";
		#endregion

		#region Fields
		/// <summary>
		/// The folder that stores all dll rules
		/// </summary>
		private string _ruleDlldir;

		/// <summary>
		/// All the rules including those that are in assemblies
		/// </summary>
		private RuleConstructorList _rulesList;

		/// <summary>
		/// The rules engine
		/// </summary>
		private RulesCollection rulesEngine;

		/// <summary>
		/// Serialized copies of the rules in rulesEngine
		/// </summary>
		private ArrayList rulesCopy;

		/// <summary>
		/// object serializer
		/// </summary>
		private BinaryFormatter _serializer;

		/// <summary>
		/// number of bottom added rules
		/// </summary>
		private int _bottomAddedRuleCount;

		/// <summary>
		/// object lock
		/// </summary>
		private static object _lockObject = new object();

		/// <summary>
		/// All the rules including those that are in assemblies.
		/// The rules are loaded the first time the list is requested.
		/// </summary>
		internal RuleConstructorList GetRuleStore()
		{
			// Load all the rules if the list is still empty
			if(_rulesList != null)
			{
				// Only an empty list triggers loading, so after Clear the next request reloads
				// every assembly. A null list, before InitializeService or after UnloadService, is
				// returned as null.
				if(_rulesList.GetCount() == 0)
				{
					// Load all the custom rules from RuleDlldir
					int iCount = LoadRules(_ruleDlldir);
				}
			}
			return _rulesList;
		}

		/// <summary>
		/// Elements already reported by naming rules, keyed by fully qualified name
		/// for types and by the element itself otherwise.
		/// </summary>
		private Hashtable htAssemblyElementsCorrectionOption = new Hashtable();
		#endregion

		#region RuleService
		/// <summary>
		/// Constructor
		/// </summary>
		public RuleService()
		{
			// To make sure serialzier clone rule correctly
			_serializer = new BinaryFormatter();
			// The Clone streaming context marks each round trip through Serialize and Deserialize
			// as an in-process copy, which rule types can see in their serialization callbacks.
			_serializer.Context = new StreamingContext(StreamingContextStates.Clone);
			// RuleTypeBinder maps each serialized type to an assembly already loaded in the domain
			// before it tries a normal load by name.
			_serializer.Binder = new RuleTypeBinder();
		}
		#endregion

		#region RulesDirectory
		/// <summary>
		/// Gets the RulesService's RulesDirectory, which is the directory
		/// containing user added rules (as assemblies).
		/// </summary>
		/// <value>
		/// The Rules' directory.
		/// </value>
		public string RulesDirectory
		{
			// Null until InitializeService combines the install path with the Rules subfolder.
			get { return _ruleDlldir; }
		}

		#endregion

		#region BeforeAnalyze
		/// <summary>
		/// This method need to be invoked before every analyze operation 
		/// </summary>
		public void BeforeAnalyze(RulesCollection excludeRules)
		{
			// This overload always rebuilds the rule set from the current profile, without taking
			// the lock, and shows status-bar progress when a status bar exists. The profile
			// service must be registered, because its result is used without a null check.
			IProfileService profileService = (IProfileService)ServiceManager.Services.GetService(typeof(IProfileService));
			// Find the default profile
			RulesProfile profile = profileService.CurrentProfile;

			BeforeAnalyzeImplementation(excludeRules, profile, false);
		}

		/// <summary>
		/// Call from UI thread
		/// </summary>
		public void BeforeAnalyze(RulesCollection excludeRules, bool isInstantReview)
		{
			IProfileService profileService = (IProfileService)ServiceManager.Services.GetService(typeof(IProfileService));
			// Find the default profile
			RulesProfile profile = null;
			if (!isInstantReview)
			{
				profile = profileService.CurrentProfile;
			}
			else
			{
				IPropertyService propertyService = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
				// The property holds the instant-review profile name, and the built-in profile
				// name is the default. A name missing from Profiles uses the current profile.
				string sIRProfileName = propertyService.GetProperty("InstantReviewProfile", "[Built-in] TalreLio Instant Review Profile");
				if (sIRProfileName != null)
				{
					profile = profileService.Profiles[sIRProfileName];
				}
				if (profile == null)
				{
					profile = profileService.CurrentProfile;
				}
			}

			// Unlike the other overload, this one reuses a rule set that is already built, so
			// repeated instant reviews keep their configured rules until AfterAnalyze(false) drops
			// them.
			if (rulesEngine == null || rulesEngine.Count == 0)
			{
				// TryEnter does not wait on the static lock, which all instances share. If another
				// thread holds it, the rules are not built here, only a log entry is written, and
				// rulesEngine stays null or empty.
				if (Monitor.TryEnter(_lockObject))
				{
					try
					{
						// Passing true turns off the status-bar progress monitor during the build.
						BeforeAnalyzeImplementation(excludeRules, profile, true);
					}
					finally
					{
						Monitor.Exit(_lockObject);
					}
				}
				else
				{
					UnhandledExceptionManager.LogHandler("BeforeAnalyze-> _lockObject lock failed.");
				}
			}
		}

		/// <summary>
		/// Rebuilds rulesEngine and rulesCopy from scratch. For each rule constructor it creates
		/// and configures one instance per profile instance, drops excluded and inactive ones, and
		/// appends naming rules after all others so Validate can find them by index. It also resets
		/// the naming correction table, so earlier naming reports are forgotten.
		/// </summary>
		private void BeforeAnalyzeImplementation(RulesCollection excludeRules, RulesProfile profile, bool bIsInstantReview)
		{
			IStatusBarService statusBarService = (IStatusBarService)ServiceManager.Services.GetService(typeof(IStatusBarService));
			#region [Composite Progress Start]
			IDoubleProgressMonitor progMonitor = null;
			// Progress is shown only outside instant review and only when a status bar service
			// exists.
			if (!bIsInstantReview)
			{
				if (statusBarService != null)
				{
					progMonitor = statusBarService.ProgressMonitor;
				}
			}

			if (progMonitor != null)
			{
				// The three steps are loading, configuring, and Done at the end.
				progMonitor.BeginProgress("Initialize rules...", 3);

				progMonitor.Worked("Loading rules", 1);
				// DoEvents pumps pending window messages so the status bar can repaint while this
				// runs on the UI thread.
				System.Windows.Forms.Application.DoEvents();
			}

			htAssemblyElementsCorrectionOption = new Hashtable();

			// Re-initialize rules
			rulesEngine = new RulesCollection();
			// rulesCopy must stay index-aligned with rulesEngine, because Validate reads
			// rulesCopy[i] to replace rulesEngine[i].
			rulesCopy = new ArrayList();

			// Get the total rules count
			int iTotalRules = GetRuleStore().GetCount();

			// Get the excludedRulesCollection
			IViolationViewGridService violationViewGridService = (IViolationViewGridService)ServiceManager.Services.GetService(typeof(IViolationViewGridService));

			if (progMonitor != null)
			{
				progMonitor.Worked("Configuring rules", 2);
				System.Windows.Forms.Application.DoEvents();
			}

			// Always put naming rules to rulesEngine's bottom
			RulesCollection rulesCollectionNaming = new RulesCollection();
			// Naming rules and their serialized copies are collected here in the same order. After
			// the loop they are appended to both main lists, which keeps the two lists aligned.
			ArrayList rulesCopyNaming = new ArrayList();

			// Loop for all rules
			for (int i = 0; i < iTotalRules; i++)
			{
				// iStart is the profile instance index for this rule. Each pass of the loop below
				// configures the next instance.
				int iStart = 0;
				// Configure each instance of the rule from the profile
				while (true)
				{
					// A new rule object is created on every pass, so each configured instance is a
					// separate object.
					IRule ruleEquivalent = GetRuleStore().CreateRule(i);
					if (violationViewGridService != null)
					{
						// A rule excluded in the violation grid is dropped for all its instances,
						// because break leaves the instance loop.
						if (violationViewGridService.IsInExcludedRuleList(ruleEquivalent))
						{
							break;
						}
					}

					if (excludeRules != null)
					{
						bool bFound = false;
						int iCount = excludeRules.Count;
						// Exclusion compares rule IDs by ordinal equality. Null entries in
						// excludeRules are skipped.
						for (int iRule = 0; iRule < iCount; iRule++)
						{
							if (excludeRules[iRule] != null)
							{
								if (string.Equals(excludeRules[iRule].ID, ruleEquivalent.ID))
								{
									bFound = true;
									break;
								}
							}
						}
						if (bFound)
						{
							break;
						}
					}
					
					// ConfigureRuleInstance applies profile instance iStart to the rule and
					// returns how many instances the profile has for it, and iStart is incremented
					// afterwards. For example, with 3 instances the passes configure instances 0,
					// 1 and 2. After the third pass iStart is 3, which ends the loop.
					int iCorrentInstancesCount = profile.ConfigureRuleInstance(ruleEquivalent, iStart++);
					// A count of zero means the rule gets no instance, so nothing is added for it.
					if(iCorrentInstancesCount == 0)
					{
						// If there is no instance
						break;
					}

					// Inactive instances still count toward the instance loop but are not added.
					if (ruleEquivalent.Status != ActiveStatus.Inactive)
					{
						// A category list that contains Naming, as tested by ContainsCategory,
						// sends the rule to the bottom group.
						if (ContainsCategory(ruleEquivalent.Category, "Naming"))
						{
							rulesCollectionNaming.Add(ruleEquivalent);

							// The copy is serialized right after configuration, so Deserialize
							// later returns an instance with the state it had when configured.
							rulesCopyNaming.Add(Serialize(ruleEquivalent));
						}
						else
						{
							rulesEngine.Add(ruleEquivalent);

							rulesCopy.Add(Serialize(ruleEquivalent));
						}
					}
					if (iStart >= iCorrentInstancesCount)
					{
						break;
					}
				}
			}

			// Add naming RC to bottom
			_bottomAddedRuleCount = rulesCollectionNaming.Count;
			// _bottomAddedRuleCount, set just above, is what IsNotManagedByASyncFactory uses to
			// recognise these appended naming rules by index. For example, 7 other rules and 3
			// naming rules give 10 entries, with the naming rules at indexes 7 to 9.
			rulesEngine.AddRange(rulesCollectionNaming);
			rulesCopy.AddRange(rulesCopyNaming);

			if (progMonitor != null)
			{
				progMonitor.Done();
			}
			#endregion [Composite Progress End]
		}
		#endregion

		#region AfterAnalyze
		/// <summary>
		/// This method should be invoked after every analyze operation 
		/// </summary>
		public void AfterAnalyze()
		{
			// This plain overload always drops the rule set.
			AfterAnalyze(false);
		}

		/// <summary>
		/// This method should be invoked after every analyze operation
		/// </summary>
		public void AfterAnalyze(bool isIR)
		{
			// Like BeforeAnalyze, this does not wait: if the static lock is held elsewhere,
			// nothing is reset and only a log entry is written.
			if (Monitor.TryEnter(_lockObject))
			{
				try
				{
					// In instant review a non-empty rule set is kept for the next review, and only
					// the naming correction table is cleared. An empty or null set falls through
					// to a full reset.
					if (isIR && rulesEngine != null)
					{
						if (rulesEngine.Count > 0)
						{
							// Keep the configured rules in IR mode
							htAssemblyElementsCorrectionOption.Clear();
							return;
						}
					}
					// With rulesEngine null, the next Validate call or instant-review
					// BeforeAnalyze rebuilds the rules.
					rulesCopy = null;
					if (rulesEngine != null)
					{
						rulesEngine = null;
					}
					htAssemblyElementsCorrectionOption.Clear();
				}
				finally
				{
					Monitor.Exit(_lockObject);
				}
			}
			else
			{
				UnhandledExceptionManager.LogHandler("RuleService->AfterAnalyze-> _lockObject lock failed.");
			}
		}
		#endregion

		#region Validate
		/// <summary>
		/// Triggers all rules to check specific IElementInfo and return all met rules
		/// </summary>
		/// <param name="element">The IElementInfo instance to be checked</param>
		/// <param name="globalSuppressions">GlobalSuppressions FxCopMappingAttribute[]</param>
		/// <param name="typeSuppressions">SuppressMessageAttribute[] as typed type</param>
		/// <param name="memberSuppressions">SuppressMessageAttribute[] as typed member</param>
		/// <param name="parameterSuppressions">SuppressMessageAttribute[] as typed parameter</param>
		/// <returns>IRule[] found</returns>
		public IRule[] Validate(IProject project, IElementInfo element, FxCopMappingAttribute[] globalSuppressions, FxCopMappingAttribute[] typeSuppressions, FxCopMappingAttribute[] memberSuppressions, FxCopMappingAttribute[] parameterSuppressions)
		{
			// A null rule set is built on demand from the current profile through the non-locking
			// overload.
			if (rulesEngine == null)
			{
				BeforeAnalyze(null);
			}

			// Case sensitivity comes from the element or its parent, and it governs the category
			// comparison during suppression matching.
			bool bCaseSensitive = GetCaseSensitive(element);

			RulesCollection rulesFound = new RulesCollection();

			int iCount = rulesEngine.Count;
			// Rules are scanned from last to first, so the naming rules appended at the end run
			// before every other rule. The returned array therefore lists matches in that reverse
			// order.
			for (int i = iCount - 1; i >= 0; i--)
			{
				IRule rule = rulesEngine[i];
				// Naming rules skip elements already reported by a naming rule
				if (IsNotManagedByASyncFactory(i, iCount))
				{
					// The table persists across Validate calls, so the skip lasts until
					// AfterAnalyze or BeforeAnalyze clears it. A type is matched by its qualified
					// name, so a different element object for the same type is skipped too.
					if (IsCorrectionOptionAdded(element))
					{
						continue;
					}
				}

				Type[] typeTargets = rule.GetTypeTargets();
				int iTypeTargetsCount = typeTargets.Length;
				// Type targets are tried from last to first. The rule is checked at most once per
				// element, because every path that runs Check ends the target loop with break.
				for (int j = iTypeTargetsCount - 1; j >= 0; j--)
				{
					Type ruleType = typeTargets[j];
					// IsInstanceOfType tests the element object against the target interface or
					// class, so one target can match many element kinds.
					if (ruleType.IsInstanceOfType(element))
					{
						// The scope must also match; otherwise the next target is tried.
						if (element.IsInScope(rule.Scopes))
						{
							// not apply on specified elements
							if (SkipValidateOnElement(rule, element, globalSuppressions, typeSuppressions, memberSuppressions, parameterSuppressions, bCaseSensitive))
							{
								// continue moves to the rule's next type target, not to the next
								// rule. With a single target the rule is simply skipped.
								continue;
							}

							// Check to exclude / include the specified element
							if (ExcludeElement(rule.Category, element))
							{
								continue;
							}

							// Check to exclude a field[constants, enum, readonly fields etc]
							if (ExcludeField(rule.Category, element))
							{
								continue;
							}

							// If the rule is not met, forward to next rule
							if (!rule.Check(element))
							{
								break;
							}

							// Naming and spelling rules that fire are subscribed to correction
							// option changes before they are handed out.
							SubscribeToRuleOptionIndexChanged(rule);

							// For naming rules, this records the element so that later naming
							// rules, in this scan and in later calls, skip it.
							AddHTCorrectionOption(rule, element);

							// An Element already set by Check is kept; otherwise the validated
							// element is attached.
							if (rule.Element == null)
							{
								rule.Element = element;
							}
							rulesFound.Add(rule);

							// The firing instance, with its element, now belongs to the results.
							// rulesEngine[i] gets a fresh instance deserialized from the copy made
							// at configuration time, so state from this check does not carry into
							// the next element.
							rule = Deserialize((byte[])rulesCopy[i]);
							rulesEngine[i] = rule;

							// Update rules count
							IStatisticsService statisticsService = (IStatisticsService)ServiceManager.Services.GetService(typeof(IStatisticsService));
							// Statistics need a registered statistics service. The solution name
							// is a single space when there is no project or no solution.
							statisticsService.UpdateRuleStatistics(rule.ID, 1, 0, 0, (project == null || project.Solution == null) ? " " : project.Solution.Name);

							// forward to next rule
							break;
						}
					}
				}
			}

			IRule[] rulesFoundArray = new IRule[rulesFound.Count];
			rulesFound.CopyTo(rulesFoundArray, 0);

			return rulesFoundArray;
		}
		#endregion

		#region FindRuleByRuleID 
		/// <summary>
		/// Find rule by rule id
		/// </summary>
		public IRule FindRuleByRuleID(string ruleId)
		{
			// A null or empty ID returns null without loading any rules.
			if (ruleId != null && ruleId.Length > 0)
			{
				RuleConstructorList rcCallRules = GetRuleStore();
				if (rcCallRules != null)
				{
					int iCount = rcCallRules.GetCount();
					for (int i = 0; i < iCount; i++)
					{
						// Each candidate is a new instance, and the first one whose ID matches by
						// ordinal equality is returned. Duplicate IDs therefore resolve to the
						// earliest loaded constructor.
						IRule ruleEngine = rcCallRules.CreateRule(i);
						if (ruleEngine != null)
						{
							if (string.Equals(ruleEngine.ID, ruleId))
							{
								return ruleEngine;
							}
						}
					}
				}
			}
			return null;
		}
		#endregion

		#region GetAllRules
		/// <summary>
		/// Create an instance of every loaded rule
		/// </summary>
		public RulesCollection GetAllRules()
		{
			// Each call creates new, unconfigured instances in loading order. The method returns
			// null only when the store itself is null.
			RuleConstructorList ruleStore = GetRuleStore();
			if (ruleStore != null)
			{
				int iCount = ruleStore.GetCount();
				RulesCollection rules = new RulesCollection(iCount);
				for (int i = 0; i < iCount; i++)
				{
					rules.Add(ruleStore.CreateRule(i));
				}
				return rules;
			}
			return null;
		}

		/// <summary>
		/// Number of loaded rules
		/// </summary>
		public int GetRulesCount()
		{
			// This loads the rules on first use, like every accessor that goes through
			// GetRuleStore.
			return GetRuleStore().GetCount();
		}

		/// <summary>
		/// Remove all loaded rules
		/// </summary>
		public void Clear()
		{
			if (_rulesList != null)
			{
				_rulesList.Clear();
			}
		}
		#endregion

		#region Initialize & Unload
		/// <summary>
		/// Initialize the RuleService
		/// </summary>
		public override void InitializeService()
		{
			// Rules live in a Rules subfolder of the install path.
			string appPath = FileUtilityService.InstalledAppPath;

			// Double check the application path
			if (appPath != null)
			{
				// A blank or missing install folder is only logged; the service still initializes
				// with that path.
				if (appPath.Trim().Length == 0 || !Directory.Exists(appPath))
				{
					UnhandledExceptionManager.LogHandler("CodeIt.Right AppPath problem: " + appPath);
				}
			}

			_ruleDlldir = Path.Combine(appPath, "Rules");
			_rulesList = new RuleConstructorList();
		}

		/// <summary>
		/// Unload the RuleService and destory all resources.
		/// </summary>
		public override void UnloadService()
		{
			Clear();
			// After unload, GetRuleStore returns null until InitializeService runs again.
			_rulesList = null;
		}
		#endregion

		/// <summary>
		/// Naming and spelling rules ignore classes whose namespace has exactly the qualified name
		/// ASP. Every other case returns false. The length test is a cheap filter before the
		/// ordinal equality.
		/// </summary>
		private bool ExcludeElement(string strCategory, IElementInfo element)
		{
			if(ContainsCategory(strCategory, "Naming") || ContainsCategory(strCategory, "Spelling"))
			{
				if(element is IClassInfo)
				{
					INamespaceInfo namespaceInfo = ((ITypeInfo)element).Namespace;
					if(namespaceInfo != null)
					{
						if(namespaceInfo.FullyQualifiedName != null)
						{
							if(namespaceInfo.FullyQualifiedName.Length == "ASP".Length)
							{
								// compare to exclude target /namespace name "ASP"
								if (string.Equals(namespaceInfo.FullyQualifiedName,"ASP"))
								{
									// Exclude the specified elements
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
		/// Naming and spelling rules ignore fields that carry the Assigned modifier and whose name
		/// equals one fixed string. The length test is a cheap filter before the ordinal equality.
		/// </summary>
		private bool ExcludeField(string strCategory, IElementInfo element)
		{
			if(element is IFieldInfo)
			{
				if((((IFieldInfo)element).Modifiers & MemberInfoModifiers.Assigned) == MemberInfoModifiers.Assigned)
				{
					if(ContainsCategory(strCategory, "Naming") || ContainsCategory(strCategory, "Spelling"))
					{
						string name = ((IFieldInfo)element).Name;
						if(name != null)
						{
							if(name.Length == " _%@".Length)
							{
								// compare to exclude target /name field " _%@"
								if (string.Equals(name, " _%@"))
								{
									// Exclude the specified fields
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
		/// Load the rules from the built-in assemblies and the specified rule folder
		/// </summary>
		/// <param name="filePath">The rule folder</param>
		/// <returns>The number of assemblies processed</returns>
		private int LoadRules(string filePath)
		{
			// Paths of the assemblies to load rules from
			ArrayList systemAssemblies = new ArrayList();

			// iLoadedRulesCount is reused as the loop bound for each file list. At the end it
			// holds the number of assembly paths queued, not the number of rule types.
			int iLoadedRulesCount = 0;

			DirectoryInfo dirInfoRuleDLLDir = null;
			FileInfo[] fileInfos = null;
			// Built-in assemblies from the IDE folder are queued first, then the rules folder, so
			// constructors enter _rulesList in that order. Without an IDE path, only the rules
			// folder is read.
			string sIdeDir = FileUtilityService.IdePath;

			if (sIdeDir != null)
			{
				dirInfoRuleDLLDir = new DirectoryInfo(sIdeDir);
				// Load all built-in Rule DLLs
				fileInfos = dirInfoRuleDLLDir.GetFiles("TalreLio.CodeItRight.*.dll");

				if (fileInfos != null)
				{
					iLoadedRulesCount = fileInfos.Length;
					for (int j = 0; j < iLoadedRulesCount; j++)
					{
						systemAssemblies.Add(fileInfos[j].FullName);
					}
				}
			}

			// Load rules from rules folder
			dirInfoRuleDLLDir = new DirectoryInfo(filePath);

			// Load all assemblies in the specified directory
			fileInfos = dirInfoRuleDLLDir.GetFiles(string.Format(CultureInfo.CurrentCulture, "*{0}", DLL_EXTENTION));
			if (fileInfos != null)
			{
				iLoadedRulesCount = fileInfos.Length;
				for (int j = 0; j < iLoadedRulesCount; j++)
				{
					string strAssemblyName = fileInfos[j].Name;
					string strAssemblyPath = fileInfos[j].FullName;

					// Skip the assembly if it is already in the IDE folder
					if (sIdeDir != null)
					{
						// A rules-folder file whose name also exists in the IDE folder is skipped,
						// whether or not the IDE file matched the built-in pattern.
						if (File.Exists(Path.Combine(sIdeDir, strAssemblyName)))
						{
							continue;
						}
					}

					systemAssemblies.Add(strAssemblyPath);
				}
			}

			// Each queued path is loaded in order. Load and type-listing failures are logged
			// inside LoadDLLRuleByName and do not stop the remaining assemblies.
			iLoadedRulesCount = 0;
			if (systemAssemblies != null)
			{
				iLoadedRulesCount = systemAssemblies.Count;
				for (int i = 0; i < iLoadedRulesCount; i++)
				{
					string strAssemblyName = (string)systemAssemblies[i];

					// Load rule assemblies
					LoadDLLRuleByName(strAssemblyName);
				}
			}

			return iLoadedRulesCount;
		}

		/// <summary>
		/// Loads one assembly file and adds a constructor to _rulesList for each public concrete
		/// class that implements IRule. Errors while loading the assembly or listing its types are
		/// logged rather than thrown.
		/// </summary>
		private void LoadDLLRuleByName(string strAssemblyName)
		{
			Assembly assembly = null;
			string sAssemblyFileName = null;
			try
			{
				// Load fills sAssemblyFileName before it loads, so the name is available for the
				// log even when the load itself fails.
				assembly = Load(strAssemblyName, ref sAssemblyFileName);
			}
			catch (Exception loadException)
			{
				// The assembly name is the one read by Load, or null if it could not be read,
				// for example on a file that is not an assembly.
				UnhandledExceptionManager.LogHandler("LoadFile->Failed to load assembly:" + sAssemblyFileName + ", path:" + strAssemblyName);
				IHandledExceptionService loadExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
				loadExceptionService.LogExceptionHandler(loadException);
			}

			// Record the loaded assemblies before reading a non built-in assembly
			string sBeforeAppDomainAssemblies = string.Empty;
			// The domain's assembly list is captured only for assemblies whose name lacks the
			// built-in prefix. It is logged next to the later list if type loading fails.
			if(sAssemblyFileName != null)
			{
				if(sAssemblyFileName.Length <= "TalreLio.CodeItRight".Length || !sAssemblyFileName.StartsWith("TalreLio.CodeItRight", StringComparison.Ordinal))
				{
					sBeforeAppDomainAssemblies = "Before: " + UnhandledExceptionManager.LoadedAssembliesToString(false);
				}
			}

			if (assembly != null)
			{
				AppDomain currentDomain = AppDomain.CurrentDomain;
				// The resolve handler is attached only while the exported types are read, so
				// dependencies of the rule assembly can be found in the IDE and install folders.
				// It is removed right after.
				currentDomain.AssemblyResolve += new ResolveEventHandler(AssemblyResolveEventHandler);

				Type[] ruleTypes = null;
				try
				{
					// GetExportedTypes can fail when a referenced assembly cannot be resolved.
					// ruleTypes then stays null, and no rules are taken from this assembly.
					ruleTypes = assembly.GetExportedTypes();
				}
				catch (Exception ex)
				{
					// if a custom rule dll has a missing reference, not only RuleService but also all Add-Ins will lost control to alert
					IHandledExceptionService exceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));

					exceptionService.LogExceptionHandler(ex);
					// print loaded assemblies
					exceptionService.LogHandler("Before:" + sBeforeAppDomainAssemblies);
					exceptionService.LogHandler("After:" + UnhandledExceptionManager.LoadedAssembliesToString(false));
				}

				// Removing a new delegate for the same method and target detaches the one added
				// above, because delegates compare by method and target.
				currentDomain.AssemblyResolve -= new ResolveEventHandler(AssemblyResolveEventHandler);

				if(ruleTypes != null)
				{
					Type ruleType = typeof(IRule);

					foreach (Type type in ruleTypes)
					{
						if (type.IsClass)
						{
							if (!type.IsAbstract)
							{
								if (ruleType.IsAssignableFrom(type) )
								{
									// GetConstructor with an empty type array finds only a public
									// parameterless constructor. Types without one are logged and
									// left out.
									ConstructorInfo ciRule = type.GetConstructor(new Type[0]);
									if (ciRule != null)
									{
										_rulesList.Add(ciRule);
									}
									else
									{
										UnhandledExceptionManager.LogHandler(string.Format(CultureInfo.CurrentCulture, "LoadRules failure: Custom rule type '{0}' does not have parameterless constructor", type.FullName));
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Reads the assembly identity from the file, passes its full name back through
		/// assemblyName, and then loads by that identity. A missing file returns null and leaves
		/// assemblyName unchanged. A file that is not an assembly throws from GetAssemblyName, and
		/// the caller logs it.
		/// </summary>
		private Assembly Load(string filePath, ref string assemblyName)
		{
			Assembly assembly = null;

			// Load the assembly from file
			if (File.Exists(filePath))
			{
				AssemblyName assemblyNameObject = AssemblyName.GetAssemblyName(filePath);
				assemblyName = assemblyNameObject.FullName;
				assembly = Assembly.Load(assemblyNameObject);
			}
			else
			{
				// Invalid path
				return null;
			}
			if (assembly == null)
			{
				UnhandledExceptionManager.LogHandler("LoadFile->Failed to loaded assembly path:" + filePath);
			}
			return assembly;
		}

		/// <summary>
		/// Produces a byte snapshot of the rule with the shared formatter. The stream is closed
		/// even when serialization throws.
		/// </summary>
		private byte[] Serialize(IRule rule)
		{
			MemoryStream memoryStream = new MemoryStream();
			try
			{
				_serializer.Serialize(memoryStream, rule);
				return memoryStream.ToArray();
			}
			finally
			{
				memoryStream.Close();
			}
		}

		/// <summary>
		/// Rebuilds a rule from bytes made by Serialize, resolving its types through
		/// RuleTypeBinder.
		/// </summary>
		private IRule Deserialize(byte[] pack)
		{
			MemoryStream memoryStream = new MemoryStream(pack);

			IRule rule = null;
			try
			{
				rule = (IRule)_serializer.Deserialize(memoryStream);
			}
			finally
			{
				memoryStream.Close();
			}
			return rule;
		}

		/// <summary>
		/// An empty table returns false at once. Types with a non-empty qualified name are looked
		/// up by that name and other elements by the object itself, matching the keys written by
		/// AddHTCorrectionOption.
		/// </summary>
		private bool IsCorrectionOptionAdded(IElementInfo element)
		{
			if (htAssemblyElementsCorrectionOption.Count == 0)
			{
				return false;
			}
			if (element is ITypeInfo)
			{
				ITypeInfo typeInfo = (ITypeInfo)element;
				if (typeInfo.FullyQualifiedName != null)
				{
					if (typeInfo.FullyQualifiedName.Length > 0)
					{
						return htAssemblyElementsCorrectionOption.Contains(typeInfo.FullyQualifiedName);
					}
				}
			}
			return htAssemblyElementsCorrectionOption.Contains(element);
		}

		/// <summary>
		/// Decides whether suppression attributes turn a rule off for the element. It checks the
		/// levels that enclose the element and stops at the first level that suppresses. Any
		/// exception is logged, and the element is then not skipped.
		/// </summary>
		private bool SkipValidateOnElement(IRule rule, IElementInfo element, FxCopMappingAttribute[] globalSuppressions, FxCopMappingAttribute[] typeSuppressions, FxCopMappingAttribute[] memberSuppressions, FxCopMappingAttribute[] parameterSuppressions, bool bCaseSensitive)
		{
			Type type = rule.GetType();
			try
			{
				// Check the suppressions from the innermost scope outwards
				if (element is IParameterInfo)
				{
					if (SkipValidateImplementation(rule, type, element, parameterSuppressions, false /*isIncludeMemberTarget*/, bCaseSensitive, true))
					{
						return true;
					}
					if (SkipValidateImplementation(rule, type, element, memberSuppressions, true /*isIncludeMemberTarget*/, bCaseSensitive, true))
					{
						return true;
					}
					// The type level passes false as the last argument, so a matching type
					// suppression makes SkipValidateImplementation return false at once. Type
					// suppressions therefore never skip a parameter or member here, and the check
					// moves on to global suppressions.
					if (SkipValidateImplementation(rule, type, element, typeSuppressions, true /*isIncludeMemberTarget*/, bCaseSensitive, false))
					{
						return true;
					}
					if (SkipValidateImplementation(rule, type, element, globalSuppressions, true /*isIncludeMemberTarget*/, bCaseSensitive, true))
					{
						return true;
					}
				}
				else if (element is ILocalVariableInfo ||
					element is IStatementInfo || element is IStatementElementInfo || element is IExpressionInfo ||
					element is IExpressionElementInfo)
				{
						// Locals, statements and expressions have no parameter or type level, so
						// only member and global suppressions apply.
						if (SkipValidateImplementation(rule, type, element, memberSuppressions, true /*isIncludeMemberTarget*/, bCaseSensitive, true))
						{
							return true;
						}
						if (SkipValidateImplementation(rule, type, element, globalSuppressions, true /*isIncludeMemberTarget*/, bCaseSensitive, true))
						{
							return true;
						}
				}
				else if (element is IMemberInfo)
				{
					if (SkipValidateImplementation(rule, type, element, memberSuppressions, true, bCaseSensitive, true))
					{
						return true;
					}
					if (SkipValidateImplementation(rule, type, element, typeSuppressions, true /*isIncludeMemberTarget*/, bCaseSensitive, false))
					{
						return true;
					}
					if (SkipValidateImplementation(rule, type, element, globalSuppressions, true /*isIncludeMemberTarget*/, bCaseSensitive, true))
					{
						return true;
					}
				}
				else if (element is ITypeInfo)
				{
					// For a type element, the type suppressions do skip, because the last argument
					// is true.
					if (SkipValidateImplementation(rule, type, element, typeSuppressions, true /*isIncludeMemberTarget*/, bCaseSensitive, true))
					{
						return true;
					}
					if (SkipValidateImplementation(rule, type, element, globalSuppressions, true /*isIncludeMemberTarget*/, bCaseSensitive, true))
					{
						return true;
					}
				}
				else
				{
					// Namespaces, assemblies and other elements are checked against global
					// suppressions only.
					if(SkipValidateImplementation(rule, type, element, globalSuppressions, true /*isIncludeMemberTarget*/, bCaseSensitive, true))
					{
						return true;
					}
				}
			}
			catch(Exception ex)
			{
				IHandledExceptionService exceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
				exceptionService.LogExceptionHandler(ex);
			}
			return false;
		}

		/// <summary>
		/// Returns the first FxCopMappingAttribute declared directly on the rule class, ignoring
		/// inherited ones, or null if there is none.
		/// </summary>
		private static FxCopMappingAttribute GetFxCopMappingAttribute(Type type)
		{
			object[] attributes = type.GetCustomAttributes(typeof(FxCopMappingAttribute), false);
			if(attributes != null)
			{
				if (attributes.Length > 0)
				{
					// always get the first one
					return attributes[0] as FxCopMappingAttribute;
				}
			}
			return null;
		}

		/// <summary>
		/// Return current element's case-sensitive.
		/// If the element has no type, member or parameter parent information, return true.
		/// </summary>
		/// <returns>bool</returns>
		private bool GetCaseSensitive(IElementInfo element)
		{
			if (element is ITypeInfo)
			{
				ITypeInfo typeInfo = (ITypeInfo)element;
				return typeInfo.CaseSensitive;
			}
			else if (element is IMemberInfo)
			{
				IMemberInfo memberInfo = (IMemberInfo)element;
				return memberInfo.CaseSensitive;
			}
			else if (element is IParameterInfo)
			{
				// A parameter takes the flag from its parent member. A parameter with no parent
				// falls through to true.
				IParameterInfo parameterInfo = (IParameterInfo)element;
				if (parameterInfo.Parent != null)
				{
					return parameterInfo.Parent.CaseSensitive;
				}
			}
			return true;
		}

		/// <summary>
		/// Collects the rules that have a type target matching the element, ignoring scope and
		/// suppressions. A rule with two matching targets is added twice.
		/// </summary>
		private RulesCollection GetRulesByTypeTarget(IElementInfo element)
		{
			RulesCollection rulesFound = new RulesCollection();

			int iCount = rulesEngine.Count;
			for (int i = 0; i < iCount; i++)
			{
				IRule rule = rulesEngine[i];
				Type[] typeTargets = rule.GetTypeTargets();
				int iTypeTargetsCount = typeTargets.Length;
				for (int j = 0; j < iTypeTargetsCount; j++)
				{
					Type ruleType = typeTargets[j];
					if (ruleType.IsInstanceOfType(element))
					{
						rulesFound.Add(rule);
					}
				}
			}
			return rulesFound;
		}

		/// <summary>
		/// Walks the attributes in order and lets the first one that matches the element decide.
		/// Scope, message ID and target each act as a filter only when set; a null or empty value
		/// matches anything. When an attribute also names this rule's category and check ID,
		/// valueSkip is returned. A null list or no match gives false.
		/// </summary>
		private bool SkipValidateImplementation(IRule rule, Type type, IElementInfo element, FxCopMappingAttribute[] fxcsups, bool bIsIncludeMemberTarget, bool bCaseSensitive, bool valueSkip)
		{
			if(fxcsups != null)
			{
				int sIndex = 0;
				int fxcsupsCount = fxcsups.Length;
				while(sIndex < fxcsupsCount)
				{
					FxCopMappingAttribute fxcsup = fxcsups[sIndex++];
					string sfCategory = fxcsup.Category;
					string[] sfCheckIds = fxcsup.GetRuleIds();
					string strfxcsupScope = fxcsup.Scope;
					string strfxcsupTarget = fxcsup.Target;
					string sfMessageId = fxcsup.MessageId;

					// [Scope, not set, applies to every scope]
					if(strfxcsupScope != null && strfxcsupScope.Length > 0)
					{
						// Elements with no scope name, for which SeparateScope returns null, pass
						// any scope filter.
						string[] scopeArr = SeparateScope(element);
						if(!ContainScopes(strfxcsupScope, scopeArr))
						{
							continue;
						}
					}

					// [MessageId, not set, applies to every message]
					if(sfMessageId != null && sfMessageId.Length > 0)
					{
						if(!CompareMessageID(sfMessageId, element))
						{
							continue;
						}
					}

					// [Target, not set, applies to every target]
					if(strfxcsupTarget != null && strfxcsupTarget.Length > 0)
					{
						// The scope is passed on because DecipherTarget splits a dotted target
						// into parent and name only for member scope.
						if(!CompareTarget(strfxcsupTarget, strfxcsupScope, sfMessageId, element))
						{
							continue;
						}
					}

					// compare category and check id
					if(SkipValidateCategoryImplementation(sfCategory, sfCheckIds, rule, type, bCaseSensitive, valueSkip))
					{
						// valueSkip also serves as the member-target switch of
						// SkipValidateCategoryImplementation, so with false only the namespace and
						// check ID comparison is made.
						return valueSkip;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Maps the element kind to the scope names a suppression may give. The order of the tests
		/// matters, because a method is also a member and is given both names. Unknown kinds return
		/// null.
		/// </summary>
		private string [] SeparateScope(IElementInfo element)
		{
			if (element is IParameterInfo)
			{
				return new string[1] {"parameter"};
			}
			else if (element is IMethodInfo)
			{
				// Skip method with member
				return new string[2] {"method", "member"};
			}
			else if (element is IMemberInfo)
			{
				return new string[1] { "member" };
			}
			else if (element is ITypeInfo)
			{
				return new string[1] { "type" };
			}
			else if (element is INamespaceInfo)
			{
				return new string[1] { "namespace" };
			}
			else if (element is IAssemblyInfo || element is IProjectInfo)
			{
				return new string[1] { "module" };
			}
			else if(element is IStatementInfo || element is IStatementElementInfo)
			{
				return new string[1] { "statement" };
			}
			else if(element is IExpressionInfo || element is IExpressionElementInfo)
			{
				return new string[1] { "expression" };
			}

			return null;
		}

		/// <summary>
		/// Tests, ignoring case, whether the suppression's scope is among the element's scope
		/// names. A null array matches any scope. For example, scope Member matches a method, whose
		/// names are method and member.
		/// </summary>
		private bool ContainScopes(string scopeString, string[] scopeArr)
		{
			if(scopeArr != null)
			{
				bool bContain = false;
				int iCount = scopeArr.Length;
				for (int i = 0; i < iCount; i++)
				{
					if (string.Equals(scopeString, scopeArr[i], StringComparison.OrdinalIgnoreCase))
					{
						bContain = true;
						break;
					}
				}
				if (!bContain)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Matches a suppression's category and first check ID against the rule class. The category
		/// must equal the rule type's namespace, compared ordinally and ignoring case only when the
		/// element is not case-sensitive. The check ID may then be empty, the rule ID, the class
		/// name, or the rule ID and class name joined by a colon, all compared ignoring case. Only
		/// the first check ID is used. A null or empty category matches nothing.
		/// </summary>
		private bool SkipValidateCategoryImplementation(string categoryString, string[] checkIdsStringArr, IRule rule, Type type, bool bCaseSensitive, bool bIsIncludeMemberTarget)
		{
			if(categoryString != null)
			{
				if (categoryString.Length == 0)
				{
					return false;
				}
				string strCheckIdCompare = checkIdsStringArr != null && checkIdsStringArr.Length > 0 ? checkIdsStringArr[0] : null;

				// Category
				if(categoryString.Length == type.Namespace.Length)
				{
					// A null or empty check-ID list never matches at this step, even when the
					// category does.
					if (string.Compare(categoryString, type.Namespace, bCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0 && strCheckIdCompare != null)
					{
						string sLongestName = null;
						if (strCheckIdCompare.Length == 0)
						{							
							return true;
						}
						if (strCheckIdCompare.Length == rule.ID.Length)
						{
							if (string.Compare(strCheckIdCompare, rule.ID, StringComparison.OrdinalIgnoreCase) == 0)
							{
								return true;
							}
						}
						if (strCheckIdCompare.Length == type.Name.Length)
						{
							if (string.Compare(strCheckIdCompare, type.Name, StringComparison.OrdinalIgnoreCase) == 0)
							{
								return true;
							}
						}
						// For example, rule ID R1 in class NameRule accepts R1, NameRule or
						// R1:NameRule.
						sLongestName = rule.ID + ":" + type.Name;
						if (strCheckIdCompare.Length == sLongestName.Length)
						{
							if (string.Compare(strCheckIdCompare, sLongestName,
								StringComparison.OrdinalIgnoreCase) == 0)
							{
								return true;
							}
						}
					}
				}

				// When the category or ID comparison fails, the rule class's own mapping attribute
				// is asked to match the category with all the check IDs.
				if (bIsIncludeMemberTarget)
				{
					// Customized CategoryName, custom rule target()
					FxCopMappingAttribute theAttribute = GetFxCopMappingAttribute(type);
					if (CompareCheckIdsTargetAttributeMemberTarget(categoryString, checkIdsStringArr, theAttribute))
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// True only when both the check-ID list and the attribute exist and the attribute's Match
		/// accepts the category with those IDs.
		/// </summary>
		private bool CompareCheckIdsTargetAttributeMemberTarget(string categoryString, string[] checkIdsStringArr, FxCopMappingAttribute theAttribute)
		{
			if(checkIdsStringArr != null)
			{
				if(theAttribute != null)
				{
					if(theAttribute.Match(categoryString, checkIdsStringArr))
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Parses the target string and compares its parts with the element or, for parameters and
		/// locals, with the member that contains them. Which parts must have been parsed depends on
		/// the element kind, and a missing part means no match. Types and namespaces match only a
		/// target that parsed into a parent alone, compared as a qualified name.
		/// </summary>
		private bool CompareTarget(string strfxcsupTarget, string strfxcsupScope, string sfMessageId, IElementInfo element)
		{
			string strElementParent = null;
			string strElementName = null;
			string[] strElementParameters = null;
			string strElementReturnType = null;

			// Convert target to target strings
			DecipherTarget(strfxcsupScope, strfxcsupTarget, ref strElementParent, ref strElementName, ref strElementParameters, ref strElementReturnType);

			// ILocalVariableInfo --> share the same logic in IParameterInfo
			if(element is ILocalVariableInfo)
			{
				// A local needs a parent, a name and a return type; its parameter list may be
				// absent.
				if(strElementParent != null && strElementName != null && strElementReturnType != null)
				{
					IMemberInfo parent = ((ILocalVariableInfo)element).Parent;

					if(CompareTargetLogic(parent, strElementParent, strElementName, strElementParameters, strElementReturnType))
					{
						return true;
					}	
				}
			}
			else if(element is IParameterInfo)
			{
				// A parameter's target must also carry a parameter list, so a target with empty
				// parentheses never matches a parameter.
				if(strElementParent != null && strElementName != null && strElementParameters != null && strElementReturnType != null)
				{
					IMemberInfo parent = ((IParameterInfo)element).Parent;

					if(CompareTargetLogic(parent, strElementParent, strElementName, strElementParameters, strElementReturnType))
					{
						return true;
					}	
				}
			}
			else if(element is IMemberInfo)
			{
				// Method, Property, Field
				if(strElementParent != null && strElementName != null)
				{
					IMemberInfo objMemberInfo = (IMemberInfo)element;
					if(CompareTargetLogic(objMemberInfo, strElementParent, strElementName, strElementParameters, strElementReturnType))
					{
						return true;
					}
				}
			}
			else if(element is ITypeInfo)
			{
				// Type, NestedType
				if(strElementParent != null && strElementName == null && strElementParameters == null && strElementReturnType == null)
				{
					ITypeInfo objTypeInfo = (ITypeInfo)element;
					// The third argument strips the global namespace prefix from the type's
					// qualified name before comparing.
					if(CompareString(strElementParent, objTypeInfo.FullyQualifiedName, true))
					{
						return true;
					}
				}
			}
			else if(element is INamespaceInfo)
			{
				// Namespace
				if(strElementParent != null && strElementName == null && strElementParameters == null && strElementReturnType == null)
				{
					INamespaceInfo objNamespaceInfo = (INamespaceInfo)element;
					if(CompareString(strElementParent, objNamespaceInfo.FullyQualifiedName, true))
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Matches a suppression's message ID against parameters and locals only. All other
		/// elements, and the message ID Member, give false.
		/// </summary>
		private bool CompareMessageID(string sfMessageId, IElementInfo element)
		{
			if(CompareString("Member", sfMessageId))
			{
				return false;
			}
			if(element is IParameterInfo)
			{
				if (sfMessageId.EndsWith("#", StringComparison.Ordinal))
				{
					int iIndex = -1;
					// format: parameter index followed by '#'
					string strParameterIndex = sfMessageId.Substring(0, sfMessageId.Length - 1);
					try
					{
						// A non-numeric prefix leaves iIndex at -1, so it never matches. For
						// example, 1# selects the method's second parameter, which matches only if
						// its name equals this parameter's name.
						iIndex = Int32.Parse(strParameterIndex);
					}
					catch (Exception)
					{

					}
					if (iIndex >= 0)
					{
						// Only parameters of methods can match. A parameter whose parent is not an
						// IMethodInfo gives false.
						IMethodInfo objFunctionInfo = ((IParameterInfo)element).Parent as IMethodInfo;
						if (objFunctionInfo != null)
						{
							IParameterInfo[] objParameterInfos = objFunctionInfo.GetParameters();
							if (objParameterInfos != null &&
								objParameterInfos.Length > iIndex)
							{
								if (CompareString(objParameterInfos[iIndex].Name, ((IParameterInfo)element).Name))
								{
									return true;
								}
							}
						}
					}
				}
			}
			else if(element is ILocalVariableInfo)
			{
				// For locals, the whole message ID is compared ordinally with the variable name.
				if(CompareString(((ILocalVariableInfo)element).Name, sfMessageId))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Decipher the strings by target
		/// </summary>
		private void DecipherTarget(string strfxcsupScope, string target, ref string strElementParent, ref string strElementName, ref string[] strElementParameters, ref string strElementReturnType)
		{
			// Worked example: N.C.M(System.Int32,System.String):System.Void gives parent N.C, name
			// M, parameters System.Int32 and System.String, and return type System.Void. Any part
			// not found keeps its incoming value, which every caller sets to null.
			if(target != null)
			{
				// target format: Parent.Name(ParameterType,ParameterType):ReturnType
				if(target.Length > 0)
				{
					int iBreakBeforeTypeParameters = target.IndexOf('(');
					if(iBreakBeforeTypeParameters > 0)
					{
						// LastIndexOf searches backwards from the opening parenthesis, so dots
						// inside the parameter list are ignored.
						int iPackageIndex = target.LastIndexOf('.', iBreakBeforeTypeParameters);
						if(iPackageIndex > 0)
						{
							strElementParent = target.Substring(0, iPackageIndex);
							if (strElementParent.Length > 0)
							{
								// A doubled dot before the name is trimmed. For example,
								// N.C..ctor() gives parent N.C and name ctor, which
								// IsEqualMemberName accepts for constructors.
								if (strElementParent[strElementParent.Length - 1] == '.')
								{
									strElementParent = strElementParent.Substring(0, strElementParent.Length - 1);
								}
							}
							// Nested-type separators become dots, so N.Outer+Inner is compared as
							// N.Outer.Inner.
							strElementParent = strElementParent.Replace('+', '.');
							strElementName = target.Substring(iPackageIndex + 1, iBreakBeforeTypeParameters - iPackageIndex - 1);
						}
						if(iBreakBeforeTypeParameters > 0)
						{
							int iBreakAfterTypeParameters = target.IndexOf(')', iBreakBeforeTypeParameters);
							if(iBreakAfterTypeParameters > 0)
							{
								string strParameters = target.Substring(iBreakBeforeTypeParameters+1, iBreakAfterTypeParameters-1-iBreakBeforeTypeParameters);
								if(strParameters != null)
								{
									strElementParameters = strParameters.Split(',');

									// Empty or blank parentheses yield null parameters. A
									// non-empty list yields its comma-separated entries without
									// trimming.
									if(strElementParameters != null && strElementParameters.Length == 1)
									{
										// In order to distinguish NoParameters from NullParameters
										if (string.Equals(strElementParameters[0].Trim(), string.Empty))
										{
											strElementParameters = null;
										}
									}
								}

								// the left string is return type
								int iBreakAfterColon = target.IndexOf(':', iBreakAfterTypeParameters);
								// Without a colon after the closing parenthesis, the return type
								// stays null.
								if(iBreakAfterColon > 0)
								{
									strElementReturnType = target.Substring(iBreakAfterColon+1).Trim();
									return;
								}
							}
						}
					}
					else
					{
						// iBreakBeforeTypeParameters == -1, not a method, it is a field or a type.
						if(CompareString(strfxcsupScope,"member"))
						{
							// With member scope, a dotted target without parentheses splits at its
							// last dot, so N.C.F gives parent N.C and name F. The scope must equal
							// member exactly, including case.
							int iPackageIndex = target.LastIndexOf('.');
							if(iPackageIndex > 0)
							{
								strElementParent = target.Substring(0, iPackageIndex);
								if (strElementParent.Length > 0)
								{
									if (strElementParent[strElementParent.Length - 1] == '.')
									{
										strElementParent = strElementParent.Substring(0, strElementParent.Length - 1);
									}
								}
								strElementParent = strElementParent.Replace('+', '.');
								strElementName = target.Substring(iPackageIndex + 1, target.Length - iPackageIndex - 1); 
								return;
							}
						}
						else
						{
							// Any other scope treats the whole target as the parent, as for a type
							// or namespace. A member-scope target without a dot sets nothing.
							strElementParent = target;
							strElementParent = strElementParent.Replace('+', '.');
						}
					}
				}
			}
		}
		private bool CompareString(string string1, string string2)
		{
			return CompareString(string1, string2, false);
		}
		/// <summary>
		/// Tests ordinal, case-sensitive equality, where null never matches. With bipackageCompare,
		/// the global namespace name plus a dot is first removed from the front of string2 when
		/// string2 is longer than that prefix.
		/// </summary>
		private bool CompareString(string string1, string string2, bool bipackageCompare)
		{
			if(bipackageCompare)
			{
				// Remove the global namespace prefix from string2
				IParserService objCodeInfoService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));

				string strPrefix = objCodeInfoService.GlobalNamespace+ ".";
				if(string2.Length > strPrefix.Length)
				{
					if (string2.StartsWith(strPrefix, StringComparison.Ordinal))
					{
						string2 = string2.Substring(strPrefix.Length);
					}
				}
			}
			if(string1 != null && string2 != null)
			{
				if(string.Equals(string1, string2))
				{
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Matches the target parts against a member: first its declaring element's qualified name
		/// against the parent, then the member name, then the return type, and for methods the
		/// parameter count. The return type is compared only when both sides have one.
		/// </summary>
		private bool CompareTargetLogic(IMemberInfo parentMemberInfo, string strElementParent, string strElementName, string [] strElementParameters, string strElementReturnType)
		{
			if(parentMemberInfo != null)
			{
				if(parentMemberInfo.Parent != null)
				{
					if (CompareString(strElementParent, parentMemberInfo.Parent.FullyQualifiedName, true))
					{
						if (IsEqualMemberName(strElementName, parentMemberInfo))
						{
							if (strElementReturnType != null)
							{
								if (parentMemberInfo.ReturnType != null)
								{
									if (!CompareTargetReturnType(strElementReturnType, parentMemberInfo.ReturnType.FullyQualifiedName))
									{
										return false;
									}
								}
							}

							// Compare the parameter count of methods
							IMethodInfo objFunctionInfo = parentMemberInfo as IMethodInfo;
							if(objFunctionInfo != null)
							{
								IParameterInfo[] objParameterInfos = objFunctionInfo.GetParameters();
								// A null parameter list on one side but not the other fails;
								// otherwise the lengths must be equal. For example, target
								// (System.Int32) against a two-parameter method fails.
								if(objParameterInfos != null && strElementParameters == null)
								{
									return false;
								}
								else if(objParameterInfos == null && strElementParameters != null)
								{
									return false;
								}
								else if(objParameterInfos != null && strElementParameters != null)
								{
									if(objParameterInfos.Length != strElementParameters.Length)
									{
										return false;
									}

									// Not cater for DataType for the time being
								}
							}
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Constructors and destructors match only the names ctor or cctor. Every other member is
		/// compared ordinally with its DisplayName.
		/// </summary>
		private bool IsEqualMemberName(string strElementName, IMemberInfo objMemberInfo)
		{
			IMethodInfo objFunctionInfo = objMemberInfo as IMethodInfo;
			if(objFunctionInfo != null)
			{
				if(objFunctionInfo.IsConstructor || objFunctionInfo.IsDestructor)
				{
					if (CompareString(strElementName, "ctor") ||
						CompareString(strElementName, "cctor"))
					{
						return true;
					}
					return false;
				}
			}
			if (CompareString(strElementName, objMemberInfo.DisplayName))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Accepts an exact match, or a target type that is longer than the member's return type
		/// name and ends with it. For example, target System.Void matches a return type written as
		/// Void.
		/// </summary>
		private bool CompareTargetReturnType(string strElementReturnType, string strReturnFullyQualifiedName)
		{
			if (strElementReturnType != null)
			{
				if (strReturnFullyQualifiedName != null)
				{
					if (string.Equals(strElementReturnType, strReturnFullyQualifiedName))
					{
						return true;
					}
					if (strElementReturnType.Length > strReturnFullyQualifiedName.Length)
					{
						if (strElementReturnType.EndsWith(strReturnFullyQualifiedName))
						{
							return true;
						}
					}
				}
			}
			return false;
		}
		#region AssemblyResolve
		/// <summary>
		/// Resolves the assemblies required while reading rule assemblies.
		/// </summary>
		public Assembly AssemblyResolveEventHandler(Object sender, ResolveEventArgs args)
		{
			if (args != null)
			{
				string requiredAssemblyName = args.Name;
				if (requiredAssemblyName.IndexOf(',') > 0)
				{
					requiredAssemblyName = requiredAssemblyName.Substring(0, requiredAssemblyName.IndexOf(','));
				}
				// The lowercased name is used both for matching and for the probed file name.
				requiredAssemblyName = requiredAssemblyName.ToLower(CultureInfo.CurrentCulture);
				Assembly[] loadedAssemblies = AppDomain.CurrentDomain.GetAssemblies();
				if (loadedAssemblies != null)
				{
					foreach (Assembly loadedAssembly in loadedAssemblies)
					{
						string loadedAssemblyCompleteName = loadedAssembly.FullName;
						if (loadedAssemblyCompleteName.IndexOf(',') > 0)
						{
							loadedAssemblyCompleteName = loadedAssemblyCompleteName.Substring(0, loadedAssemblyCompleteName.IndexOf(','));
						}
						if ((requiredAssemblyName != null) && (loadedAssemblyCompleteName != null))
						{
							// Equal lengths are checked first as a cheap filter before the
							// case-insensitive comparison.
							if ((requiredAssemblyName.Length == loadedAssemblyCompleteName.Length) && (String.Compare(loadedAssemblyCompleteName, requiredAssemblyName, true, CultureInfo.CurrentCulture) == 0))
							{
								UnhandledExceptionManager.LogHandler("AssemblyResolveEventHandler: required: " + args.Name + ", found: " + loadedAssembly.FullName);
								return loadedAssembly;
							}
						}
					}
				}
				string resolvePath = System.IO.Path.Combine(FileUtilityService.IdePath, requiredAssemblyName + DLL_EXTENTION);
				if (!File.Exists(resolvePath))
				{
					resolvePath = System.IO.Path.Combine(FileUtilityService.IdePrivateAssembliesPath, requiredAssemblyName + DLL_EXTENTION);
					if (!File.Exists(resolvePath))
					{
						resolvePath = System.IO.Path.Combine(FileUtilityService.InstalledAppPath, requiredAssemblyName + DLL_EXTENTION);
						if (!File.Exists(resolvePath))
						{
							resolvePath = System.IO.Path.Combine(System.IO.Path.Combine(FileUtilityService.InstalledAppPath, "Rules"), requiredAssemblyName + DLL_EXTENTION);
						}
					}
				}
				// Only the first existing candidate is loaded; later folders are tried only when
				// the earlier ones lack the file.
				if (File.Exists(resolvePath))
				{
					return Assembly.LoadFrom(resolvePath);
				}
			}
			return null;
		}
		#endregion

		/// <summary>
		/// True for the last _bottomAddedRuleCount indexes, where BeforeAnalyze appends the naming
		/// rules. For example, count 5 with 2 naming rules gives true for indexes 3 and 4.
		/// </summary>
		private bool IsNotManagedByASyncFactory(int index, int count)
		{
			return (index >= count - _bottomAddedRuleCount);
		}

		/// <summary>
		/// A single category must match the target as a whole, ignoring case. A semicolon-separated
		/// list matches when the target occurs anywhere in it, through a case-sensitive substring
		/// search; for example, Design;Naming contains Naming. A null category never matches.
		/// </summary>
		private static bool ContainsCategory(string Category, string targetCategory)
		{
			if (Category != null)
			{
				if (Category.IndexOf(';') < 0)
				{
					return string.Equals(Category, targetCategory, StringComparison.OrdinalIgnoreCase);
				}
				else
				{
					return Category.IndexOf(targetCategory) >= 0;
				}
			}
			return false;
		}

		#region SubscribeToRuleOptionIndexChanged
		/// <summary>
		/// Only naming rules record entries. A later rule overwrites the value for an element
		/// already in the table, and the key form matches the lookup in IsCorrectionOptionAdded.
		/// </summary>
		private void AddHTCorrectionOption(IRule rule, IElementInfo element)
		{
			// Add pair for TypeInfo name or element as key, rule as value
			if (ContainsCategory(rule.Category, "Naming"))
			{
				if (element is ITypeInfo)
				{
					ITypeInfo typeInfo = (ITypeInfo)element;
					if (typeInfo.FullyQualifiedName != null)
					{
						if (typeInfo.FullyQualifiedName.Length > 0)
						{
							htAssemblyElementsCorrectionOption[typeInfo.FullyQualifiedName] = rule;
							return;
						}
					}
				}

				htAssemblyElementsCorrectionOption[element] = rule;
			}
		}

		/// <summary>
		/// Called only after the rule has fired, before Validate returns the instance.
		/// </summary>
		private void SubscribeToRuleOptionIndexChanged(IRule rule)
		{
			if (ContainsCategory(rule.Category, "Naming") || ContainsCategory(rule.Category, "Spelling"))
			{
				rule.SubscribeToCorrectionOptionIndexChanged();
			}
		}
		#endregion

		/// <summary>
		/// Chooses the type to build for each serialized type name during Deserialize. It prefers
		/// an already loaded assembly whose full name equals the requested one, ignoring case;
		/// otherwise it loads the assembly by name. Errors are logged and lead to null.
		/// </summary>
		private sealed class RuleTypeBinder : SerializationBinder
		{
			public override Type BindToType(string assemblyName, string typeName)
			{
				Assembly [] loadedAssemblies = AppDomain.CurrentDomain.GetAssemblies();
				if (loadedAssemblies != null)
				{
					foreach (Assembly loadedAssembly in loadedAssemblies)
					{
						if (assemblyName != null)
						{
							if (loadedAssembly.FullName != null)
							{
								if (assemblyName.Length == loadedAssembly.FullName.Length)
								{	
									if (string.Compare(assemblyName, loadedAssembly.FullName, StringComparison.OrdinalIgnoreCase) == 0)
									{
										try
										{
											// GetType returns null rather than throwing when the
											// type name is absent. In that case BindToType returns
											// null without trying any other assembly.
											return loadedAssembly.GetType(typeName);
										}
										catch (Exception error)
										{
											IHandledExceptionService exceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
											exceptionService.LogExceptionHandler(error);
										}
									}
								}
							}
						}
					}
				}

				Assembly loadedAssembly1 = null;
				try
				{
					// Reached only when no loaded assembly has the exact full name. A load failure
					// is logged and leaves the result null.
					loadedAssembly1 = Assembly.Load(assemblyName);
				}
				catch (FileLoadException ex3)
				{
					IHandledExceptionService exceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
					exceptionService.LogHandler(ex3.ToString());
				}
				catch (Exception ex)
				{
					IHandledExceptionService exceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
					exceptionService.HandledExceptionHandler(ex);
				}
				if (loadedAssembly1 != null)
				{
					try
					{
						return loadedAssembly1.GetType(typeName);
					}
					catch (Exception ex)
					{
						IHandledExceptionService exceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
						exceptionService.LogExceptionHandler(ex);
					}
				}
				return null;
			}
		}
	}
}
#pragma warning restore
