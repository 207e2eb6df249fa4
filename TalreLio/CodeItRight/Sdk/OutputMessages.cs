/*
 * Holds the text that code-changing operations print to an output window, with four constants per
 * operation: a start banner, a progress line, a failure footer and a success footer. The strings
 * carry their own line breaks and two-space indent, so they read as one block when written one
 * after another with no separator: the banner, then the progress line, then one of the footers.
 * Being internal consts, they are visible only within this assembly, and their values are compiled
 * into each use site there.
 */
namespace TalreLio.CodeItRight.Sdk {
  /// <summary>
  /// Output window messages that used by textTempaltes generally not each plugin.
  /// </summary>
  internal class OutputMessages {

          #region AddAttribute

    /// <summary>
    /// The banner opens and closes with line breaks. The leading \n starts it on a fresh line even
    /// if the window's last text had no line break, and the trailing \n\n ends the banner line and
    /// leaves one blank line before the progress text.
    /// </summary>
    public const string AddAttributeStart = "\n  ------ Add attribute operation started: ------\n\n";

    /// <summary>
    /// Worked example: AddAttributeStart + AddAttributeProcess + AddAttributeSucceedDone prints a
    /// blank line, the dashed banner, a blank line, "  Adding new attribute ...", a blank line, the
    /// Done rule, then the success sentence, with every visible line indented by two spaces.
    /// </summary>
    public const string AddAttributeProcess = "  Adding new attribute ...\n";

    //failed end : failed to get document, ...
    public const string AddAttributeFailedDone = "\n  ---------------------- Done ----------------------\n  Add attribute operation failed\n\n";

    //succeed end
    public const string AddAttributeSucceedDone = "\n  ---------------------- Done ----------------------\n  Add attribute operation was done successfully.\n";

          #endregion AddAttribute

          #region SetModifiers

    /// <summary>
    /// To add a new operation in the same layout, copy one region and replace the operation wording
    /// in all four strings; the blank lines depend only on where each \n sits inside the strings.
    /// </summary>
    public const string SetModifiersStart = "\n  ------ Set modifiers operation started: ------\n\n";

    /// <summary>
    /// The failure footer for this operation ends with \n\n, one line break more than the success
    /// footer. Text written after a failure therefore starts below a blank line, while text written
    /// after a success starts on the very next line.
    /// </summary>
    public const string SetModifiersProcess = "  Setting new modifiers ...\n";

    //failed end : failed to get document, ...
    public const string SetModifiersFailedDone = "\n  ---------------------- Done ----------------------\n  Set modifiers operation failed\n\n";

    //succeed end
    public const string SetModifiersSucceedDone = "\n  ---------------------- Done ----------------------\n  Set modifiers operation was done successfully.\n";

          #endregion SetModifiers

          #region CommentingCode

    /// <summary>
    /// Progress lines end with a single \n and add no blank line of their own; the blank line
    /// before the footer comes from the footer's leading \n.
    /// </summary>
    public const string CommentingCodeStart = "\n  ------ Commenting code operation started: ------\n\n";

    public const string CommentingCodeProcess = "  Commenting code ...\n";

    //failed end : failed to get document, ...
    public const string CommentingCodeFailedDone = "\n  ---------------------- Done ----------------------\n  Commenting code operation failed\n\n";

    //succeed end
    public const string CommentingCodeSucceedDone = "\n  ---------------------- Done ----------------------\n  Commenting code operation was done successfully.\n";

          #endregion CommentingCode

          #region SetIntegralType

    /// <summary>
    /// Start banners end with "operation started:" before the closing dashes, so searching the
    /// output for that phrase finds where each operation began.
    /// </summary>
    public const string SetIntegralTypeStart = "\n  ------ Set integral type operation started: ------\n\n";

    public const string SetIntegralTypeProcess = "  Setting new integral type ...\n";

    //failed end : failed to get document, ...
    public const string SetIntegralTypeFailedDone = "\n  ---------------------- Done ----------------------\n  Set integral type operation failed\n\n";

    //succeed end
    public const string SetIntegralTypeSucceedDone = "\n  ---------------------- Done ----------------------\n  Set integral type operation was done successfully.\n";

          #endregion SetIntegralType

          #region AddMember

    /// <summary>
    /// Both footers repeat the same Done rule line, so only the sentence on the line after it tells
    /// which operation ended and whether it succeeded.
    /// </summary>
    public const string AddMemberStart = "\n  ------ Add member operation started: ------\n\n";

    public const string AddMemberProcess = "  Adding new member ...\n";

    //failed end : failed to get document, ...
    public const string AddMemberFailedDone = "\n  ---------------------- Done ----------------------\n  Add member operation failed\n\n";

    //succeed end
    public const string AddMemberSucceedDone = "\n  ---------------------- Done ----------------------\n  Add member operation was done successfully.\n";

