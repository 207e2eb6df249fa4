using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace TalreLio.Core
{
    public sealed class OutputMessages
    {
		public const string OutputWindowLinePattern = "{0}({1},{2}) : {3}";
		public const string ReferencingCannotFindAssemblyError = "  error: Cannot find assembly reference '{0}'";
		public const string ReferencingCannotLoadComReferenceError = "  error: Cannot load COM reference '{0}' ({1}) from location {2}";
		public const string AnalyzingSucceedDone = "\n\n  ---------------------- Done ----------------------\n\n  Analysis: {0} violations reported, {1} skipped\n\n";
		public const string AnalyzingFailedDone = "\n\n  ---------------------- Done ----------------------\n\n  Analysis: {0} failed\n\n";
		public const string PerformingMainNamespaceAnalyzing = "\n  Analyzing namespaces...\n";
		public const string AnalyzingNamespaceComplete = "  Namespace analysis complete --  {0} violations\n\n";
		public const string AnalyzingStart = "\n  ------ Analysis started: Project: {0} ------";
		public const string AnalyzingProjectFile = "\n  Analyzing file - {0}";
		public const string AnalyzingProjectFileError = "\n  error: {0} (line: {1}, col: {2}) : {3}";
		public const string AnalyzingComplete = "\n\n  Analysis complete --  {0} violations, {1} errors\n";
		public const string PerformingMainAnalyzing = "\n  Analyzing...";
		public const string ProjectFileError = "\n  error: {0} : {1}";
		public const string ParsingSolutionStart = "  ------ Parsing started: Solution: {0} ------\n";
		public const string ParsingStart = "  ------ Parsing started: Project: {0} ------\n";
		public const string ParsingReferences = "\n  Parsing references...";
		public const string ParsingReference = "\n  Loading metadata from '{0}' reference...";
		public const string ParsingReferenceError = "\n  error: Cannot load metadata from '{0}' reference...";
		public const string PerformingMainParsing = "  Parsing...";
		public const string ParsingProjectFile = "  Parsing file - {0}";
		public const string ParsingProjectFileParseError = "\n  error: unexpected error during parsing file - {0}";
		public const string ParsingProjectFileError = "\n  error: {0} (line: {1}, col: {2}) : {3}";
		public const string ParsingComplete = "\n\n  Parsing complete -- {0} errors\n\n";
		public const string ParsingSucceedDone = "  ---------------------- Done ----------------------\n\n  Parsing complete -- {0} errors\n\n";
		public const string ParsingFailedDone = "  ---------------------- Done ----------------------\n\n  Parsed: {0} failed\n\n";
		public const string CorrectingStart = "\n  ------ Correction started: ------\n";
		public const string CorrectingSearchingIdentifiers = "  Searching \"{0}\" identifiers...";
		public const string CorrectingBackupFile = "  Performing file backup: {0}";
		public const string RenamingTransactionStarted = "\n  ------ Start saving transaction ------ ";
		public const string RenamingTransactionCommitted = "  Saving transaction committed.";
		public const string RenamingRollbackTransaction = "  Rollback saving transaction.";
		public const string CorrectingTransactionStarted = "\n  ------ Start saving transaction ------ ";
		public const string CorrectingTransactionCommitted = "  Saving transaction committed.";
		public const string CorrectingRollbackTransaction = "  Rollback saving transaction.";
		public const string CorrectingSaveIdentifiersProcess = "  Performing identifiers save...\n";
		public const string CorrectingReplacingIdentifierProcess = "  Replaced identifier '{0}' with new name '{1}' at line {2}, col {3} ...";
		public const string CorrectingSaveIdentifiersComplete = "\n  Identifiers save complete: {0} replaced, {1} skipped\n";
		public const string CorrectingMainRestoring = "  Performing main restoring...";
		public const string CorrectingFailedDone = "\n  ---------------------- Done ----------------------\n\n  Correct failed\n\n";
		public const string CorrectingCancelledDone = "\n  ---------------------- Done ----------------------\n\n  Correction was cancelled by user\n\n";
		public const string CorrectingSucceedDone = "\n  ---------------------- Done ----------------------\n\n  Corrected: {0} corrected, {1} failed, {2} skipped\n\n";
		public const string CorrectingCannotCorrectInThisVersion = "  Correction for this type of violation is not supported in this version.";
		public const string CorrectingUnexpectedCorrectError = "  error: unexpected error, {0}";
		public const string CorrectingCannotCorrectTitle = "  Violation correction";
		public const string CorrectingCannotFindIdentifier = "  error: Cannot find identifier at: line {0}, column {1}, offset {2}.";
		public const string CorrectingCannotResolveIdentifierWarning = "  warning: Cannot resolve identifier: file {0}, line {1}, col {2}.";
		public const string CorrectingIdentifierSearchingErrorsMessage = "  Identifier searching process was completed with warnings or errors.\nWould you like to proceed?";
		public const string EncapsulateFieldStart = "  ------ Encapsulate Field operation started: ------\n\n";
		public const string EncapsulateFieldInsertNewProperty = "  Inserted new property '{0}' ...\n";
		public const string EncapsulateFieldInsertNewPropertyDescription = "  Inserted new property '{0}' in file '{1}' at line {2} ...";
		public const string EncapsulateFieldReplacingIdentifier = "  Replaced field identifier '{0}' with property name '{1}' ...\n";
		public const string EncapsulateFieldReplacingIdentifierDescription = "  Replaced field identifier '{0}' with property name '{1}' in file '{2}' at line {3}, col {4} ...";
		public const string EncapsulateFieldFailedDone = "\n  ---------------------- Done ----------------------\n  Encapsulate Field operation failed\n";
		public const string EncapsulateFieldSucceedDone = "\n  ---------------------- Done ----------------------\n  Encapsulate Field operation was done successfully.\n";
		public const string MethodToPropertyStart = "\n  ------ Method To Property operation started: ------\n\n";
		public const string MethodToPropertyInsertNewProperty = "  Inserted new property '{0}' ...\n";
		public const string MethodToPropertyInsertNewPropertyDescription = "  Inserted new property '{0}' in file '{1}' at line {2} ...";
		public const string MethodToPropertyReplacingIdentifier = "  Replaced method '{0}' invocation with property '{1}' access ...\n";
		public const string MethodToPropertyReplacingIdentifierDescription = "  Replaced method '{0}' invocation with property '{1}' access in file '{2}' at line {3}, col {4} ...";
		public const string MethodToPropertyFailedDone = "\n  ---------------------- Done ----------------------\n  Method To Property operation failed\n";
		public const string MethodToPropertySucceedDone = "\n  ---------------------- Done ----------------------\n  Method To Property operation was done successfully.\n";
		public const string PropertyToMethodStart = "\n  ------ Property To Method operation started: ------\n\n";
		public const string PropertyToMethodInsertNewMethod = "  Inserted new method '{0}' ...\n";
		public const string PropertyToMethodInsertNewMethodDescription = "  Inserted new method '{0}' in file '{1}' at line {2} ...";
		public const string PropertyToMethodReplacingIdentifier = "  Replaced property '{0}' access with method '{1}' invocation ...\n";
		public const string PropertyToMethodReplacingIdentifierDescription = "  Replaced property '{0}' access with method '{1}' invocation in file '{2}' at line {3}, col {4} ...";
		public const string PropertyToMethodFailedDone = "\n  ---------------------- Done ----------------------\n  Property To Method operation failed\n";
		public const string PropertyToMethodSucceedDone = "\n  ---------------------- Done ----------------------\n  Property To Method operation was done successfully.\n";
		public const string ExtractInterfaceStart = "\n  ------ Extract Interface operation started: ------\n\n";
		public const string ExtractInterfaceAddInterface = "  Added new interface '{0}' in file '{1}' ...\n";
		public const string ExtractInterfaceUpdateMember = "  Updated member '{0}' which implements interface member '{1}' ...\n";
		public const string ExtractInterfaceUpdateMemberDescription = "  Updated member '{0}' which implements interface member '{1}' in file '{2}' at line {3}, col {4} ...";
		public const string ExtractInterfaceFailedDone = "\n  ---------------------- Done ----------------------\n  Extract Interface operation failed\n";
		public const string ExtractInterfaceSucceedDone = "\n  ---------------------- Done ----------------------\n  Extract Interface operation was done successfully.\n";
		public const string ExtractMethodStart = "\n  ------ Extract Method operation started: ------\n\n";
		public const string ExtractMethodAddInterface = "  Added new method '{0}' in file '{1}' ...\n";
		public const string ExtractMethodInsertMethod = "  Inserted new method '{0}' ...\n";
		public const string ExtractMethodInsertMethodDescription = "  Inserted new method in file '{0}' at line {1}, col {2} ...";
		public const string ExtractMethodUpdateMethodInvoke = "  Inserted method invocation ...\n";
		public const string ExtractMethodUpdateMethodInvokeDescription = "  Inserted method invocation in file '{0}' at line {1}, col {2} ...";
		public const string ExtractMethodFailedDone = "\n  ---------------------- Done ----------------------\n  Extract Method operation failed\n";
		public const string ExtractMethodSucceedDone = "\n  ---------------------- Done ----------------------\n  Extract Method operation was done successfully.\n";
		public const string DecomposeConditionalStart = "\n  ------ Decompose Conditional operation started: ------\n\n";
		public const string DecomposeConditionalAddInterface = "  Added new function '{0}' in file '{1}' ...\n";
		public const string DecomposeConditionalInsertMethod = "  Inserted new function '{0}' ...\n";
		public const string DecomposeConditionalInsertMethodDescription = "  Inserted new function in file '{0}' at line {1}, col {2} ...";
		public const string DecomposeConditionalUpdateMethodInvoke = "  Inserted function call ...\n";
		public const string DecomposeConditionalUpdateMethodInvokeDescription = "  Inserted function call in file '{0}' at line {1}, col {2} ...";
		public const string DecomposeConditionalFailedDone = "\n  ---------------------- Done ----------------------\n  Decompose Conditional operation failed\n";
		public const string DecomposeConditionalSucceedDone = "\n  ---------------------- Done ----------------------\n  Decompose Conditional operation was done successfully.\n";
		public const string RenamingStart = "\n  ------ Renaming operation started: ------\n\n";
		public const string RenamingReplacingIdentifier = "  Replaced identifier ...\n";
		public const string RenamingReplacingIdentifierDescription = "  Replaced identifier in file '{0}' at line {1}, col {2} ...";
		public const string RenamingFailedDone = "\n  ---------------------- Done ----------------------\n  Renaming operation failed\n\n";
		public const string RenamingSucceedDone = "\n  ---------------------- Done ----------------------\n  Renaming operation was done successfully.\n";
		public const string IntroduceConstantStart = "\n  ------ Introduce Constant operation started: ------\n\n";
		public const string IntroduceConstantAddConstant = "  Added new constant ...\n";
		public const string IntroduceConstantAddConstantDescription = "  Added new constant in file '{0}' at line {1}, col {2} ...";
		public const string IntroduceConstantReplacingLiteral = "  Replaced literal ...\n";
		public const string IntroduceConstantReplacingLiteralDescription = "  Replaced literal in file '{0}' at line {1}, col {2} ...";
		public const string IntroduceConstantFailedDone = "\n  ---------------------- Done ----------------------\n  Introduce Constant operation failed\n";
		public const string IntroduceConstantSucceedDone = "\n  ---------------------- Done ----------------------\n  Introduce Constant operation was done successfully.\n";
		public const string AddParameterStart = "\n  ------ Add parameter operation started: ------\n\n";
		public const string AddParameterAddParameter = "  Added new parameter ...\n";
		public const string AddParameterAddParameterDescription = "  Added new parameter in file '{0}' at line {1}, col {2} ...";
		public const string AddParameterAddArgument = "  Inserted argument ...\n";
		public const string AddParameterAddArgumentDescription = "  Inserted argument in file '{0}' at line {1}, col {2} ...";
		public const string AddParameterFailedDone = "\n  ---------------------- Done ----------------------\n  Add parameter operation failed\n";
		public const string AddParameterSucceedDone = "\n  ---------------------- Done ----------------------\n  Add parameter operation was done successfully.\n";
		public const string PromoteLocalVariableToParameterStart = "\n  ------ Promote local variable to parameter operation started: ------\n\n";
		public const string PromoteLocalVariableToParameterAddParameter = "  Adding new parameter ...\n";
		public const string PromoteLocalVariableToParameterAddParameterDescription = "  Added new parameter in file '{0}' at line {1}, col {2} ...";
		public const string PromoteLocalVariableToParameterAddArgument = "  Inserted argument ...\n";
		public const string PromoteLocalVariableToParameterAddArgumentDescription = "  Inserted argument in file '{0}' at line {1}, col {2} ...";
		public const string PromoteLocalVariableToParameterFailedDone = "\n  ---------------------- Done ----------------------\n  Promote local variable to parameter operation failed\n";
		public const string PromoteLocalVariableToParameterSucceedDone = "\n  ---------------------- Done ----------------------\n  Promote local variable to parameter operation was done successfully.\n";
		public const string ParameterAddUsing = "  Inserted using directive to type ...\n";
		public const string ParameterAddUsingDescription = "  Inserted using directive in file '{0}' at line {1}, col {2} ...";
		public const string InlineVariableStart = "\n  ------ Inline variable operation started: ------\n\n";
		public const string InlineVariableReplacingIdentifier = "  Replaced identifier ...\n";
		public const string InlineVariableReplacingIdentifierDescription = "  Replaced identifier in file '{0}' at line {1}, col {2} ...";
		public const string InlineVariableFailedDone = "\n  ---------------------- Done ----------------------\n  Inline variable operation failed\n";
		public const string InlineVariableSucceedDone = "\n  ---------------------- Done ----------------------\n  Inline variable operation was done successfully.\n";
		public const string RemoveParametersStart = "\n  ------ Remove parameters operation started: ------\n\n";
		public const string RemoveParametersRemove = "  Removing parameter ...\n";
		public const string RemoveParametersRemoveDescription = "  Removing parameter in file '{0}' at line {1}, col {2} ...";
		public const string RemoveParametersFailedDone = "\n  ---------------------- Done ----------------------\n  Remove parameters operation failed\n";
		public const string RemoveParametersSucceedDone = "\n  ---------------------- Done ----------------------\n  Remove parameters operation was done successfully.\n";
		public const string ReorderParametersStart = "\n  ------ Reorder parameters operation started: ------\n\n";
		public const string ReorderParametersSwapParameters = "  Reordering parameters ...\n";
		public const string ReorderParametersSwapParametersDescription = "  Reordering parameters in file '{0}' at line {1}, col {2} ...";
		public const string ReorderParametersFailedDone = "\n  ---------------------- Done ----------------------\n  Reorder parameters operation failed\n";
		public const string ReorderParametersSucceedDone = "\n  ---------------------- Done ----------------------\n  Reorder parameters operation was done successfully.\n";
		public const string UndoStart = "\n  ------ Undo operation started: ------\n\n";
		public const string UndoRestoringProjectFile = "  Restoring project file '{0}' ...\n";
		public const string UndoFailedDone = "\n  ---------------------- Done ----------------------\n  Undo operation failed\n";
		public const string UndoSucceedDone = "\n  ---------------------- Done ----------------------\n  Undo operation was done successfully.\n";
		public const string RedoStart = "\n  ------ Redo operation started: ------\n\n";
		public const string RedoReplacingProjectFile = "  Replaced project file ...\n";
		public const string RedoFailedDone = "\n  ---------------------- Done ----------------------\n  Redo operation failed\n";
		public const string RedoSucceedDone = "\n  ---------------------- Done ----------------------\n  Redo operation was done successfully.\n";
		public const string MoveTypeStart = "\n  ------ Move Type operation started: ------\n\n";
		public const string MoveTypeReplacing = "  Replaced type reference ...\n";
		public const string MoveTypeReplacingDescription = "  Replaced type reference in file '{0}' at line {1}, col {2} ...";
		public const string MoveTypeDeleting = "  Delete namespace reference ...\n";
		public const string MoveTypeDeletingDescription = "  Delete namespace reference in file '{0}' at line {1}, col {2} ...";
		public const string MoveTypeInserting = "  Insert type reference ...\n";
		public const string MoveTypeInsertingDescription = "  Insert type reference in file '{0}' at line {1}, col {2} ...";
		public const string MoveTypeAddNewNamespaceDescription = "  Added new namespace in file '{0}' at line {1}, col {2} ...";
		public const string MoveTypeAddNewNamespace = "  Added new namespace '{0}' in file '{1}' ...\n";
		public const string MoveTypeUpdateMember = "  Updated member '{0}' which implements interface member '{1}' ...\n";
		public const string MoveTypeUpdateMemberDescription = "  Updated member '{0}' which implements interface member '{1}' in file '{2}' at line {3}, col {4} ...";
		public const string MoveTypeFailedDone = "\n  ---------------------- Done ----------------------\n  Move Type operation failed\n";
		public const string MoveTypeSucceedDone = "\n  ---------------------- Done ----------------------\n  Move Type operation was done successfully.\n";
		public const string UnexpectedError = "  error: {0}\n";
		public const string Warning = "  warning: {0}\n";

		public OutputMessages()
		{
		}
    }

    public sealed class StatusBarMessages
    {
		public const string AnalyzingProject = "Analyzing {0} project...";
		public const string LoadingProject = "Loading {0} project...";
		public const string GacAssembliesCollecting = "Loading references...";
		public const string Ready = "Ready";
		public const string UpdatingReference = "Updating references for {0} project...";
		public const string LoadAssembly = "Loading assembly {0}...";
		public const string LoadCachedReference = "Loading reference {0}...";
		public const string UnloadReference = "Unloading reference {0}...";
		public const string CacheReference = "Caching reference {0}...";
		public const string OpenSolution = "Opening solution...";
		public const string OpenFiles = "Opening files...";
		public const string ParsingProject = "Parsing {0} project...";
		public const string LoadingSystemAssemblies = "Framework assemblies loading...";
		public const string UpdatingReferences = "Updating references...";
		public const string GeneratingDocument = "Generating document...";
		public const string ExportingDocument = "Exporting document...";
		public const string GeneratingOutlineInfo = "Generating outline information...";
		public const string PopulatingClassView = "Populating Class View...";
		public const string PopulatingSolutionExplorer = "Populating Solution Explorer...";
		public const string LoadProjectReferences = "Loading references for {0} project...";

		public StatusBarMessages()
		{
		}
    }

}

namespace ErrorReporting
{
		[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
		[DebuggerNonUserCode()]
		internal sealed class ResourceStrings
		{
			private static ResourceManager resourceMan;
			private static CultureInfo resourceCulture;
		
			internal ResourceStrings()
			{
			}
		
			[EditorBrowsable(EditorBrowsableState.Advanced)]
			internal static ResourceManager ResourceManager
			{
				get 
				{
					if (object.ReferenceEquals(resourceMan, null))
					{
						ResourceManager resourceManager = new ResourceManager(typeof(ResourceStrings).FullName, typeof(ResourceStrings).Assembly);
						resourceMan = resourceManager;
					}
					return resourceMan;
				}
			}
		
			[EditorBrowsable(EditorBrowsableState.Advanced)]
			internal static CultureInfo Culture
			{
				get
				{
					return resourceCulture;
				}
				set
				{
					resourceCulture = value;
				}
			}

			internal static byte[] EmptyDb
			{
				get { return ((byte[])(ResourceManager.GetObject("EmptyDb", resourceCulture))); }
			}
    }

}
