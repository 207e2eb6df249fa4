/*
 * Moves a type into another namespace, either in place inside its current file or into a new file,
 * and rewrites the references to it that are recorded in the supplied region and identifier
 * tables. The constructor works out the target namespace texts from the project's root namespace.
 * Run refuses the move when the qualified target name is taken or when the type depends on its
 * enclosing type. Otherwise it backs up the affected files and, for each file, rewrites qualified
 * references from last region to first before reparsing that file. Each edit to an IDE text
 * document is logged as an output item, and Run flushes these at the end; any failure rolls the
 * backup back through UndoAndPop. RunForPreview applies the same reference rewriting to an editor
 * document for display.
 */
namespace TalreLio.Refactoring.Commands
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Globalization;
  using System.Reflection;
  using System.Resources;
  using System.Windows.Forms;
  using ActiproSoftware.SyntaxEditor;
  using EnvDTE;
  using TalreLio.CodeObjectModel.Reflection;
  using TalreLio.Core.Commands;
  using TalreLio.Core.Services;
  using TalreLio.Core.Utils;
  using TalreLio.Core.Win32;
  using TalreLio.Refactoring.ExpressionEvaluator;
  using TalreLio.Refactoring.Resolvers;
  using TalreLio.Refactoring.Utils;

  /// <summary>
  /// Moves a type.
  /// </summary>
  public sealed class SaveMoveTypeCommand : AbstractCommand
  {
    #region Fields

    /// <summary>
    /// Current class with namespace.
    /// </summary>
    private IClassBase currentClass;

    /// <summary>
    /// Current type declaration.
    /// </summary>
    private ITypeDeclaration currentTypeDeclaration;

    /// <summary>
    /// Current project file.
    /// </summary>
    private IProjectFile currentProjectFile;

    /// <summary>
    /// True - language is case sensitive, False - otherwise.
    /// </summary>
    private bool isCaseSensitive;

    /// <summary>
    /// Ambience add-in service.
    /// </summary>
    private IAmbienceAddInService ambienceAddInService;

    /// <summary>
    /// Parser service.
    /// </summary>
    private IParserService parserService;

    /// <summary>
    /// Output view service.
    /// </summary>
    private OutputViewService outputViewService;

    /// <summary>
    /// Ambience reflection service.
    /// </summary>
    private AmbienceReflectionDecorator ambienceReflectionDecorator;

    /// <summary>
    /// Regions in current location.
    /// </summary>
    private ProjectFileSortedRegionsDictionary projectFileRegions;

    /// <summary>
    /// Type identifier table.
    /// </summary>
    private Hashtable typeIdentifierTable;

    /// <summary>
    /// New namespace postfix.
    /// </summary>
    private string newNamespacePostfix = string.Empty;

    /// <summary>
    /// New namespace prefix.
    /// </summary>
    private string newNamespacePrefix = string.Empty;

    /// <summary>
    /// Current namespace name.
    /// </summary>
    private string currentNamespaceName = string.Empty;

    /// <summary>
    /// New namespace file path.
    /// </summary>
    private string newNamespaceFilePath = string.Empty;

    /// <summary>
    /// Output log collection.
    /// </summary>
    private OutputViewItemCollection outputViewItems = new OutputViewItemCollection();

    /// <summary>
    /// Undo state passed to the text edit operations.
    /// </summary>
    private bool isUndoSuccessfull;

    #endregion

    /// <summary>
    /// Initializes a new instance of the <see cref="SaveMoveTypeCommand"/> class. 
    /// </summary>
    /// <param name="projectFile">File in which type must be moved.</param>
    /// <param name="namespaceName">Namespace name in which type declares now.</param>
    /// <param name="namespaceFilePath">Namespace file path.</param>
    /// <param name="currentClass">Current class for move.</param>
    /// <param name="projectFileRegions">All regions for current type.</param>
    /// <param name="typeIdentifierTable">Identifier table.</param>
    public SaveMoveTypeCommand(IProjectFile projectFile, string namespaceName, string namespaceFilePath, IClassBase currentClass, ProjectFileSortedRegionsDictionary projectFileRegions, Hashtable typeIdentifierTable)
    {
      this.currentClass = currentClass;
      // The case sensitivity of the project's language decides most later name comparisons:
      // Ordinal versus OrdinalIgnoreCase, and whether names are lowered before the EndsWith test.
      this.isCaseSensitive = projectFile.Project.CaseSensitive;
      this.newNamespaceFilePath = namespaceFilePath;
      string rootNamespace = projectFile.Project.RootNamespace;
      // The postfix is the target namespace relative to the root namespace. With root "Root",
      // "Root.Tools.Text" gives "Tools.Text", and exactly "Root" leaves the postfix empty. With an
      // empty root, or a name such as "Other.Tools" that does not start with the root, the whole
      // name becomes the postfix.
      if (rootNamespace.Length > 0 && namespaceName.StartsWith(rootNamespace))
      {
        if (namespaceName != rootNamespace)
        {
          // The extra one skips the dot after the root, so "Root.Tools" yields "Tools" rather than
          // ".Tools".
          this.newNamespacePostfix = namespaceName.Substring(rootNamespace.Length + 1);
        }
      }
      else
      {
        this.newNamespacePostfix = namespaceName;
      }

      // The prefix is the full target name used for the uniqueness check and for inserted using
      // directives; see CorrectNamespaceName for how the root is added.
      this.newNamespacePrefix = CorrectNamespaceName(namespaceName, projectFile);
      this.currentProjectFile = projectFile;
      // Type declarations are keyed by the file's full name, so this picks the part of the class
      // declared in the file being edited; later steps read its region and its enclosing namespace
      // declaration.
      this.currentTypeDeclaration = currentClass.TypeDeclarations[projectFile.FullName];
      // When the declaration's namespace has no region, the type is not inside a written namespace
      // block and currentNamespaceName stays empty; UpdateNames relies on that emptiness to skip
      // deleting or referencing an old namespace.
      if (this.currentTypeDeclaration.NamespaceDeclaration.Region != null)
      {
        this.currentNamespaceName = this.currentTypeDeclaration.NamespaceDeclaration.FullyQualifiedName;
      }

      this.projectFileRegions = projectFileRegions;
      this.typeIdentifierTable = typeIdentifierTable;
      // Services are fetched once here and reused by every rewrite step; the ambience decorator,
      // chosen for the current file, turns code-model objects such as using sections into source
      // text.
      this.parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
      this.ambienceAddInService = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
      this.outputViewService = (OutputViewService)ServiceManager.Services.GetService(typeof(OutputViewService));
      this.ambienceReflectionDecorator = AmbienceService.CurrentAmbience(this.currentProjectFile);
    }

    /// <summary>
    /// Execute save refactoring operation for all projects from solutions.
    /// </summary>
    public override void Run()
    {
      // The pane is cleared first so that only this run's rows appear.
      this.outputViewService.Clear();
      this.outputViewService.AddRow("\n  ------ Move Type operation started: ------\n\n");
      IBackupService backupService = (IBackupService)ServiceManager.Services.GetService(typeof(IBackupService));
      // The RunUnitTesting property turns the two refusal checks below into silent returns instead
      // of dialogs; these returns happen before any backup is taken or any text is edited.
      bool runUnitTesting = ((IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService))).GetProperty("RunUnitTesting", false);
      try
      {
        // The target's qualified name is the full prefix plus the class name, so "Root.Tools" and
        // "Widget" give "Root.Tools.Widget"; the move is refused if that name is already used in
        // the project.
        if (!SuggestCorrectedCirSnippetHelper.IsUniqueTypeName(this.currentProjectFile.Project.Name, this.newNamespacePrefix + "." + this.currentClass.Name, this.currentProjectFile.Project.CaseSensitive))
        {
          if (runUnitTesting)
          {
            return;
          }

          throw new SaveCanceledException("Attempt to move type \"" + this.currentClass.FullyQualifiedName + "\" to a namespace declaration \"" + this.newNamespacePrefix + "\" failed because type or namespace with such name already exists.");
        }

        // HasReferencesToParent reports uses of the enclosing type's generic parameters, nested
        // types or members, and such moves are refused.
        if (this.HasReferencesToParent())
        {
          if (runUnitTesting)
          {
            return;
          }

          throw new SaveCanceledException("Attempt to move type \"" + this.currentClass.FullyQualifiedName + "\" to namespace \"" + this.newNamespacePrefix + "\" has failed because the type references methods or types declared in the parent class.");
        }

        // With a target file path, the backup covers the regions and that new file; otherwise it
        // covers the current file and the regions. In both cases this is what UndoAndPop restores
        // if a later step throws.
        if (this.newNamespaceFilePath.Length > 0)
        {
          backupService.Backup(this.projectFileRegions, this.newNamespaceFilePath, HistoryItemOperation.MoveType);
        }
        else
        {
          backupService.Backup(this.currentProjectFile, this.projectFileRegions, HistoryItemOperation.MoveType);
        }

        // Each file is reparsed right after its references are rewritten, so that its code model
        // matches the edited text.
        int count = this.projectFileRegions.Count;
        for (int i = 0; i < count; i++)
        {
          ProjectFileSortedRegions projectFileSortedRegions = this.projectFileRegions[i];
          this.RemoveReferencesFromProject(projectFileSortedRegions);
          this.ParseProjectFile(projectFileSortedRegions.ProjectFile);
        }

        // Log items collected by OutputText during the edits reach the output view only once the
        // loop finishes.
        this.outputViewService.FlushOutputText(this.outputViewItems);
        this.outputViewService.AddRow("\n  ---------------------- Done ----------------------\n  Move Type operation was done successfully.\n");

        // Show output view
        this.outputViewService.ActivateOutputPanes(true);
      }
      catch (SaveCanceledException ex)
      {
        ((IMessageService)ServiceManager.Services.GetService(typeof(IMessageService))).ShowExclamation(ex.Message, TalreLio.Core.Constants.ApplicationName);
        // A cancellation is shown to the user as an exclamation and logged as a warning.
        // UndoAndPop then rolls back the backup, receiving the undo state that the edit helpers
        // updated by reference.
        this.outputViewService.AddRow(string.Format(CultureInfo.CurrentCulture, "  warning: {0}\n", new object[] { ex.Message }));
        backupService.UndoAndPop(this.isUndoSuccessfull);
        this.outputViewService.AddRow("\n  ---------------------- Done ----------------------\n  Move Type operation failed\n");

        // Show output view
        this.outputViewService.ActivateOutputPanes(false);
      }
      catch (Exception ex)
      {
        ((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).LogExceptionHandler(ex);
        // Any other failure is logged by the exception service and reported as an error, then
        // rolled back in the same way as a cancellation.
        this.outputViewService.AddRow(string.Format(CultureInfo.CurrentCulture, "  error: {0}\n", new object[] { ex.Message }));
        backupService.UndoAndPop(this.isUndoSuccessfull);
        this.outputViewService.AddRow("\n  ---------------------- Done ----------------------\n  Move Type operation failed\n");

        // Show output view
        this.outputViewService.ActivateOutputPanes(false);
      }
    }

    #region RunForPreview

    /// <summary>
    /// Run for preview all files in the <paramref name="projectFile"/> project.
    /// </summary>
    /// <param name="document">Syntax editor document to modify.</param>
    /// <param name="projectFile">Current project file.</param>
    /// <param name="regionList">List of regions to modify for current location.</param>
    public void RunForPreview(ActiproSoftware.SyntaxEditor.Document document, IProjectFile projectFile, RegionListDictionary regionList)
    {
      try
      {
        // Finds the sorted regions recorded for the preview file, matching files with
        // object.Equals; if none matches, the document is left unchanged.
        RegionCollection projectFileRegions = null;
        if (this.projectFileRegions != null)
        {
          if (this.projectFileRegions.Count > 0)
          {
            int count = this.projectFileRegions.Count;
            for (int i = 0; i < count; i++)
            {
              ProjectFileSortedRegions projectFileSortedRegions = this.projectFileRegions[i];
              if (object.Equals(projectFile, projectFileSortedRegions.ProjectFile))
              {
                projectFileRegions = projectFileSortedRegions.SortedRegions;
                break;
              }
            }
          }
        }

        if (projectFileRegions != null)
        {
          if (projectFileRegions.Count > 0)
          {
            // Regions are visited from last to first. When they are in document order, each
            // replacement or deletion therefore lands after the regions still waiting, whose
            // stored lines and columns stay valid.
            for (int i = projectFileRegions.Count - 1; i >= 0; i--)
            {
              // The identifier table maps each region to its identifier; regions without an
              // IIdentifier entry are skipped.
              IIdentifier identifier = this.typeIdentifierTable[projectFileRegions[i]] as IIdentifier;
              if (identifier != null)
              {
                object identifierParent = identifier.Parent;
                string identifierName = string.Empty;
                IRegion newNamespaceRegion = null;
                // For an identifier inside an expression, the name is rebuilt with its qualifiers
                // and the span starts at the region of the expression's parent. For a type
                // reference, the return type's qualified name is used and the span starts at its
                // first declaration identifier. Identifiers with any other parent are left alone.
                if (identifierParent is IExpression)
                {
                  IExpression expression = (IExpression)identifierParent;
                  identifierName = this.GetIdentifierName(identifier, expression);
                  newNamespaceRegion = ((IExpression)expression.Parent).Region.Clone();
                }
                else if (identifierParent is IReturnType)
                {
                  IReturnType returnType = (IReturnType)identifierParent;
                  identifierName = ((IReturnType)identifierParent).FullyQualifiedName;
                  newNamespaceRegion = returnType.DeclarationIdentifiers.FirstItem.Region.Clone();
                  if (newNamespaceRegion != null)
                  {
                    if (identifier.Region != null)
                    {
                      // If the return type's first identifier does not enclose this identifier,
                      // the span falls back to the identifier's own region.
                      if (!newNamespaceRegion.IsInsideRegion(identifier.Region))
                      {
                        newNamespaceRegion = identifier.Region;
                      }
                    }
                  }
                }
                else
                {
                  continue;
                }

                // Only qualified uses change: when the rebuilt name equals the plain identifier,
                // there is no qualifier to rewrite.
                if (identifierName != identifier.Name)
                {
                  // A reference spelled with the moved class's full name is replaced, from span
                  // start to identifier end, by the new relative namespace plus the class name.
                  // For example, "Root.Old.Widget" with postfix "Tools" becomes "Tools.Widget",
                  // and with an empty postfix it becomes "Widget".
                  if (string.Compare(identifierName, this.currentClass.FullyQualifiedName, this.isCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
                  {
                    newNamespaceRegion.EndLine = identifier.Region.EndLine;
                    newNamespaceRegion.EndColumn = identifier.Region.EndColumn;
                    if (newNamespaceRegion != null)
                    {
                      string name = identifier.Name;
                      if (this.newNamespacePostfix != null)
                      {
                        if (this.newNamespacePostfix.Length > 0)
                        {
                          // CorrectId strips the root namespace, so a postfix equal to the root
                          // yields no prefix at all.
                          string newNamespaceName = CorrectId(this.newNamespacePostfix, this.currentProjectFile);
                          if (newNamespaceName != null)
                          {
                            if (newNamespaceName.Length > 0)
                            {
                              name = newNamespaceName + "." + identifier.Name;
                            }
                          }
                        }
                      }

                      SaveDocumentSyntaxEditorHelper.ReplaceTextInRegion(document, name, newNamespaceRegion.StartLine, newNamespaceRegion.StartColumn, newNamespaceRegion.EndLine, newNamespaceRegion.EndColumn);
                    }
                  }
                  else
                  {
                    // Any other qualified name, such as "Old.Helper", loses its qualifier: the
                    // span is cut to end where the identifier starts, and that text is deleted,
                    // leaving "Helper".
                    newNamespaceRegion.EndLine = identifier.Region.StartLine;
                    newNamespaceRegion.EndColumn = identifier.Region.StartColumn;
                    SaveDocumentSyntaxEditorHelper.DeleteTextInRegion(document, newNamespaceRegion.StartLine, newNamespaceRegion.StartColumn, newNamespaceRegion.EndLine, newNamespaceRegion.EndColumn);
                  }
                }

                newNamespaceRegion = null;
              }
            }
          }
        }
      }
      catch (Exception ex)
      {
        ((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).LogExceptionHandler(ex);
      }
    }

    /// <summary>
    /// Gets identifier name by information in <paramref name="expression"/> and <paramref name="identifierName"/>.
    /// </summary>
    /// <param name="identifierName">Identifier name.</param>
    /// <param name="expression">Expression to get information.</param>
    /// <returns>Identifier name.</returns>
    private string GetIdentifierName(IIdentifier identifierName, IExpression expression)
    {
      // Returns the identifier's plain name when there is no expression to read qualifiers from.
      string result = identifierName.Name;
      if (expression == null)
      {
        return result;
      }

      // A type identifier already knows its qualified name, so no walk through the expression is
      // needed.
      ITypeIdentifier typeIdentifier = identifierName as ITypeIdentifier;
      if (typeIdentifier != null)
      {
        return typeIdentifier.FullyQualifiedName;
      }

      // Otherwise qualifiers are collected from a chain of single inner expressions. While the
      // current link has exactly one inner expression of kind Unknown or Type, that inner
      // expression's first identifier is prepended, and the walk continues from that expression's
      // own single child. A Type expression named "Old" turns "Widget" into "Old.Widget". The walk
      // stops at any link with zero or several inner expressions.
      IExpression childExpression = expression.InnerExpressions.Count == 1 ? expression.InnerExpressions[0] : null;
      while (childExpression != null && childExpression.InnerExpressions.Count == 1 && (childExpression.InnerExpressions[0].ExpressionType.Equals(ExpressionType.Unknown) || childExpression.InnerExpressions[0].ExpressionType.Equals(ExpressionType.Type)))
      {
        IExpression newChildExpression = childExpression.InnerExpressions[0];
        result = newChildExpression.Identifiers[0].Name + "." + result;
        childExpression = newChildExpression.InnerExpressions.Count == 1 ? newChildExpression.InnerExpressions[0] : null;
      }

      return result;
    }
    #endregion

    #region RemoveReferencesFromProjectFile

    /// <summary>
    /// Registers the project file for undo and parses it again.
    /// </summary>
    /// <param name="projectFile">Project file to parse.</param>
    private void ParseProjectFile(IProjectFile projectFile)
    {
      // The file is registered with the undo context before it is reparsed. A ParserException is
      // only logged, so one unparsable file does not stop the move; other exceptions reach Run's
      // handlers.
      try
      {
        ((IUndoContextService)ServiceManager.Services.GetService(typeof(IUndoContextService))).AddFile(projectFile);
        IParseInformation parseInformation = this.parserService.ParseFile(projectFile);
      }
      catch (ParserException ex)
      {
        ((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService))).LogExceptionHandler(ex);
      }
    }

    /// <summary>
    /// Remove references from project file described in <paramref name="fileInfo"/>.
    /// </summary>
    /// <param name="fileInfo">File information.</param>
    private void RemoveReferencesFromProject(ProjectFileSortedRegions fileInfo)
    {
      IProjectFile projectFile = fileInfo.ProjectFile;
      RegionCollection regions = fileInfo.SortedRegions;
      TextDocument textDocument = null;
      try
      {
        // The open IDE document is a COM object, and the finally block releases it whatever
        // happens.
        textDocument = SaveDocumentIDEHelperDecorator.GetOpenedTextDocument(projectFile);
        // Regions are processed from last to first, as in RunForPreview, so edits later in the
        // file leave the stored coordinates of earlier regions untouched.
        for (int i = regions.Count - 1; i >= 0; i--)
        {
          IIdentifier identifier = this.typeIdentifierTable[regions[i]] as IIdentifier;
          if (identifier != null)
          {
            object identifierParent = identifier.Parent;
            string identifierName = string.Empty;
            IRegion identifierSignatureRegion = null;
            // Each branch derives the name as written and a signature span covering its qualifier.
            // Under an expression, a type identifier spans from the expression's first to its last
            // identifier when there are any; otherwise the span is the parent expression's region.
            if (identifierParent is IExpression)
            {
              IExpression expression = (IExpression)identifierParent;
              identifierName = this.GetIdentifierName(identifier, expression);
              if (identifier is ITypeIdentifier)
              {
                if (expression.Identifiers != null)
                {
                  if (expression.Identifiers.Count > 0)
                  {
                    identifierSignatureRegion = expression.Identifiers.FirstItem.Region.Clone();
                    identifierSignatureRegion.EndLine = expression.Identifiers.LastItem.Region.EndLine;
                    identifierSignatureRegion.EndColumn = expression.Identifiers.LastItem.Region.EndColumn;
                  }
                  else
                  {
                    identifierSignatureRegion = ((IExpression)expression.Parent).Region.Clone();
                  }
                }
                else
                {
                  identifierSignatureRegion = ((IExpression)expression.Parent).Region.Clone();
                }
              }
              else
              {
                identifierSignatureRegion = ((IExpression)expression.Parent).Region.Clone();
              }
            }
            else if (identifierParent is IReturnType)
            {
              // A return type's span runs from the first to the last of all its identifiers, and
              // its qualified name is what gets compared.
              IReturnType returnType = (IReturnType)identifierParent;
              identifierName = ((IReturnType)identifierParent).FullyQualifiedName;
              IdentifierCollection returnTypeIdentifiers = returnType.GetAllIdentifiers();
              if (returnTypeIdentifiers != null)
              {
                if (returnTypeIdentifiers.FirstItem != null)
                {
                  if (returnTypeIdentifiers.LastItem != null)
                  {
                    identifierSignatureRegion = returnTypeIdentifiers.FirstItem.Region.Clone();
                    identifierSignatureRegion.EndLine = returnTypeIdentifiers.LastItem.Region.EndLine;
                    identifierSignatureRegion.EndColumn = returnTypeIdentifiers.LastItem.Region.EndColumn;
                  }
                }
              }
            }
            else if (identifierParent is IUsingMember)
            {
              // A using member spans its declaration identifiers from first to last, and its
              // qualified name is compared below like any other reference.
              IUsingMember usingMember = (IUsingMember)identifierParent as IUsingMember;
              identifierName = ((IUsingMember)identifierParent).FullyQualifiedName;
              IdentifierCollection usingMemberIdentifiers = usingMember.DeclarationIdentifiers;
              if (usingMemberIdentifiers != null)
              {
                if (usingMemberIdentifiers.FirstItem != null)
                {
                  if (usingMemberIdentifiers.LastItem != null)
                  {
                    identifierSignatureRegion = usingMemberIdentifiers.FirstItem.Region.Clone();
                    identifierSignatureRegion.EndLine = usingMemberIdentifiers.LastItem.Region.EndLine;
                    identifierSignatureRegion.EndColumn = usingMemberIdentifiers.LastItem.Region.EndColumn;
                  }
                }
              }
            }

            // When nothing above produced a span, an identifier in an implements list gets one
            // from the list's first identifier to its own end.
            if (identifierSignatureRegion == null)
            {
              if (identifierParent is IImplementsIdentifiers)
              {
                IdentifierCollection implementsIdentifiers = ((IImplementsIdentifiers)identifierParent).ImplementsIdentifiers;
                if (implementsIdentifiers.IndexOf(identifier) >= 0)
                {
                  identifierSignatureRegion = implementsIdentifiers.FirstItem.Region.Clone();
                  identifierSignatureRegion.EndLine = identifier.Region.EndLine;
                  identifierSignatureRegion.EndColumn = identifier.Region.EndColumn;
                }
              }
            }

            // For handles clauses, the first identifier list that contains the identifier supplies
            // the span's start.
            if (identifierSignatureRegion == null)
            {
              if (identifierParent is IHandlesIdentifiers)
              {
                IdentifierCollectionList handlesIdentifiers = ((IHandlesIdentifiers)identifierParent).HandlesIdentifiers;
                int handlesIdentifiersCount = handlesIdentifiers.Count;
                for (int j = 0; j < handlesIdentifiersCount; j++)
                {
                  IdentifierCollection identifiersList = handlesIdentifiers[j];
                  if (identifiersList.IndexOf(identifier) >= 0)
                  {
                    identifierSignatureRegion = identifiersList.FirstItem.Region.Clone();
                    identifierSignatureRegion.EndLine = identifier.Region.EndLine;
                    identifierSignatureRegion.EndColumn = identifier.Region.EndColumn;
                    break;
                  }
                }
              }
            }

            // Identifiers for which no span could be built are left untouched.
            if (identifierSignatureRegion != null)
            {
              // Unqualified references need no change; this comparison follows the language's case
              // sensitivity.
              if (string.Compare(identifierName, identifier.Name, this.isCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) != 0)
              {
                bool replaced = false;
                if (identifierName != null)
                {
                  if (this.currentClass.FullyQualifiedName != null)
                  {
                    // Exact match: equal length and equal text mean the reference names the moved
                    // class in full.
                    if (identifierName.Length == this.currentClass.FullyQualifiedName.Length)
                    {
                      if (string.Compare(identifierName, this.currentClass.FullyQualifiedName, this.isCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
                      {
                        this.ReplaceTypeInTextDocument(textDocument, projectFile, identifierSignatureRegion, identifier);
                        replaced = true;
                      }
                    }

                    // Partial qualification also counts: if the moved class's full name ends with
                    // the written name, such as "Old.Widget" against "Root.Old.Widget", the
                    // reference is replaced too. When the language ignores case, both sides are
                    // lowered first.
                    if (!replaced)
                    {
                      string compareString = this.isCaseSensitive ? identifierName : identifierName.ToLower(CultureInfo.CurrentCulture);
                      if ((this.isCaseSensitive ? this.currentClass.FullyQualifiedName : this.currentClass.FullyQualifiedName.ToLower(CultureInfo.CurrentCulture)).EndsWith(compareString))
                      {
                        this.ReplaceTypeInTextDocument(textDocument, projectFile, identifierSignatureRegion, identifier);
                        replaced = true;
                      }
                    }
                  }
                }

                // For a name that matches neither way, and so qualifies something else, the text
                // from span start up to the identifier is deleted, leaving only the bare
                // identifier.
                if (!replaced)
                {
                  identifierSignatureRegion.EndLine = identifier.Region.StartLine;
                  identifierSignatureRegion.EndColumn = identifier.Region.StartColumn;
                  this.DeleteNamespaceFromTextDocument(projectFile, textDocument, identifierSignatureRegion, identifier.Region);
                }
              }

              identifierSignatureRegion = null;
            }
          }
        }

        // The compilation unit is read after the edits, and its first namespace declaration is
        // where a using for the new namespace is placed.
        ICompilationUnit compilationUnit = this.parserService.GetCompilationUnitFromProjectFile(projectFile);
        INamespaceDeclaration newNamespaceDeclaration = compilationUnit.NamespaceDeclarations[0];
        bool isAdd = true;
        // Only the file that declares the moved type has its namespace or file layout changed, and
        // UpdateNames reports whether that file still needs a using for the new namespace; other
        // files keep isAdd true.
        if (object.Equals(projectFile, this.currentProjectFile))
        {
          isAdd = this.UpdateNames(textDocument, newNamespaceDeclaration);
        }

        if (isAdd)
        {
          // The compilation unit is fetched again because UpdateNames may have reparsed the file.
          compilationUnit = this.parserService.GetCompilationUnitFromProjectFile(projectFile);
          newNamespaceDeclaration = compilationUnit.NamespaceDeclarations[0];
          bool isTypeAdded = this.AddTypeReferenceToNamespaceInFile(textDocument, compilationUnit, newNamespaceDeclaration, projectFile, this.newNamespacePrefix);
          // In the declaring file, when the type's original namespace block has a using section
          // with a region, the new namespace is added there as well.
          INamespaceDeclaration currentNamespaceDeclaration = this.currentTypeDeclaration.NamespaceDeclaration;
          if (currentNamespaceDeclaration.Using != null && object.Equals(projectFile, this.currentProjectFile))
          {
            if (currentNamespaceDeclaration.Using.Region != null)
            {
              bool isNamespaceAdded = this.AddTypeReferenceToNamespaceInFile(textDocument, compilationUnit, currentNamespaceDeclaration, projectFile, this.newNamespacePrefix);
            }
          }
        }

        // The declaring file is reformatted once all its edits are done.
        if (object.Equals(projectFile, this.currentProjectFile))
        {
          this.ambienceAddInService.FormatProjectFile(this.currentProjectFile);
        }
      }
      finally
      {
        MemoryUtil.ReleaseComObject<TextDocument>(ref textDocument);
      }
    }

    /// <summary>
    /// Add type reference to namespace in project file.
    /// </summary>
    /// <param name="textDocument">Text document to insert namespace reference.</param>
    /// <param name="compilationUnit">Compilation unit for current file.</param>
    /// <param name="namespaceDeclaration">Namespace declaration to insert.</param>
    /// <param name="projectFile">Current project file.</param>
    /// <param name="namespaceName">Current namespace name.</param>
    /// <returns>True if namespace is added successefully.</returns>
    private bool AddTypeReferenceToNamespaceInFile(TextDocument textDocument, ICompilationUnit compilationUnit, INamespaceDeclaration namespaceDeclaration, IProjectFile projectFile, string namespaceName)
    {
      IRegion region = null;
      IUsing usingStatement = null;
      ITypeDeclaration typeDeclaration = null;
      // The type declaration of the compilation unit's first type in this file gives UsingHelper
      // its context; with no types, the method does nothing and returns false.
      if (compilationUnit.TypesTable != null)
      {
        if (compilationUnit.TypesTable.Count > 0)
        {
          typeDeclaration = compilationUnit.TypesTable[0].TypeDeclarations[projectFile.FullName];
        }
      }

      if (typeDeclaration != null)
      {
        // When the helper finds no using for the namespace, it hands back the insertion region and
        // the using object through its ref arguments, and the using is converted to source text
        // and inserted there. True means the namespace was missing, even if no region came back
        // and nothing was inserted.
        if (!UsingHelper.IsNamespaceExistInProjectFile(namespaceDeclaration, namespaceName, typeDeclaration, projectFile, ref region, ref usingStatement))
        {
          this.InsertNamespaceReferenceInTextDocument(textDocument, this.ambienceReflectionDecorator.Convert(usingStatement), projectFile, region);
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Update names in project file.
    /// </summary>
    /// <param name="textDocument">Text document to update.</param>
    /// <param name="namespaceDeclaration">New namespace object.</param>
    /// <returns>True - if file need to be inserted, False - otherwise.</returns>
    private bool UpdateNames(TextDocument textDocument, INamespaceDeclaration namespaceDeclaration)
    {
      string newNamespaceUsingStatement = string.Empty;
      string currentUsingStatement = string.Empty;
      // Using sections become source text only when they exist in the file, that is, when they
      // have a region; these strings are used only when the type goes to a new file.
      if (namespaceDeclaration.Using.Region != null)
      {
        newNamespaceUsingStatement = this.ambienceReflectionDecorator.Convert(namespaceDeclaration.Using);
      }

      if (this.currentTypeDeclaration.NamespaceDeclaration != null)
      {
        if (this.currentTypeDeclaration.NamespaceDeclaration.Using.Region != null)
        {
          currentUsingStatement = this.ambienceReflectionDecorator.Convert(this.currentTypeDeclaration.NamespaceDeclaration.Using);
        }
      }

      // An empty target file path means the type stays in its file and only its namespace changes.
      if (this.newNamespaceFilePath.Length == 0)
      {
        // When the target is the root (empty postfix) and the type sits in a named namespace, the
        // surrounding namespace lines are removed.
        if (this.newNamespacePostfix.Length == 0 && this.currentNamespaceName != null && this.currentNamespaceName.Length > 0)
        {
          this.DeleteEmptyNamespace(textDocument);
        }
        else
        {
          // When the target is the root and the type is in no namespace block, nothing changes
          // here, and true lets the caller add the using.
          if (this.newNamespacePostfix.Length == 0)
          {
            return true;
          }

          // Otherwise an existing namespace block is renamed in place, or a new block is wrapped
          // around the type when it had none.
          if (this.currentTypeDeclaration.NamespaceDeclaration.Region != null)
          {
            this.AddNamespaceToTextDocument(textDocument);
          }
          else
          {
            this.CreateNamespaceInTextDocumentWithType(textDocument);
          }
        }

        // When the type had a former namespace, a using for it is added to the file. The file is
        // reparsed first so that positions match the edited text.
        if (this.currentNamespaceName != null)
        {
          if (this.currentNamespaceName.Length > 0)
          {
            this.ParseProjectFile(this.currentProjectFile);
            TextDocument currentTextDocument = null;
            try
            {
              ICompilationUnit currentCompilationUnit = this.parserService.GetCompilationUnitFromProjectFile(this.currentProjectFile);
              currentTextDocument = SaveDocumentIDEHelperDecorator.GetOpenedTextDocument(this.currentProjectFile);
              INamespaceDeclaration currentNamespaceDeclaration = currentCompilationUnit.NamespaceDeclarations[0];
              bool isEmpty = this.AddTypeReferenceToNamespaceInFile(currentTextDocument, currentCompilationUnit, currentNamespaceDeclaration, this.currentProjectFile, this.currentNamespaceName);
            }
            finally
            {
              MemoryUtil.ReleaseComObject<TextDocument>(ref currentTextDocument);
            }
          }
        }

        // False tells the caller not to add a using for the new namespace to this file.
        return false;
      }

      // With a target file path, the type's text is taken from the current file, wrapped by the
      // ambience with both using sections and the postfix namespace, and saved as a new file.
      string typeContent = FileUtilityService.GetProjectFileRegionContent(this.currentProjectFile, this.currentTypeDeclaration.Region);
      string newFileContent = this.ambienceReflectionDecorator.ConvertToType(newNamespaceUsingStatement, currentUsingStatement, this.newNamespacePostfix, typeContent);
      FileUtilityService.SaveContentToProjectFile(this.newNamespaceFilePath, newFileContent);
      // The type is deleted from the old file with no region to select, so this deletion writes no
      // output row.
      this.DeleteNamespaceFromTextDocument(this.currentProjectFile, textDocument, this.currentTypeDeclaration.Region, null);
      this.ParseProjectFile(this.currentProjectFile);
      IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
      // The saved file is added to the same project; the COM project item is released at once, and
      // the file is then looked up again as a project file by name.
      ProjectItem projectItem = projectService.AddProjectItemFromFile(this.currentProjectFile.Project, this.newNamespaceFilePath, true) as ProjectItem;
      MemoryUtil.ReleaseComObject<ProjectItem>(ref projectItem);
      IProjectFile currentProjectFile = projectService.GetProjectFileByFileName(this.currentProjectFile.Project.Name, this.newNamespaceFilePath);
      TextDocument textDocumentOfCurrentProject = null;
      try
      {
        textDocumentOfCurrentProject = SaveDocumentIDEHelperDecorator.GetOpenedTextDocument(currentProjectFile);
        this.ambienceAddInService.FormatProjectFile(currentProjectFile);
        this.ParseProjectFile(currentProjectFile);
        ICompilationUnit compilationUnit = this.parserService.GetCompilationUnitFromProjectFile(currentProjectFile);
        // Namespace declaration index 1 of the new file is read for the log entry; its identifier
        // span gives the reported line and column.
        if (this.newNamespacePostfix.Length > 0)
        {
          IdentifierCollection namespaceNameTable = compilationUnit.NamespaceDeclarations[1].DeclarationIdentifiers;
          IRegion updatedRegion = namespaceNameTable.FirstItem.Region.Clone();
          updatedRegion.EndLine = namespaceNameTable.LastItem.Region.EndLine;
          updatedRegion.EndColumn = namespaceNameTable.LastItem.Region.EndColumn;
          this.OutputText(textDocumentOfCurrentProject, string.Format(CultureInfo.CurrentCulture, "  Added new namespace '{0}' in file '{1}' ...\n", new object[] { this.newNamespacePostfix, currentProjectFile.FullName }), string.Format(CultureInfo.CurrentCulture, "  Added new namespace in file '{0}' at line {1}, col {2} ...", new object[] { currentProjectFile.FullName, updatedRegion.StartLine, updatedRegion.StartColumn }), currentProjectFile, compilationUnit.NamespaceDeclarations[1].Region);
        }

        // The new file also gets a using for the type's former namespace when it had one.
        if (this.currentNamespaceName != null)
        {
          if (this.currentNamespaceName.Length > 0)
          {
            INamespaceDeclaration namespaceDeclaration1 = compilationUnit.NamespaceDeclarations[0];
            bool isEmpty = this.AddTypeReferenceToNamespaceInFile(textDocumentOfCurrentProject, compilationUnit, namespaceDeclaration1, currentProjectFile, this.currentNamespaceName);
          }
        }
      }
      finally
      {
        MemoryUtil.ReleaseComObject<TextDocument>(ref textDocumentOfCurrentProject);
      }

      // True makes the caller add a using for the new namespace to the old file.
      return true;
    }

    /// <summary>
    /// Insert type namespace reference in text document.
    /// </summary>
    /// <param name="textDocument">Text document to insert new namespace name.</param>
    /// <param name="namespaceName">Namespace name to insert.</param>
    /// <param name="projectFile">Current project file.</param>
    /// <param name="region">Region where to insert namespace reference.</param>
    private void InsertNamespaceReferenceInTextDocument(TextDocument textDocument, string namespaceName, IProjectFile projectFile, IRegion region)
    {
      // Nothing is inserted or logged without a region; the text goes at the region start, and the
      // undo flag is updated by reference.
      if (region != null)
      {
        this.OutputText(textDocument, "  Insert type reference ...\n", "  Insert type reference in file '{0}' at line {1}, col {2} ...", projectFile, region);
        SaveDocumentIDEHelperDecorator.InsertTextInRegion(textDocument, namespaceName, region.StartLine, region.StartColumn, ref this.isUndoSuccessfull);
      }
    }

    /// <summary>
    /// Replace namespace reference in text document.
    /// </summary>
    /// <param name="fullyQualifiedName">Fully qualified name of namespace.</param>
    /// <param name="projectFile">Current project file.</param>
    /// <param name="textDocument">Text document to modify.</param>
    /// <param name="region">Region where to modify new namespace name.</param>
    private void ReplaceNamespaceInTextDocument(string fullyQualifiedName, IProjectFile projectFile, TextDocument textDocument, IRegion region)
    {
      if (region != null)
      {
        // The logged region ends at the start column plus the new text's length, while the
        // replacement itself covers the original region. For example, "Tools.Widget" written at
        // column 10 logs an end column of 22.
        IRegion tempRegion = region.Clone();
        tempRegion.EndColumn = region.StartColumn + fullyQualifiedName.Length;
        this.OutputText(textDocument, "  Replaced type reference ...\n", "  Replaced type reference in file '{0}' at line {1}, col {2} ...", projectFile, tempRegion);
        SaveDocumentIDEHelperDecorator.ReplaceTextInRegion(textDocument, fullyQualifiedName, region.StartLine, region.StartColumn, region.EndLine, region.EndColumn, ref this.isUndoSuccessfull);
      }
    }

    /// <summary>
    /// Delete namespace reference from text document.
    /// </summary>
    /// <param name="projectFile">Current project file.</param>
    /// <param name="textDocument">Text document to modify.</param>
    /// <param name="regionToDelete">Region to delete.</param>
    /// <param name="regionToSelect">Region to select.</param>
    private void DeleteNamespaceFromTextDocument(IProjectFile projectFile, TextDocument textDocument, IRegion regionToDelete, IRegion regionToSelect)
    {
      // Logging needs a region to point at, so callers pass null to delete without an output row.
      if (regionToSelect != null)
      {
        this.OutputText(textDocument, "  Delete namespace reference ...\n", "  Delete namespace reference in file '{0}' at line {1}, col {2} ...", projectFile, regionToSelect);
      }

      if (regionToDelete != null)
      {
        SaveDocumentIDEHelperDecorator.DeleteTextInRegion(textDocument, regionToDelete.StartLine, regionToDelete.StartColumn, regionToDelete.EndLine, regionToDelete.EndColumn, ref this.isUndoSuccessfull);
      }
    }

    /// <summary>
    /// Create namespace in text document with type.
    /// </summary>
    /// <param name="textDocument">Text document to insert namespace reference.</param>
    private void CreateNamespaceInTextDocumentWithType(TextDocument textDocument)
    {
      // The closing text is inserted at the type's end before the opening text goes in at its
      // start line, because inserting at the start first would move the end position stored in the
      // region.
      IRegion namespaceRegion = this.currentTypeDeclaration.Region;
      string endNamespaceDeclaration = this.ambienceReflectionDecorator.ConvertToEndNamespaceDeclaration();
      SaveDocumentIDEHelperDecorator.InsertTextInRegion(textDocument, endNamespaceDeclaration, namespaceRegion.EndLine, namespaceRegion.EndColumn, ref this.isUndoSuccessfull);

      string startNamespaceDeclaration = this.ambienceReflectionDecorator.ConvertToStartNamespaceDeclaration(this.newNamespacePostfix);
      // The opening declaration goes at column 1 of the type's first line, ahead of any
      // indentation.
      SaveDocumentIDEHelperDecorator.InsertTextInRegion(textDocument, startNamespaceDeclaration, namespaceRegion.StartLine, 1, ref this.isUndoSuccessfull);

      // region for result
      IRegion resultRegion = namespaceRegion.Clone();
      // The logged region covers the inserted opening text on its first line, ending at its length
      // minus one; a 15-character opening text ends at column 14.
      resultRegion.EndLine = resultRegion.StartLine;
      resultRegion.StartColumn = 1;
      resultRegion.EndColumn = startNamespaceDeclaration.Substring(0, startNamespaceDeclaration.Length - 1).Length;
      this.OutputText(textDocument, string.Format(CultureInfo.CurrentCulture, "  Added new namespace '{0}' in file '{1}' ...\n", new object[] { this.newNamespacePostfix, this.currentProjectFile.FullName }), string.Format(CultureInfo.CurrentCulture, "  Added new namespace in file '{0}' at line {1}, col {2} ...", new object[] { this.currentProjectFile.FullName, resultRegion.StartLine, resultRegion.StartColumn }), this.currentProjectFile, resultRegion);
    }

    /// <summary>
    /// Add new namespace to text document.
    /// </summary>
    /// <param name="textDocument">Text document to update.</param>
    private void AddNamespaceToTextDocument(TextDocument textDocument)
    {
      // The namespace name's span runs from its first to its last identifier, all of "Root.Old"
      // for example. It is logged with the original coordinates and then replaced by the postfix.
      IdentifierCollection namespaceNameTable = this.currentTypeDeclaration.NamespaceDeclaration.DeclarationIdentifiers;
      IRegion resultRegion = namespaceNameTable.FirstItem.Region.Clone();
      resultRegion.EndLine = namespaceNameTable.LastItem.Region.EndLine;
      resultRegion.EndColumn = namespaceNameTable.LastItem.Region.EndColumn;
      this.OutputText(textDocument, string.Format(CultureInfo.CurrentCulture, "  Added new namespace '{0}' in file '{1}' ...\n", new object[] { this.newNamespacePostfix, this.currentProjectFile.FullName }), string.Format(CultureInfo.CurrentCulture, "  Added new namespace in file '{0}' at line {1}, col {2} ...", new object[] { this.currentProjectFile.FullName, resultRegion.StartLine, resultRegion.StartColumn }), this.currentProjectFile, resultRegion);
      SaveDocumentIDEHelperDecorator.ReplaceTextInRegion(textDocument, this.newNamespacePostfix, resultRegion.StartLine, resultRegion.StartColumn, resultRegion.EndLine, resultRegion.EndColumn, ref this.isUndoSuccessfull);
    }

    /// <summary>
    /// Delete empty namespace in text document.
    /// </summary>
    /// <param name="textDocument">Text document to update.</param>
    private void DeleteEmptyNamespace(TextDocument textDocument)
    {
      // The closing line is deleted before the opening line, because removing the opening line
      // first would shift the closing line up by one.
      SaveDocumentIDEHelper.DeleteLine(textDocument, this.currentTypeDeclaration.NamespaceDeclaration.Region.EndLine, ref this.isUndoSuccessfull);
      SaveDocumentIDEHelper.DeleteLine(textDocument, this.currentTypeDeclaration.NamespaceDeclaration.Region.StartLine, ref this.isUndoSuccessfull);
    }

    /// <summary>
    /// Output text to text document notification windows.
    /// </summary>
    /// <param name="textDocument">Current text document.</param>
    /// <param name="outputText">Output text.</param>
    /// <param name="logText">Log text.</param>
    /// <param name="projectFile">Current project file.</param>
    /// <param name="region">Log region.</param>
    private void OutputText(TextDocument textDocument, string outputText, string logText, IProjectFile projectFile, IRegion region)
    {
      TextPoint editPointForShowText = null;
      try
      {
        // An edit point is placed at the region start so the output item can point to it. The
        // TextPoint is released in finally, while the edit point stays with the item.
        editPointForShowText = textDocument.StartPoint;
        EditPoint point = editPointForShowText.CreateEditPoint();
        point.MoveToLineAndOffset(region.StartLine, region.StartColumn);
        CultureInfo cultureInfo = CultureInfo.CurrentCulture;
        string resultString = logText;
        // logText is a format string whose {0}, {1} and {2} take the file name, line and column;
        // callers that format it beforehand pass text with no placeholders.
        object[] param = new object[3] { projectFile.FullName, region.StartLine.ToString(), region.StartColumn.ToString() };
        string resultText = string.Format(cultureInfo, resultString, param);
        // Items build up here until Run flushes them to the output view.
        this.outputViewItems.Add(new OutputViewItem(outputText, projectFile, resultText, point));
      }
      finally
      {
        MemoryUtil.ReleaseComObject<TextPoint>(ref editPointForShowText);
      }
    }
    #endregion

    /// <summary>
    /// Correct namespace name of the file, removes root namespace path from that path.
    /// </summary>
    /// <param name="namespaceName">Namespace name to correct.</param>
    /// <param name="projectFile">Project file of the current file.</param>
    /// <returns>Namespace name to insert in some file.</returns>
    private static string CorrectNamespaceName(string namespaceName, IProjectFile projectFile)
    {
      // Only C# projects are adjusted; for other languages the name is returned unchanged.
      if (projectFile.Project.Language.Equals(ProjectLanguage.CSharp))
      {
        string rootNamespace = projectFile.Project.RootNamespace;
        IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
        // When the root namespace is the parser's global namespace name, compared ignoring case,
        // no root is prepended.
        if (string.Compare(rootNamespace, parserService.GlobalNamespace, StringComparison.OrdinalIgnoreCase) == 0)
        {
          return namespaceName;
        }

        // A name outside the root gets the root prepended: with root "Root", "Tools" becomes
        // "Root.Tools" and an empty name becomes "Root". A name that starts with the root is
        // returned unchanged.
        if (!namespaceName.StartsWith(rootNamespace))
        {
          if (namespaceName.Length > 0)
          {
            return projectFile.Project.RootNamespace + "." + namespaceName;
          }

          return rootNamespace;
        }
      }

      return namespaceName;
    }

    /// <summary>
    /// Correct full name of the identifier, removes root namespace from that fullname.
    /// </summary>
    /// <param name="fullyQualifiedName">Full name of identifier.</param>
    /// <param name="projectFile">Project file of the current file.</param>
    /// <returns>Fullname of identifier to insert.</returns>
    private static string CorrectId(string fullyQualifiedName, IProjectFile projectFile)
    {
      // Only C# names are adjusted. A name equal to the root, ignoring case, becomes empty, and
      // "Root.Tools" becomes "Tools"; anything else, including an empty name, comes back
      // unchanged.
      if (projectFile.Project.Language.Equals(ProjectLanguage.CSharp))
      {
        string rootNamespace = projectFile.Project.RootNamespace;
        if (string.Compare(fullyQualifiedName, rootNamespace, StringComparison.OrdinalIgnoreCase) == 0)
        {
          return string.Empty;
        }
        else if (fullyQualifiedName.Length > 0)
        {
          if (fullyQualifiedName.StartsWith(rootNamespace + "."))
          {
            return fullyQualifiedName.Substring(rootNamespace.Length + 1);
          }
        }
      }

      return fullyQualifiedName;
    }

    /// <summary>
    /// Remove type reference from text document.
    /// </summary>
    /// <param name="textDocument">Text document to modify.</param>
    /// <param name="projectFile">Current project file.</param>
    /// <param name="identifierSignatureRegion">Region of identifier to replace.</param>
    /// <param name="identifier">Identifier to replace.</param>
    private void ReplaceTypeInTextDocument(TextDocument textDocument, IProjectFile projectFile, IRegion identifierSignatureRegion, IIdentifier identifier)
    {
      // The span is extended to the identifier's end so that the whole qualified reference, such
      // as "Root.Old.Widget", is replaced.
      identifierSignatureRegion.EndLine = identifier.Region.EndLine;
      identifierSignatureRegion.EndColumn = identifier.Region.EndColumn;
      // The replacement is the class name prefixed by the postfix with its root stripped; an empty
      // or root-only postfix leaves just the name.
      string name = identifier.Name;
      if (this.newNamespacePostfix != null)
      {
        if (this.newNamespacePostfix.Length > 0)
        {
          string newNamespaceName = CorrectId(this.newNamespacePostfix, this.currentProjectFile);
          if (newNamespaceName != null)
          {
            if (newNamespaceName.Length > 0)
            {
              name = newNamespaceName + "." + identifier.Name;
            }
          }
        }
      }

      this.ReplaceNamespaceInTextDocument(name, projectFile, textDocument, identifierSignatureRegion);
    }

    /// <summary>
    /// True if current type reference to methods or types in parent, False - otherwise.
    /// </summary>
    /// <returns>True if current type reference to methods or types in parent, False - otherwise.</returns>
    private bool HasReferencesToParent()
    {
      ReturnTypeCollection baseTypes = this.currentClass.BaseTypes;
      // Base types are checked first, including their generic arguments.
      if (this.HasReferencesToParent(this.currentClass.BaseTypes))
      {
        return true;
      }

      // Members are inspected only when the class exposes InnerMembers through IClassInterface.
      // For each member, its return type, its parameter types and, for routines, its local
      // constant and variable types are checked, and the first hit returns true.
      IClassInterface currentClassInterface = this.currentClass as IClassInterface;
      if (currentClassInterface != null)
      {
        MemberCollection innerMembers = currentClassInterface.InnerMembers;
        if (innerMembers != null)
        {
          int innerMembersCount = innerMembers.Count;
          for (int i = 0; i < innerMembersCount; i++)
          {
            IMember member = innerMembers[i];
            if (this.HasReferencesToParent(member.ReturnType))
            {
              return true;
            }

            IParameters parameters = member as IParameters;
            if (parameters != null)
            {
              ParameterCollection paramCollection = parameters.Parameters;
              int paramCount = paramCollection.Count;
              for (int j = 0; j < paramCount; j++)
              {
                IParameter param = paramCollection[j];
                if (this.HasReferencesToParent(param.ReturnType))
                {
                  return true;
                }
              }
            }

            IRoutine routine = member as IRoutine;
            if (routine != null)
            {
              int constsCount = routine.Constants.Count;
              for (int j = 0; j < constsCount; j++)
              {
                ILocalConstant constVar = routine.Constants[j];
                if (this.HasReferencesToParent(constVar.ReturnType))
                {
                  return true;
                }
              }

              int varCount = routine.Variables.Count;
              for (int j = 0; j < varCount; j++)
              {
                ILocalVariable var = routine.Variables[j];
                if (this.HasReferencesToParent(var.ReturnType))
                {
                  return true;
                }
              }
            }

            // Each identifier used in the member is then resolved, and the parent of its
            // definition is compared with the moved class's parent.
            IdentifierCollection identifiers = member.Identifiers;
            if (identifiers != null)
            {
              int identifiersCount = identifiers.Count;
              for (int n = 0; n < identifiersCount; n++)
              {
                IIdentifier identifier = identifiers[n];
                object definition = identifier.Definition;

                // A definition that is a list starting with an ExpressionResult, recognised by
                // type name, is treated as unresolved and resolved below.
                ArrayList definitionArrayList = definition as ArrayList;
                if (definitionArrayList != null)
                {
                  if (definitionArrayList.Count > 0)
                  {
                    Type definitionType = definitionArrayList[0].GetType();
                    if (definitionType != null)
                    {
                      if (definitionType.FullName != null)
                      {
                        if (definitionType.FullName == "TalreLio.Refactoring.ExpressionEvaluator.ExpressionResult")
                        {
                          definition = null;
                        }
                      }
                    }
                  }
                }

                // Unresolved identifiers inside expressions are resolved against the type's part
                // in the expression's file; the resolver stores the result in
                // identifier.Definition, which is then read back.
                if (definition == null)
                {
                  IExpression expression = identifier.Parent as IExpression;
                  if (expression != null)
                  {
                    ITypeDeclaration typeDeclaration = this.currentClass.TypeDeclarations[expression.ProjectFile.FullName];
                    if (typeDeclaration != null)
                    {
                      bool foundIdentifierResult = new MemberIdentifierResolver(typeDeclaration.NamespaceDeclaration, this.currentClass, null).ResolveIdentifierFromExpression(identifier, expression);
                      definition = identifier.Definition;
                    }
                  }
                }

                // A definition counts as a reference to the enclosing type when its parent is the
                // same object as the moved class's parent. This covers a member, a class other
                // than the moved one, a method group, a class list, or a list of members or method
                // groups.
                if (definition != null)
                {
                  IMember node = definition as IMember;
                  if (node != null)
                  {
                    if (node.Parent == this.currentClass.Parent)
                    {
                      return true;
                    }
                  }

                  IClassBase idenClass = definition as IClassBase;
                  if (idenClass != null && idenClass != this.currentClass)
                  {
                    if (idenClass.Parent == this.currentClass.Parent)
                    {
                      return true;
                    }
                  }

                  MethodCollection idenMethods = definition as MethodCollection;
                  if (idenMethods != null)
                  {
                    int idenMethodsCount = idenMethods.Count;
                    for (int j = 0; j < idenMethodsCount; j++)
                    {
                      IMethod method = idenMethods[j];
                      if (method != null)
                      {
                        if (method.Parent == this.currentClass.Parent)
                        {
                          return true;
                        }
                      }
                    }
                  }

                  ClassBaseCollection idenClasses = definition as ClassBaseCollection;
                  if (idenClasses != null)
                  {
                    int idenClassesCount = idenClasses.Count;
                    for (int j = 0; j < idenClassesCount; j++)
                    {
                      idenClass = idenClasses[j];
                      if (idenClass != null && idenClass != this.currentClass)
                      {
                        if (idenClass.Parent == this.currentClass.Parent)
                        {
                          return true;
                        }
                      }
                    }
                  }

                  ArrayList idenMembers = definition as ArrayList;
                  if (idenMembers != null)
                  {
                    int idenMembersCount = idenMembers.Count;
                    for (int j = 0; j < idenMembersCount; j++)
                    {
                      IMember idenMember = idenMembers[j] as IMember;
                      if (idenMember != null)
                      {
                        if (idenMember.Parent == this.currentClass.Parent)
                        {
                          return true;
                        }
                      }

                      idenMethods = idenMembers[j] as MethodCollection;
                      if (idenMethods != null)
                      {
                        int count = idenMethods.Count;
                        for (int k = 0; k < count; k++)
                        {
                          IMethod method = idenMethods[k];
                          if (method != null)
                          {
                            if (method.Parent == this.currentClass.Parent)
                            {
                              return true;
                            }
                          }
                        }
                      }
                    }
                  }
                }
              }
            }
          }
        }
      }

      // No check found a dependency on the enclosing type.
      return false;
    }

    /// <summary>
    /// True if current type reference to methods or types in parent, False - otherwise.
    /// </summary>
    /// <param name="returnTypeCollection">List of return types to check.</param>
    /// <returns>True if current type reference to methods or types in parent, False - otherwise.</returns>
    private bool HasReferencesToParent(ReturnTypeCollection returnTypeCollection)
    {
      // A null collection counts as no reference. Each type is checked, then its generic arguments
      // recursively, so for List<Inner> both List and Inner are tested.
      if (returnTypeCollection != null)
      {
        int count = returnTypeCollection.Count;
        for (int i = 0; i < count; i++)
        {
          IReturnType returnType = returnTypeCollection[i];
          if (this.HasReferencesToParent(returnType))
          {
            return true;
          }

          ReturnTypeCollection childReturnTypeCollection = returnType.GenericArguments;
          if (childReturnTypeCollection != null)
          {
            if (this.HasReferencesToParent(childReturnTypeCollection))
            {
              return true;
            }
          }
        }
      }

      return false;
    }

    /// <summary>
    /// True if current type reference to methods or types in parent, False - otherwise.
    /// </summary>
    /// <param name="returnType">Return type to check.</param>
    /// <returns>True if current type reference to methods or types in parent, False - otherwise.</returns>
    private bool HasReferencesToParent(IReturnType returnType)
    {
      if (returnType != null)
      {
        // The type is looked up from the moved type's declaration, so names resolve as they do
        // there; types that cannot be resolved count as no reference.
        IType searchType = returnType.FindType(this.currentTypeDeclaration, null, this.isCaseSensitive, false);
        if (searchType != null)
        {
          IType parent = this.currentClass.Parent;
          ITypeParameter typeParameter = searchType as ITypeParameter;
          // A generic parameter counts when its owner is the moved class's parent or any type
          // further out. The walk starts at the parent, so the moved class's own type parameters
          // return false.
          if (typeParameter != null)
          {
            ITypeParameters ownerType = typeParameter.Owner;
            if (ownerType != null)
            {
              while (parent != null)
              {
                if (parent == ownerType)
                {
                  return true;
                }

                parent = parent.Parent;
              }
            }

            return false;
          }

          // Any other type counts when it is declared inside the moved class's parent or one of
          // that parent's enclosing types, such as a sibling nested type; the moved class itself
          // is excluded.
          IType searchParentType = searchType.Parent;
          if (searchParentType != null && searchType != this.currentClass)
          {
            while (parent != null)
            {
              if (parent == searchParentType)
              {
                return true;
              }

              parent = parent.Parent;
            }
          }
        }
      }

      return false;
    }

    #region Dispose

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">True - if need to dispose, False - otherwise.</param>
    protected override void Dispose(bool disposing)
    {
      // State is cleared only on explicit disposal: base disposal runs first, then references are
      // dropped and pending output items are cleared.
      if (disposing)
      {
        base.Dispose(disposing);
        this.currentClass = null;
        this.currentTypeDeclaration = null;
        this.currentProjectFile = null;
        this.ambienceAddInService = null;
        this.parserService = null;
        this.outputViewService = null;
        this.ambienceReflectionDecorator = null;
        this.projectFileRegions = null;
        this.typeIdentifierTable = null;
        if (this.outputViewItems != null)
        {
          this.outputViewItems.Clear();
          this.outputViewItems = null;
        }
      }
    }
    #endregion
  }
}