          #endregion AddMember

          #region AddMemberCode

    /// <summary>
    /// This region holds three operations rather than one: adding code into a member, into an
    /// expression and into a statement. Each has its own start, progress and two footers, twelve
    /// constants in all.
    /// </summary>
    public const string AddMemberCodeStart = "\n  ------ Add code into the member operation started: ------\n\n";

    public const string AddMemberCodeProcess = "  Adding code into the member ...\n";

    //failed end : failed to get document, ...
    public const string AddMemberCodeFailedDone = "\n  ---------------------- Done ----------------------\n  Add code into the member operation failed\n\n";

    //succeed end
    public const string AddMemberCodeSucceedDone = "\n  ---------------------- Done ----------------------\n  Add code into the member operation was done successfully.\n";
    
    /// <summary>
    /// The expression and statement sets copy the member set's wording and layout and differ only
    /// in the noun after "into the", so that word is what tells their output apart.
    /// </summary>
    public const string AddExpressionCodeStart = "\n  ------ Add code into the expression operation started: ------\n\n";

    public const string AddExpressionCodeProcess = "  Adding code into the expression ...\n";

    //failed end : failed to get document, ...
    public const string AddExpressionCodeFailedDone = "\n  ---------------------- Done ----------------------\n  Add code into the expression operation failed\n\n";

    //succeed end
    public const string AddExpressionCodeSucceedDone = "\n  ---------------------- Done ----------------------\n  Add code into the expression operation was done successfully.\n";
    
    public const string AddStatementCodeStart = "\n  ------ Add code into the statement operation started: ------\n\n";

    public const string AddStatementCodeProcess = "  Adding code into the statement ...\n";

    //failed end : failed to get document, ...
    public const string AddStatementCodeFailedDone = "\n  ---------------------- Done ----------------------\n  Add code into the statement operation failed\n\n";

    //succeed end
    public const string AddStatementCodeSucceedDone = "\n  ---------------------- Done ----------------------\n  Add code into the statement operation was done successfully.\n";

          #endregion AddMemberCode

          #region ReplaceMemberCode

    /// <summary>
    /// Worked example of a failed run: ReplaceMemberCodeStart + ReplaceMemberCodeProcess +
    /// ReplaceMemberCodeFailedDone ends with the Done rule, the line "  Replace member code
    /// operation failed", and one blank line after it.
    /// </summary>
    public const string ReplaceMemberCodeStart = "\n  ------ Replace member code operation started: ------\n\n";

    public const string ReplaceMemberCodeProcess = "  Replacing member code ...\n";

    //failed end : failed to get document, ...
    public const string ReplaceMemberCodeFailedDone = "\n  ---------------------- Done ----------------------\n  Replace member code operation failed\n\n";

    //succeed end
    public const string ReplaceMemberCodeSucceedDone = "\n  ---------------------- Done ----------------------\n  Replace member code operation was done successfully.\n";

          #endregion ReplaceMemberCode

          #region RenameReturnType [DoNotUseWideReturnOrParameterType]

    /// <summary>
    /// RenameReturnType here and ChangeReturnType at the end are separate sets with different
    /// wording ("Rename member return type" versus "Change return type"), so a caller picks the set
    /// whose wording it wants shown.
    /// </summary>
    public const string RenameReturnTypeStart = "\n  ------ Rename member return type operation started: ------\n\n";

    public const string RenameReturnTypeProcess = "  Renaming member return type ...\n";

    //failed end : failed to get document, ...
    public const string RenameReturnTypeFailedDone = "\n  ---------------------- Done ----------------------\n  Rename member return type operation failed\n\n";

    //succeed end
    public const string RenameReturnTypeSucceedDone = "\n  ---------------------- Done ----------------------\n  Rename member return type operation was done successfully.\n";

          #endregion RenameReturnType [DoNotUseWideReturnOrParameterType]

          #region ChangeParameterList [DoNotUseWideReturnOrParameterType]

    /// <summary>
    /// The constant names use ChangeParametersList although the region is labelled
    /// ChangeParameterList; code refers only to the constant names.
    /// </summary>
    public const string ChangeParametersListStart = "\n  ------ Change parameters list operation started: ------\n\n";

    public const string ChangeParametersListProcess = "  Changing parameters list ...\n";

    //failed end : failed to get document, ...
    public const string ChangeParametersListFailedDone = "\n  ---------------------- Done ----------------------\n  Change parameters list operation failed\n\n";

    //succeed end
    public const string ChangeParametersListSucceedDone = "\n  ---------------------- Done ----------------------\n  Change parameters list operation was done successfully.\n";

          #endregion ChangeParameterList [DoNotUseWideReturnOrParameterType]

          #region RemoveParameter [ChangeCallingConventionBeta2Violation]

