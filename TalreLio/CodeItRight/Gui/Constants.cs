/*
 * Holds compile-time constants for the GUI layer: namespace names, a default for instant review,
 * user-facing validation and warning texts, dialog caption patterns, a default list of excluded
 * region names, and setting key names in the nested Property class. Every value is a const, so the
 * compiler copies it into each place that uses it, and nothing here runs at run time. Texts
 * containing {0} or {1} are composite-format patterns and must go through string.Format with
 * matching arguments before display, or the braces show up literally.
 */
using System;

namespace TalreLio.CodeItRight.Gui {
	/// <summary>
	/// Sealed, with only a private constructor, so it is never instantiated and serves purely as a
	/// container of constants and nested classes.
	/// </summary>
	public sealed class Constants {
		internal sealed class NamespaceNames {
			private NamespaceNames() { }

			/// <summary>
			/// A public const inside an internal class is still reachable only within this
			/// assembly, because the containing type limits its accessibility.
			/// </summary>
			public const string RootNamespace  = "TalreLio.CodeItRight";
			/// <summary>
			/// Evaluates to "TalreLio.CodeItRight.Gui".
			/// </summary>
			public const string GuiNamespace   = RootNamespace + ".Gui";
		}

		/// <summary>
		/// Public const values are copied into referencing assemblies when those assemblies
		/// compile, so a change to this default reaches other assemblies only after they are
		/// rebuilt.
		/// </summary>
		public const bool InstantReviewDefaultValue  = true;

		#region Validation constants
		internal const string InvalidNameMessage            = "The name you entered is invalid.";
		internal const string EmptyNameMessage              = "The name is empty.";
		internal const string IncorrectNameMessage          = "The name is incorrect.";
		internal const string NameSameAsOldMessage          = "The name cannot be the same as old name.";
		internal const string NameConflictMessage           = "The name conflicts with another code element name.";
		/// <summary>
		/// Built at compile time from NameConflictMessage plus a CRLF and a question, so editing
		/// the base text changes both messages.
		/// </summary>
		internal const string NameConflictContinueMessage   = NameConflictMessage + "\r\nDo you want to continue?";
		/// <summary>
		/// Takes two format arguments in order: formatting with "a" and "b" gives "The name 'a'
		/// conflicts with language keyword and will be changed on 'b'." followed by the question on
		/// its own line.
		/// </summary>
		internal const string NameKeywordConflictMessage    = "The name '{0}' conflicts with language keyword and will be changed on '{1}'.\r\nDo you want to continue?";
		/// <summary>
		/// The \" escapes put literal double quotes around Rename Overloads, and the doubled \r\n
		/// leaves a blank line before the closing question.
		/// </summary>
		internal const string MemberOverloadsWarningMessage = "The member '{0}' has overloads.\r\nUpdating its references without check \"Rename Overloads\" will result in build errors.\r\n\r\nDo you want to continue?";
		internal const string EmptyLocalDefaultMessage      = "The local variable default value is empty.";
		/// <summary>
		/// Same wording as ParamArrayOptionalDuplicateMessage further down; the two are separate
		/// constants, so an edit to one does not carry over to the other.
		/// </summary>
		internal const string ParamArrayOptionalConflictMessage = "Method cannot have both a ParamArray and Optional parameters.";
		internal const string OptionalStructParameterMessage = "Optional parameter cannot have structure type.";
		/// <summary>
		/// The single {0} takes the parameter name, which then appears inside single quotes.
		/// </summary>
		internal const string ParameterNotOptionalMessage   = "Parameter '{0}' is not Optional.";
		internal const string ParamArrayReorderMessage      = "Parameter '{0}' is param array and can not be reordered.";

		internal const string FileNameIncorrectMessage      = "File name is incorrect.";
		internal const string FileExtensionMessage          = "File name must have '{0}' extension.";
		internal const string FileExistsMessage             = "The file '{0}' already exists.";
		/// <summary>
		/// Ends in a yes/no question after a CRLF, like the other texts that close with "Do you
		/// want to continue?"; its single {0} takes the type name.
		/// </summary>
		internal const string TypeNotExistMessage           = "Type '{0}' doesn't exist.\r\nDo you want to continue?";