    /// <summary>
    /// Region labels, including the bracketed names, are editor folding marks only and have no
    /// effect on the compiled constants.
    /// </summary>
    public const string RemoveParameterStart = "\n  ------ Remove parameter operation started: ------\n\n";

    public const string RemoveParameterProcess = "  Removing parameter  ...\n";

    //failed end : failed to get document, ...
    public const string RemoveParameterFailedDone = "\n  ---------------------- Done ----------------------\n  Remove parameter operation failed\n\n";

    //succeed end
    public const string RemoveParameterSucceedDone = "\n  ---------------------- Done ----------------------\n  Remove parameter operation was done successfully.\n";

          #endregion RemoveParameter [ChangeCallingConventionBeta2Violation]

          #region ImplementInterface [TypesThatOwnDisposableFieldsShouldBeDisposable,DisposeMethodsShouldCallBaseClassDispose]

    /// <summary>
    /// The implement and remove interface sets speak of members in their progress lines, while
    /// their footers name the whole operation.
    /// </summary>
    public const string ImplementInterfaceStart = "\n  ------ Implement interface operation started: ------\n\n";

    public const string ImplementInterfaceProcess = "  Implementing interface members...\n";

    //failed end : failed to get document, ...
    public const string ImplementInterfaceFailedDone = "\n  ---------------------- Done ----------------------\n  Implement interface operation failed\n\n";

    //succeed end
    public const string ImplementInterfaceSucceedDone = "\n  ---------------------- Done ----------------------\n  Implement interface operation was done successfully.\n";

          #endregion ImplementInterface [TypesThatOwnDisposableFieldsShouldBeDisposable,DisposeMethodsShouldCallBaseClassDispose]

          #region RemoveInterfaceImplementation [TypesThatOwnDisposableFieldsShouldBeDisposable,DisposeMethodsShouldCallBaseClassDispose]
    
    public const string RemoveInterfaceImplementationStart = "\n  ------ Remove interface implementation operation started: ------\n\n";

    public const string RemoveInterfaceImplementationProcess = "  Removing interface implementation members...\n";

    //failed end : failed to get document, ...
    public const string RemoveInterfaceImplementationFailedDone = "\n  ---------------------- Done ----------------------\n  Remove interface implementation operation failed\n\n";

    //succeed end
    public const string RemoveInterfaceImplementationSucceedDone = "\n  ---------------------- Done ----------------------\n  Remove interface implementation operation was done successfully.\n";

          #endregion RemoveInterfaceImplementation [TypesThatOwnDisposableFieldsShouldBeDisposable,DisposeMethodsShouldCallBaseClassDispose]

          #region ChangeIdentifier

    /// <summary>
    /// The constant names say ChangeExpressionIdentifier, but the text says "Rename" in the banner
    /// and "Renaming" in the footers, so output must be searched by that text, not by the constant
    /// name.
    /// </summary>
    public const string ChangeExpressionIdentifierStart = "\n  ------ Rename expression identifier operation started: ------\n\n";

    public const string ChangeExpressionIdentifierProcess = "  Renaming expression identifier ...\n";

    //failed end : failed to get document, ...
    public const string ChangeExpressionIdentifierFailedDone = "\n  ---------------------- Done ----------------------\n  Renaming expression identifier operation failed\n\n";

    //succeed end
    public const string ChangeExpressionIdentifierSucceedDone = "\n  ---------------------- Done ----------------------\n  Renaming expression identifier operation was done successfully.\n";

          #endregion ChangeIdentifier

          #region RenameCodeRegion

    /// <summary>
    /// This set and the RenameComment set further down share the "Rename ... operation" wording and
    /// differ only in the object named.
    /// </summary>
    public const string RenameCodeRegionStart = "\n  ------ Rename code region operation started: ------\n\n";

    public const string RenameCodeRegionProcess = "  Renaming code region ...\n";

    //failed end : failed to get document, ...
    public const string RenameCodeRegionFailedDone = "\n  ---------------------- Done ----------------------\n  Rename code region operation failed\n\n";

    //succeed end
    public const string RenameCodeRegionSucceedDone = "\n  ---------------------- Done ----------------------\n  Rename code region operation was done successfully.\n";

          #endregion RenameCodeRegion

          #region WrappingTryCatch

    /// <summary>
    /// The three Wrapping sets (try-catch, using, lock) share the sentence "Wrap statement in X",
    /// so their banners and footers differ only in the X keyword.
    /// </summary>
    public const string WrappingTryCatchStart = "\n  ------ Wrap statement in try-catch operation started: ------\n\n";

    public const string WrappingTryCatchProcess = "  Wrapping statement in try-catch ...\n";

    //failed end : failed to get document, ...
    public const string WrappingTryCatchFailedDone = "\n  ---------------------- Done ----------------------\n  Wrap statement in try-catch operation failed\n\n";