		internal const string EmptyParameterNameMessage     = "The parameter name is empty.";
		internal const string EmptyReturnTypeMessage        = "Return type is empty.";
		internal const string EmptyParameterDefaultMessage  = "The parameter default value is empty.";
		internal const string InvalidParameterNameMessage   = "The parameter name '{0}' is invalid.";
		internal const string ReturnTypeNotExistMessage     = "Return type '{0}' doesn't exist.\r\nDo you want to continue?";
		internal const string InvalidParameterDefaultMessage = "The parameter default value is invalid.";
		internal const string SingleParamArrayMessage       = "A procedure can have only one parameter array.";
		/// <summary>
		/// The embedded \r\n fixes where the text breaks instead of leaving all wrapping to the
		/// display.
		/// </summary>
		internal const string ParamArrayOptionalOrderMessage = "You cannot add optional parameter because the procedure already contains\r\nparameter array which must be the last argument in the procedure definition.";
		internal const string ParamArrayOptionalDuplicateMessage = "Method cannot have both a ParamArray and Optional parameters.";
		internal const string ParameterKeywordConflictMessage = "The parameter name '{0}' conflicts with language keyword and will be changed on '{1}'.\r\nDo you want to continue?";
		internal const string ParameterNameConflictMessage  = "The parameter name '{0}' conflicts with another code element.";

		internal const string EmptyPropertyNameMessage      = "The property name is empty.";
		internal const string InvalidPropertyNameMessage    = "The property name '{0}' is invalid.";
		internal const string PropertyNameConflictMessage   = "The property name conflicts with another member name.";
		internal const string PropertyKeywordConflictMessage = "The property name '{0}' conflicts with language keyword and will be changed on '{1}'.\r\nDo you want to continue?";

		internal const string EmptyConstantNameMessage      = "The constant name is empty.";
		internal const string InvalidConstantNameMessage    = "The constant name '{0}' is invalid.";
		internal const string ConstantNameConflictMessage   = "The constant name conflicts with another member name.";
		internal const string ConstantKeywordConflictMessage = "The constant name '{0}' conflicts with language keyword and will be changed on '{1}'.\r\nDo you want to continue?";

		internal const string EmptyMethodNameMessage        = "The method name is empty.";
		internal const string InvalidMethodNameMessage      = "The method name '{0}' is invalid.";
		/// <summary>
		/// These three accessor prompts have no placeholder and can be shown without formatting.
		/// </summary>
		internal const string GetOrSetRequiredMessage       = "Please specify either Get or Set method.";
		internal const string GetRequiredMessage            = "Please specify Get method.";
		internal const string SetRequiredMessage            = "Please specify Set method.";
		internal const string GetSetNameConflictMessage     = "The method name for Get accessor conflicts with method name for Set accessor.";
		internal const string MethodKeywordConflictMessage  = "The method name '{0}' conflicts with language keyword and will be changed on '{1}'.\r\nDo you want to continue?";

		/// <summary>
		/// One {0} slot for the initial value text; the doubled \r\n leaves a blank line before the
		/// closing question.
		/// </summary>
		internal const string InitialValueWarningMessage    = "The initial value '{0}' may not be legal at call sites.\r\nYou can use New in a declaration statement or an assignment statement.\r\n\r\nDo you want to proceed?";

		internal const string InvalidNamespaceNameMessage  = "The namespace name you entered is invalid.";
		internal const string EmptyNamespaceNameMessage    = "The namespace name is empty.";
		internal const string NamespaceSameAsOldMessage    = "The namespace name cannot be the same as old namespace name.";
		internal const string NamespaceKeywordConflictMessage = "The namespace name '{0}' conflicts with language keyword and will be changed on '{1}'.\r\nDo you want to continue?";

		/// <summary>
		/// A yes/no question with no placeholder, so it needs no formatting.
		/// </summary>
		internal const string TypeAloneInUnitMessage       = "Current type is alone in this unit. Are you sure you want continue move it?";

		internal const string ActiveCodeModifiedMessage    = "Active code was modified by Visual Studio - please repeat the operation again.";

		#endregion

		/// <summary>
		/// Caption patterns take one {0} argument placed after the operation name; formatting with
		/// "Foo" gives "Rename - Foo".
		/// </summary>
		public const string RenameMessageCaptionPattern   = "Rename - {0}";

		/// <summary>
		/// Plain captions with no placeholder, usable as they stand.
		/// </summary>
		public const string ExtractMethodMessageCaptionText = "Extract Method";
		public const string DecomposeConditionalMessageCaptionText = "Decompose Conditional";

		public const string InlineVariableMessageCaptionPattern = "Inline Variable - {0}";

		public const string MoveTypeMessageCaptionPattern = "Move Class - {0}";

		public const string EncapsulateFieldMessageCaptionPattern = "Encapsulate Field - {0}";

		public const string ExtractInterfaceMessageCaptionPattern = "Extract Interface - {0}";

		public const string PromoteLocalVariableToParameterMessageCaptionPattern = "Promote Local Variable To Parameter - {0}";

		public const string ReorderParametersMessageCaptionPattern = "Reorder Parameters - {0}";

		public const string RemoveParametersMessageCaptionPattern = "Remove Parameters - {0}";

		public const string AddParameterMessageCaptionPattern = "Add Parameter - {0}";

		public const string MethodToPropertyMessageCaptionPattern = "Method To Property - {0}";

		public const string PropertyToMethodMessageCaptionPattern = "Property To Method - {0}";

		/// <summary>
		/// Named as a pattern but holds no {0}, so string.Format returns it unchanged and any
		/// argument passed is ignored.
		/// </summary>
		public const string IntroduceConstantMessageCaptionPattern = "Introduce Constant";

		/// <summary>
		/// Seven region names joined at compile time into one const string, separated by \n alone
		/// with no \r; splitting on '\n' gives back the seven names, and a name added with its own
		/// line break would split into two.
		/// </summary>
		public const string ExcludedRegionsByDefault                         = "Windows Form Designer generated code" + "\n" +
																		   "Web Form Designer Generated Code" + "\n" +
																		   "Component Designer Generated Code" + "\n" +
																		   "Web Services Designer Generated Code" + "\n" +
																		   "My.Settings Auto-Save Functionality" + "\n" +
																		   "COM GUIDs" + "\n" +
																		   "Assembly Attribute Accessors";

		private Constants() { }

		/// <summary>
		/// Each value here is identical to its member name, checked for every entry; renaming a
		/// member without editing its string leaves the key text unchanged, while changing the
		/// string changes the key even though the member name stays.
		/// </summary>
		public sealed class Property {
			public const string ShowExcludeViolationWarning               = "ShowExcludeViolationWarning";				
			public const string ShowExcludeRuleWarning                    = "ShowExcludeRuleWarning";				
			public const string ShowExcludeProjectWarning                 = "ShowExcludeProjectWarning";				
			public const string ShowExcludeModuleWarning                  = "ShowExcludeModuleWarning";				
			public const string ShowExcludeViolationConfirmationWarning   = "ShowExcludeViolationConfirmationWarning";				
			public const string ShowCorrectionLimitWarning                = "ShowCorrectionLimitWarning";
			public const string ShowViolationsOpenedInEditorMessage       = "ShowViolationsOpenedInEditorMessage";
			
			public const string CorrectionLimit                              = "CorrectionLimit";
			public const string AllowBatchCorrectionAction                   = "AllowBatchCorrectionAction";
			public const string MaxViolationsToReport                        = "MaxViolationsToReport";
			public const string ShowDescriptionLayout                        = "ShowDescriptionLayout";
			
			public const string TurnOffAutoUpdate                            = "TurnOffAutoUpdate";
			public const string CheckNewCirVersion                           = "CheckNewCirVersion";
			public const string CheckUpdateFrequency                         = "CheckUpdateFrequency";
			public const string SyncUpdatesFromSharedFolder                  = "SyncUpdatesFromSharedFolder";

			public const string UseSuppressMessageToExclude                  = "UseSuppressMessageToExclude";
			public const string UseCompilerGeneratedToExclude                = "UseCompilerGeneratedToExclude";
			public const string UseGeneratedCodeToExclude                    = "UseGeneratedCodeToExclude";
			
			public const string AddRuleGridLayout                            = "AddRuleGridLayout";

			public const string SendStatistics                               = "SendStatistics";

			public const string ExcludeRegions                               = "ExcludeRegions";
			public const string ExcludeDesignerFiles                         = "ExcludeDesignerFiles";
			public const string PreserveWSInterface                          = "PreserveWSInterface";

			public const string SeverityThreshold                            = "SeverityThreshold";
			public const string IsToolbarVisible                             = "IsToolbarVisible";
			public const string InstantReview                                = "InstantReview";
			
			public const string ExcludeNoteMaxLength                         = "ExcludeNoteMaxLength";

			public const string RequireExcludeComments                       = "RequireExcludeComments";
			
			public const string ShowViolationsAs                             = "ShowViolationsAs";

			public const string StyleCopPath                                 = "StyleCopPath";
			public const string ShowStyleCopPluginWarning                    = "ShowStyleCopPluginWarning";
			public const string StyleCopSeverity                             = "StyleCopSeverity";
			public const string InstantReviewIncludeStyleCopRules            = "InstantReviewIncludeStyleCopRules";
			public const string StyleCopSettingsPath                         = "StyleCopSettingsPath";
			public const string StyleCopGhostDocSettings                     = "StyleCopGhostDocSettings";

			public const string ProfileEditorRuleFilter                      = "ProfileEditorRuleFilter";
			public const string ShowMappedFolderWarning                      = "ShowMappedFolderWarning";
			
			/// <summary>
			/// Private constructor keeps this holder from being instantiated, as with the enclosing
			/// class.
			/// </summary>
			private Property() { }
		}
	}
}