    //succeed end
    public const string WrappingTryCatchSucceedDone = "\n  ---------------------- Done ----------------------\n  Wrap statement in try-catch operation was done successfully.\n";

          #endregion WrappingTryCatch

          #region WrappingUsing

    public const string WrappingUsingStart = "\n  ------ Wrap statement in using operation started: ------\n\n";

    public const string WrappingUsingProcess = "  Wrapping statement in using ...\n";

    //failed end : failed to get document, ...
    public const string WrappingUsingFailedDone = "\n  ---------------------- Done ----------------------\n  Wrap statement in using operation failed\n\n";

    //succeed end
    public const string WrappingUsingSucceedDone = "\n  ---------------------- Done ----------------------\n  Wrap statement in using operation was done successfully.\n";

          #endregion WrappingUsing

          #region WrappingLock

    public const string WrappingLockStart = "\n  ------ Wrap statement in lock operation started: ------\n\n";

    public const string WrappingLockProcess = "  Wrapping statement in lock ...\n";

    //failed end : failed to get document, ...
    public const string WrappingLockFailedDone = "\n  ---------------------- Done ----------------------\n  Wrap statement in lock operation failed\n\n";

    //succeed end
    public const string WrappingLockSucceedDone = "\n  ---------------------- Done ----------------------\n  Wrap statement in lock operation was done successfully.\n";

          #endregion WrappingLock

          #region RenameComment

    public const string RenameCommentStart = "\n  ------ Rename comment operation started: ------\n\n";

    public const string RenameCommentProcess = "  Renaming comment ...\n";

    //failed end : failed to get document, ...
    public const string RenameCommentFailedDone = "\n  ---------------------- Done ----------------------\n  Rename comment operation failed\n\n";

    //succeed end
    public const string RenameCommentSucceedDone = "\n  ---------------------- Done ----------------------\n  Rename comment operation was done successfully.\n";

          #endregion RenameComment

          #region AddFileHeader

    /// <summary>
    /// The file header banner says "Add file header" while both footers say "Adding file header",
    /// so a text search must use each string's own wording.
    /// </summary>
    public const string AddFileHeaderStart = "\n  ------ Add file header operation started: ------\n\n";

    public const string AddFileHeaderProcess = "  Adding file header ...\n";

    //failed end : failed to get document, ...
    public const string AddFileHeaderFailedDone = "\n  ---------------------- Done ----------------------\n  Adding file header operation failed\n\n";

    //succeed end
    public const string AddFileHeaderSucceedDone = "\n  ---------------------- Done ----------------------\n  Adding file header operation was done successfully.\n";

          #endregion AddFileHeader

          #region ChangeAttributeArguments

    public const string ChangeAttributeArgumentsStart = "\n  ------ Change attribute arguments operation started: ------\n\n";

    public const string ChangeAttributeArgumentsProcess = "  Changing attribute arguments ...\n";

    //failed end : failed to get document, ...
    public const string ChangeAttributeArgumentsFailedDone = "\n  ---------------------- Done ----------------------\n  Change attribute arguments operation failed\n\n";

    //succeed end
    public const string ChangeAttributeArgumentsSucceedDone = "\n  ---------------------- Done ----------------------\n  Change attribute arguments operation was done successfully.\n";

          #endregion ChangeAttributeArguments

          #region MoveAttribute

    /// <summary>
    /// The progress text reads "Moving new attribute", while the banner and footers say "Move
    /// attribute", so the word "new" appears only in the progress line.
    /// </summary>
    public const string MoveAttributeStart = "\n  ------ Move attribute operation started: ------\n\n";

    public const string MoveAttributeProcess = "  Moving new attribute ...\n";

    //failed end : failed to get document, ...
    public const string MoveAttributeFailedDone = "\n  ---------------------- Done ----------------------\n  Move attribute operation failed\n\n";

    //succeed end
    public const string MoveAttributeSucceedDone = "\n  ---------------------- Done ----------------------\n  Move attribute operation was done successfully.\n";

          #endregion MoveAttribute
          
          #region ChangeReturnType

    /// <summary>
    /// This set is distinct from RenameReturnType above: its sentences omit "member" and use
    /// "Change", so the two sets print different lines for what their names suggest is a similar
    /// edit.
    /// </summary>
    public const string ChangeReturnTypeStart = "\n  ------ Change return type operation started: ------\n\n";

    public const string ChangeReturnTypeProcess = "  Changing return type ...\n";

    //failed end : failed to get document, ...
    public const string ChangeReturnTypeFailedDone = "\n  ---------------------- Done ----------------------\n  Change return type operation failed\n\n";

    //succeed end
    public const string ChangeReturnTypeSucceedDone = "\n  ---------------------- Done ----------------------\n  Change return type operation was done successfully.\n";

          #endregion ChangeReturnType
  }
}
