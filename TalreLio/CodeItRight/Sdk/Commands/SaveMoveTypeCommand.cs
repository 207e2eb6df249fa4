/*
 * Moves one type declaration to another namespace, lifts a nested type out of its enclosing type,
 * or cuts the type into a new file, and rewrites the references to it through the IDE text
 * documents. The constructor splits the target namespace into a root-relative name and a full name
 * and records the namespace that now encloses the type. ProcessCommand runs three checks that
 * throw before any text is edited. It then goes through each entry of _projectFileRegions:
 * ProcessProjectFile rewrites or strips the qualifiers of the type's references, calls MoveType
 * for the source file and adds using directives, and ParseFile runs after each file. Each text
 * edit goes through a proxy helper that takes _documentWasChanged by ref, and each COM text
 * document is released in a finally block.
 */
using System;
using System.IO;
using System.Collections;
using System.Windows.Forms;
using System.Globalization;
using System.Threading;

using EnvDTE;

using TalreLio.Core.Services;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Core.Utils;
using TalreLio.CodeItRight.Sdk.Utils;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeItRight.Sdk.Commands
{
    /// <summary>
    /// Holds the state for moving _currentClass, fixed in the constructor and read by every method;
    /// ProcessCommand is the override that does the work.
    /// </summary>
    internal class SaveMoveTypeCommand : SaveAbstractCommand
    {
        #region Private fields
        /// <summary>
        /// The type being moved. Its Parent is the enclosing type, which is checked for references
        /// and which receives the copy when a nested type is lifted.
        /// </summary>
        private IClassBase _currentClass;
        /// <summary>
        /// The file that declares the moved type. Each processed file is compared with it by Equals
        /// to decide whether MoveType, the extra using insertion and formatting run.
        /// </summary>
        private IProjectFile _currentProjectFile;
        /// <summary>
        /// The declaration of the moved type inside _currentProjectFile, looked up by the file's
        /// full name. GetTypeRegion widens its region to take in a leading XML comment.
        /// </summary>
        private ITypeDeclaration _currentTypeDeclaration;
        /// <summary>
        /// Copied from the project in the constructor; decides whether name comparisons in
        /// ProcessProjectFile and the type lookup ignore case.
        /// </summary>
        private bool _isCaseSensitive;
        /// <summary>
        /// Language-specific converter that renders using blocks, namespace openings and closings,
        /// and the whole text of a new file.
        /// </summary>
        private AmbienceReflectionDecorator _currentAmbience;
        /// <summary>
        /// Per-file region lists, read by index from 0 to Count - 1 in ProcessCommand.
        /// </summary>
        private ProjectFileSortedRegionsDictionary _projectFileRegions;
        /// <summary>
        /// Maps each region to the identifier that refers to the moved type; a region whose value
        /// is not an IIdentifier is skipped.
        /// </summary>
        private Hashtable _typeIdentifierTable;
        /// <summary>
        /// Passed by ref to every proxy insert, replace and delete call made by this class.
        /// </summary>
        private bool _documentWasChanged;
        #endregion
        #region Fields
        /// <summary>
        /// Target path. A null path keeps the type in the current file and is the only case that
        /// allows lifting a nested type. An empty path also keeps it in place. Any other value
        /// writes the type to a new file.
        /// </summary>
        private string _destinationFileName = String.Empty;
        /// <summary>
        /// Target namespace relative to the project's root namespace, for example "Tools" for
        /// "Acme.Tools" under root "Acme", and empty for "Acme" itself.
        /// </summary>
        private string _newNamespaceName = String.Empty;
        /// <summary>
        /// Target namespace as computed by GetFullNamespaceName; it is used for the uniqueness
        /// check and the using directives added to each file.
        /// </summary>
        private string _newFullNamespaceName = String.Empty;
        /// <summary>
        /// Full name of the namespace that encloses the type now; it stays empty when that
        /// namespace declaration has no region.
        /// </summary>
        private string _oldFullNamespaceName = String.Empty;
        #endregion

        #region Constructors
        /// <summary>
        /// Takes the project's case sensitivity and root namespace from projectFile, derives the
        /// two new namespace names, and finds the type's declaration in this file through
        /// currentClass.TypeDeclarations.
        /// </summary>
        public SaveMoveTypeCommand(IProjectFile projectFile, string namespaceName, string destinationFileName,
                                   IClassBase currentClass, ProjectFileSortedRegionsDictionary projectFileRegions,
                                   Hashtable typeIdentifierTable)
        {
            _currentClass = currentClass;
            _isCaseSensitive = projectFile.Project.CaseSensitive;
            _destinationFileName = destinationFileName;
            string rootNamespace = projectFile.Project.RootNamespace;
            // With root "Acme": "Acme.Tools.Io" gives "Tools.Io", "Acme" gives an empty name, and
            // "AcmeX" or "Other" is kept whole because the prefix test requires the trailing dot.
            // With an empty root the name is always kept as given. Equals and StartsWith here
            // compare case-sensitively.
            if ((rootNamespace.Length > 0) && (namespaceName.Equals(rootNamespace) ||
                namespaceName.StartsWith(rootNamespace + ".")))
            {
                if (!namespaceName.Equals(rootNamespace))
                    _newNamespaceName = namespaceName.Substring(rootNamespace.Length + 1);
            }
            else _newNamespaceName = namespaceName;
            // Uses the argument as passed, not the stripped _newNamespaceName, so the root prefix
            // is decided only by GetFullNamespaceName.
            _newFullNamespaceName = GetFullNamespaceName(namespaceName, projectFile);
            _currentProjectFile = projectFile;
            _currentTypeDeclaration = currentClass.TypeDeclarations[projectFile.FullName];
            // The old namespace is recorded only when the enclosing declaration has a region.
            // Later code treats an empty _oldFullNamespaceName as "no namespace to clear or
            // import".
            if (_currentTypeDeclaration.NamespaceDeclaration.Region != null)
                _oldFullNamespaceName = _currentTypeDeclaration.NamespaceDeclaration.FullyQualifiedName;
            _projectFileRegions = projectFileRegions;
            _typeIdentifierTable = typeIdentifierTable;
            _currentAmbience = AmbienceService.CurrentAmbience(_currentProjectFile);

            _startOutputMessage = "\n  ------ Move Type operation started: ------\n\n";
            _succeedOutputMessage = "\n  ---------------------- Done ----------------------\n" +
                                    "  Move Type operation was done successfully.\n";
            _failedOutputMessage = "\n  ---------------------- Done ----------------------\n" +
                                   "  Move Type operation failed\n";
        }
        #endregion

        #region Methods - Protected (Template)
        /// <summary>
        /// All three checks come before the loop, so a thrown CirCorrectException leaves every
        /// document unedited. After that, each file's edits are applied and the file is reparsed
        /// before the next one.
        /// </summary>
        protected internal override void ProcessCommand(ref bool documentWasChanged)
        {
            // The lookup returns null when the destination path is not a file of the current
            // project.
            IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
            IProjectFile projectFile = projectService.GetProjectFileByFileName(
                _currentProjectFile.Project != null ? _currentProjectFile.Project.Name : null, _destinationFileName);

            bool b1 = _destinationFileName != null;
            // Fails only if the destination is non-empty, exists on disk and already belongs to
            // the project. A file that exists on disk but is not in the project passes this check
            // and is overwritten later by SaveContentToFile.
            if (b1 && _destinationFileName.Length > 0 && File.Exists(_destinationFileName) && projectFile != null)
                throw new CirCorrectException("File with this name already exists.");

            // Checks the name the type will have after the move. For example, new namespace
            // "Acme.Tools" and class "Parser" give "Acme.Tools.Parser". A clash is fatal only when
            // the type stays in its file: the destination is null or equals the current file,
            // compared without case. An empty destination is not equal to the file name, so it
            // does not throw here.
            if (!SuggestCorrectedCirSnippetHelperProxy.IsUniqueTypeName(
                    _currentProjectFile.Project.Name, _newFullNamespaceName + "." + _currentClass.Name,
                    _currentProjectFile.Project.CaseSensitive))
            {
                if ((_destinationFileName == null) || (String.Compare(
                        _destinationFileName, _currentProjectFile.FullName, true, CultureInfo.InvariantCulture) == 0))
                    throw new CirCorrectException("Type or namespace with this name already exists.");
            }

            // Rejects the move if the type's base types, member signatures, locals or resolved
            // identifiers point at types or members declared in the enclosing type chain.
            if (CurrentTypeReferencesParentType())
                throw new CirCorrectException("The type has references to methods or types " +
                                      "that are declared in the parent class.");

            // ParseFile runs right after each file's edits, so the next parser lookup for that
            // file sees the edited text.
            int count = _projectFileRegions.Count;
            for (int i = 0; i < count; i++)
            {
                ProjectFileSortedRegions projectFileRegion = _projectFileRegions[i];
                ProcessProjectFile(projectFileRegion);
                ParseFile(projectFileRegion.ProjectFile);
            }
        }

        /// <summary>
        /// Builds the dotted name that a reference is written with. With no expression it returns
        /// the bare identifier name. A type identifier gives its fully qualified name. Otherwise
        /// the loop descends while each level has exactly one inner expression of member-access
        /// kind and prepends that level's first identifier. For example, "Parser" under "Tools" and
        /// then "Acme" becomes "Tools.Parser" and then "Acme.Tools.Parser". The loop stops at the
        /// first level with zero or several inner expressions.
        /// </summary>
        private string GetTypeFullNameFromExpression(IIdentifier identifier, IExpression expression)
        {
            string identifierName = identifier.Name;
            if (expression == null)
                return identifierName;

            ITypeIdentifier typeIdentifier = identifier as ITypeIdentifier;
            if (typeIdentifier != null)
                return typeIdentifier.FullyQualifiedName;

            IExpression innerExpr = expression.InnerExpressions.Count == 1 ? expression.InnerExpressions[0] : null;
            IIdentifier innerIdentifier = null;
            while (innerExpr != null && innerExpr.InnerExpressions.Count == 1 &&
                (innerExpr.InnerExpressions[0].ExpressionType.Equals(ExpressionType.MemberAccess) ||
                innerExpr.InnerExpressions[0].ExpressionType.Equals(ExpressionType.MemberAccess)))
            {
                IExpression innerExpr1 = innerExpr.InnerExpressions[0];
                innerIdentifier = innerExpr1.Identifiers[0];
                identifierName = innerIdentifier.Name + "." + identifierName;
                innerExpr = innerExpr1.InnerExpressions.Count == 1 ? innerExpr1.InnerExpressions[0] : null;
            }
            return identifierName;
        }

        /// <summary>
        /// Handles one file in three stages: it rewrites or strips the qualifier of each reference
        /// to the moved type, moves the type when this is the source file, and inserts using
        /// directives for the new namespace. It then formats the source file. The text document
        /// opened here is released in the finally block even if an edit throws.
        /// </summary>
        private void ProcessProjectFile(ProjectFileSortedRegions projectFileRegions)
        {
            IProjectFile projectFile = projectFileRegions.ProjectFile;
            RegionCollection regions = projectFileRegions.SortedRegions;

            TextDocument textDocument = null;
            try
            {
                textDocument = SaveDocumentIDEHelperDecoratorProxy.GetOpenedTextDocument(projectFile);
                int count = regions.Count;
                // Regions are visited from last to first. When the regions are in ascending order,
                // each edit lands after every region still to be visited, so their recorded lines
                // and columns remain valid.
                for (int i = count - 1; i >= 0; i--)
                {
                    IIdentifier identifier = _typeIdentifierTable[regions[i]] as IIdentifier;
                    if (identifier == null) continue;

                    object parent = identifier.Parent;
                    string identifierName = String.Empty;
                    IRegion namespaceRegion = null;

                    // For an expression parent, the qualifier span runs from the expression's
                    // first identifier to its last when the identifier is a type identifier.
                    // Otherwise it is the whole region of the expression's parent.
                    if (parent is IExpression)
                    {
                        IExpression expression = parent as IExpression;
                        identifierName = GetTypeFullNameFromExpression(identifier, expression);
                        if (identifier is ITypeIdentifier && expression.Identifiers != null &&
                            expression.Identifiers.Count > 0)
                        {
                            namespaceRegion = expression.Identifiers.FirstItem.Region.Clone();
                            namespaceRegion.EndLine = expression.Identifiers.LastItem.Region.EndLine;
                            namespaceRegion.EndColumn = expression.Identifiers.LastItem.Region.EndColumn;
                        }
                        else
                        {
                            namespaceRegion = ((IExpression)expression.Parent).Region.Clone();
                        }
                    }
                    else if (parent is IReturnType)
                    {
                        IReturnType returnType = parent as IReturnType;
                        identifierName = returnType.FullyQualifiedName;
                        IdentifierCollection allIdentifiers = returnType.GetAllIdentifiers();
                        if (allIdentifiers != null && allIdentifiers.FirstItem != null &&
                                allIdentifiers.LastItem != null)
                        {
                            namespaceRegion = allIdentifiers.FirstItem.Region.Clone();
                            namespaceRegion.EndLine = allIdentifiers.LastItem.Region.EndLine;
                            namespaceRegion.EndColumn = allIdentifiers.LastItem.Region.EndColumn;
                        }
                    }
                    else if (parent is IUsingMember)
                    {
                        IUsingMember usingMember = parent as IUsingMember;
                        identifierName = usingMember.FullyQualifiedName;
                        IdentifierCollection declarationIdentifiers = usingMember.DeclarationIdentifiers;
                        if (declarationIdentifiers != null && declarationIdentifiers.FirstItem != null &&
                            declarationIdentifiers.LastItem != null)
                        {
                            namespaceRegion = declarationIdentifiers.FirstItem.Region.Clone();
                            namespaceRegion.EndLine = declarationIdentifiers.LastItem.Region.EndLine;
                            namespaceRegion.EndColumn = declarationIdentifiers.LastItem.Region.EndColumn;
                        }
                    }

                    // Used only when no earlier branch produced a span. For an implements list,
                    // the span runs from the list's first identifier to the end of this
                    // identifier.
                    if (namespaceRegion == null && parent is IImplementsIdentifiers)
                    {
                        IdentifierCollection implementsIdentifiers = ((IImplementsIdentifiers)parent).ImplementsIdentifiers;
                        if (implementsIdentifiers.IndexOf(identifier) >= 0)
                        {
                            namespaceRegion = implementsIdentifiers.FirstItem.Region.Clone();
                            namespaceRegion.EndLine = identifier.Region.EndLine;
                            namespaceRegion.EndColumn = identifier.Region.EndColumn;
                        }
                    }

                    // Same as the implements case, but for handles clauses. It uses the first
                    // clause whose identifier collection contains this identifier, and the break
                    // stops the search there.
                    if (namespaceRegion == null && parent is IHandlesIdentifiers)
                    {
                        IdentifierCollectionList handlesIdentifierList = ((IHandlesIdentifiers)parent).HandlesIdentifiers;
                        int countList = handlesIdentifierList.Count;
                        for (int j = 0; j < countList; j++)
                        {
                            IdentifierCollection handlesIdentifier = handlesIdentifierList[j];
                            if (handlesIdentifier.IndexOf(identifier) >= 0)
                            {
                                namespaceRegion = handlesIdentifier.FirstItem.Region.Clone();
                                namespaceRegion.EndLine = identifier.Region.EndLine;
                                namespaceRegion.EndColumn = identifier.Region.EndColumn;
                                break;
                            }
                        }
                    }

                    if (namespaceRegion != null)
                    {
                        // Acts only on qualified references. A computed name such as
                        // "Acme.Old.Parser" differs from the bare "Parser", while an unqualified
                        // "Parser" compares equal and is left alone.
                        if (String.Compare(identifierName, identifier.Name, !_isCaseSensitive,
                                           CultureInfo.InvariantCulture) != 0)
                        {
                            bool b1 = false;
                            if (identifierName != null && _currentClass.FullyQualifiedName != null)
                            {
                                // An exact match with the moved type's full name rewrites the
                                // qualifier to the new namespace through RenameNamespace.
                                if ((identifierName.Length == _currentClass.FullyQualifiedName.Length) &&
                                    (String.Compare(identifierName, _currentClass.FullyQualifiedName,
                                    !_isCaseSensitive, CultureInfo.InvariantCulture) == 0))
                                {
                                    RenameNamespace(textDocument, projectFile, namespaceRegion, identifier);
                                    b1 = true;
                                }

                                if (!b1)
                                {
                                    // Otherwise a case-folded suffix match also counts. For
                                    // example, "Old.Parser" written against the full name
                                    // "Acme.Old.Parser" is rewritten the same way.
                                    string identifierFullName = _isCaseSensitive ? identifierName :
                                        identifierName.ToLower(CultureInfo.InvariantCulture);
                                    string currentClassFullName = _isCaseSensitive ?
                                        _currentClass.FullyQualifiedName :
                                        _currentClass.FullyQualifiedName.ToLower(CultureInfo.InvariantCulture);
                                    if (currentClassFullName.EndsWith(identifierFullName))
                                    {
                                        RenameNamespace(textDocument, projectFile, namespaceRegion, identifier);
                                        b1 = true;
                                    }
                                }
                            }
                            // If neither match applies, the span is cut back to end where the
                            // identifier starts, so only the qualifier text is deleted. For
                            // example, "Foo.Parser" becomes "Parser". The identifier's own region
                            // is passed as the output location.
                            if (!b1)
                            {
                                namespaceRegion.EndLine = identifier.Region.StartLine;
                                namespaceRegion.EndColumn = identifier.Region.StartColumn;
                                DeleteTextInIDEDocument(projectFile, textDocument, namespaceRegion, identifier.Region);
                            }
                        }
                        namespaceRegion = null;
                    }
                }

                // After the reference edits, the first namespace declaration of the file's
                // compilation unit is taken as the root declaration for MoveType and ProcessUsing.
                ICompilationUnit compilationUnit = _parserService.GetCompilationUnitFromProjectFile(projectFile);
                INamespaceDeclaration namespaceDeclaration = compilationUnit.NamespaceDeclarations[0];
                bool b3 = true;
                // Only the source file has the type moved. If MoveType returns false, the using
                // insertions below are skipped for this file.
                if (projectFile.Equals(_currentProjectFile))
                    b3 = MoveType(textDocument, namespaceDeclaration);

                if (b3)
                {
                    // The compilation unit is fetched again because MoveType may have edited the
                    // file.
                    compilationUnit = _parserService.GetCompilationUnitFromProjectFile(projectFile);
                    namespaceDeclaration = compilationUnit.NamespaceDeclarations[0];
                    ProcessUsing(textDocument, compilationUnit, namespaceDeclaration, projectFile, _newFullNamespaceName);
                    INamespaceDeclaration namespaceDeclaration1 = _currentTypeDeclaration.NamespaceDeclaration;
                    // In the source file, the type's original namespace declaration also gets the
                    // new namespace import when it has its own using block with a region.
                    if (namespaceDeclaration1.Using != null && namespaceDeclaration1.Using.Region != null && projectFile.Equals(_currentProjectFile))
                        ProcessUsing(textDocument, compilationUnit, namespaceDeclaration1, projectFile, _newFullNamespaceName);
                }

                if (projectFile.Equals(_currentProjectFile))
                    _ambienceAddInService.FormatProjectFile(_currentProjectFile);

            } finally
            {
                MemoryUtilProxy.ReleaseComObject(ref textDocument);
            }
        }

        /// <summary>
        /// Returns true only when a using directive was inserted. It takes the first entry of the
        /// unit's type table, and its declaration in this file, as the place to check. The helper
        /// reports whether the namespace is already imported; when it is not, the helper fills
        /// namespaceRegion and usingInserted, and the ambience turns that IUsing into the text to
        /// insert. It returns false when the unit has no types, the type has no declaration in this
        /// file, or the import already exists.
        /// </summary>
        private bool ProcessUsing(TextDocument textDocument, ICompilationUnit unit,
                                  INamespaceDeclaration namespaceDeclaration, IProjectFile projectFile,
                                  string newFullNamespaceName)
        {
            IRegion namespaceRegion = null;
            IUsing usingInserted = null;
            ITypeDeclaration typeDeclaration = null;
            if (unit.TypesTable != null && unit.TypesTable.Count > 0)
                typeDeclaration = unit.TypesTable[0].TypeDeclarations[projectFile.FullName];
            if (typeDeclaration != null &&
                !UsingHelperProxy.IsNamespaceExistInProjectFile(
                    namespaceDeclaration, newFullNamespaceName, typeDeclaration, projectFile,
                    ref namespaceRegion, ref usingInserted))
            {
                InsertTextInIDEDocument(textDocument, _currentAmbience.Convert(usingInserted), projectFile, namespaceRegion);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Chooses one of three paths. A null destination whose namespace matches the old one lifts
        /// the nested type out of its enclosing type. A null or empty destination changes the
        /// namespace declaration in place. Any other destination moves the type into a new file. It
        /// returns false only after an in-place namespace change, which makes ProcessProjectFile
        /// skip its using insertion; in every other case it returns true.
        /// </summary>
        private bool MoveType(TextDocument textDocument, INamespaceDeclaration rootNamespaceDeclaration)
        {
            // Both using blocks are rendered before any edit, so the new file can start with the
            // same imports the type had.
            string usingBlockContent = String.Empty;
            string usingBlockContent1 = String.Empty;

            if (rootNamespaceDeclaration.Using.Region != null)
                usingBlockContent = _currentAmbience.Convert(rootNamespaceDeclaration.Using);

            if (_currentTypeDeclaration.NamespaceDeclaration != null &&
                _currentTypeDeclaration.NamespaceDeclaration.Using.Region != null)
                usingBlockContent1 = _currentAmbience.Convert(_currentTypeDeclaration.NamespaceDeclaration.Using);

            if (_destinationFileName == null || _destinationFileName.Length == 0)
            {
                if (_destinationFileName == null)
                {
                    // The new name counts as equal if it matches the old full namespace or its
                    // tail. For example, new "Utils" against old "Root.Utils" matches, and the
                    // type is then lifted out of its enclosing class into the same namespace.
                    // The tail is compared only when _newNamespaceName is no longer than _oldFullNamespaceName.
                    if (String.Compare(_newNamespaceName, _oldFullNamespaceName, false,
                            CultureInfo.InvariantCulture) == 0 ||
                            (_newNamespaceName.Length <= _oldFullNamespaceName.Length && String.Compare(_newNamespaceName,
                            _oldFullNamespaceName.Substring(_oldFullNamespaceName.Length - _newNamespaceName.Length),
                            false, CultureInfo.InvariantCulture) == 0))
                    {
                        // Copies the type's text, including its XML doc comment, prefixed by two
                        // line breaks, so the copy starts on a new line after the enclosing type.
                        IRegion typeRegion = GetTypeRegion();
                        string contentToSave = Environment.NewLine + Environment.NewLine +
                            FileUtilityService.GetProjectFileRegionContent(_currentProjectFile, typeRegion);
                        // The text is inserted at the enclosing type's end position before the
                        // original is deleted. The insertion lies after the original, so the
                        // original's region stays correct for the delete. If the enclosing type
                        // has no declaration in this file, the code falls through to the namespace
                        // edits.
                        ITypeDeclaration typeDeclaration1 = _currentClass.Parent.TypeDeclarations[_currentProjectFile.FullName];
                        if (typeDeclaration1 != null)
                        {
                            IRegion regionToInsert = typeDeclaration1.Region.Clone();
                            regionToInsert.StartLine = regionToInsert.EndLine;
                            regionToInsert.StartColumn = regionToInsert.EndColumn;
                            InsertTextInIDEDocument(textDocument, contentToSave, _currentProjectFile, regionToInsert);
                            DeleteTextInIDEDocument(_currentProjectFile, textDocument, typeRegion, null);
                            return true;
                        }
                    }
                }

                // An empty new name with an existing namespace removes the namespace's opening and
                // closing lines. When both names are empty there is nothing to change, and the
                // method returns true.
                if (_newNamespaceName.Length == 0 && _oldFullNamespaceName != null &&
                    _oldFullNamespaceName.Length > 0)
                {
                    ClearNamespaceDeclarationInIDEDocument(textDocument);
                }
                else if (_newNamespaceName.Length == 0) return true;
                else
                {
                    // If the namespace declaration has a region, only its name is replaced;
                    // otherwise the type is wrapped in a new namespace declaration.
                    if (_currentTypeDeclaration.NamespaceDeclaration.Region != null)
                        ReplaceNamespaceDeclarationInIDEDocument(textDocument);
                    else
                        AddNamespaceDeclarationInIDEDocument(textDocument);
                }

                // The file is reparsed first so the parser sees the changed namespace. Then a
                // using directive for the old namespace is added to the source file through a
                // freshly opened text document.
                if (_oldFullNamespaceName != null && _oldFullNamespaceName.Length > 0)
                {
                    ParseFile(_currentProjectFile);
                    TextDocument textDocument1 = null;
                    try
                    {
                        ICompilationUnit compilationUnit = _parserService.GetCompilationUnitFromProjectFile(
                                                            _currentProjectFile);
                        textDocument1 = SaveDocumentIDEHelperDecoratorProxy.GetOpenedTextDocument(_currentProjectFile);
                        INamespaceDeclaration namespaceDeclaration = compilationUnit.NamespaceDeclarations[0];
                        ProcessUsing(textDocument1, compilationUnit, namespaceDeclaration, _currentProjectFile, _oldFullNamespaceName);
                    }
                    finally
                    {
                        MemoryUtilProxy.ReleaseComObject(ref textDocument1);
                    }
                }
                return false;
            }

            // New-file path: the type text, including its XML doc comment, is combined with both
            // using blocks and the relative namespace name into one file, saved, and then deleted
            // from the source document.
            IRegion typeRegion1 = GetTypeRegion();
            string contentToSave1 = FileUtilityService.GetProjectFileRegionContent(_currentProjectFile, typeRegion1);
            string fileContent = _currentAmbience.ConvertToType(usingBlockContent, usingBlockContent1, _newNamespaceName, contentToSave1);
            FileUtilityService.SaveContentToFile(_destinationFileName, fileContent);
            DeleteTextInIDEDocument(_currentProjectFile, textDocument, typeRegion1, null);

            // The source file is reparsed after the cut. The destination is then looked up, and it
            // is added to the project only when the lookup returns null.
            ParseFile(_currentProjectFile);
            IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
            IProjectFile projectFileToProcess = projectService.GetProjectFileByFileName(
                _currentProjectFile.Project != null ? _currentProjectFile.Project.Name : null, _destinationFileName);
            if (projectFileToProcess == null)
            {
                EnvDTE.ProjectItem newProjectItem = null;
                try
                {
                    // A failure to add the item is passed on to the caller.
                    newProjectItem = projectService.AddProjectItemFromFile(
                        _currentProjectFile.Project, _destinationFileName, false) as EnvDTE.ProjectItem;
                }
                finally { MemoryUtilProxy.ReleaseComObject(ref newProjectItem); }
            }

            // Application.DoEvents lets pending window messages run before the project is queried
            // for the newly added file.
            Application.DoEvents();
            projectFileToProcess = projectService.GetProjectFileByFileName(
                _currentProjectFile.Project != null ? _currentProjectFile.Project.Name : null, _destinationFileName);
            // Polls every 500 ms while pumping messages, as long as the project service still
            // returns null for the destination file, as many times as ProjectInfo polls for an added file.
            int attempts = 0;
            // Because the counter is post-incremented, the loop sleeps at most
            // MaxProjectFilePollAttempts times. If the file still cannot be found, the formatting
            // and using steps below are skipped and the method still returns true.
            while (projectFileToProcess == null && attempts++ < Reflection.ProjectInfo.MaxProjectFilePollAttempts)
            {
                System.Threading.Thread.Sleep(500);
                Application.DoEvents();
                projectFileToProcess = projectService.GetProjectFileByFileName(
                _currentProjectFile.Project != null ? _currentProjectFile.Project.Name : null, _destinationFileName);
            }

            TextDocument textDocument2 = null;
            if (projectFileToProcess != null)
            {
                try
                {
                    // The destination document is formatted and reparsed before its declarations
                    // are read, so the regions below match the formatted text.
                    textDocument2 = SaveDocumentIDEHelperDecoratorProxy.GetOpenedTextDocument(projectFileToProcess);
                    _ambienceAddInService.FormatProjectFile(projectFileToProcess);
                    ParseFile(projectFileToProcess);
                    ICompilationUnit compilationUnit2 = _parserService.GetCompilationUnitFromProjectFile(projectFileToProcess);
                    if (_newNamespaceName.Length > 0)
                    {
                        // Index 1 is read as the new namespace declaration, and index 0, used
                        // below, as the root declaration. The region from the first to the last
                        // identifier of the dotted name gives the line and column for the output
                        // text.
                        IdentifierCollection declarationIdentifiers = compilationUnit2.NamespaceDeclarations[1].DeclarationIdentifiers;
                        IRegion declarationRegion = declarationIdentifiers[0].Region.Clone();
                        declarationRegion.EndLine = declarationIdentifiers[declarationIdentifiers.Count - 1].Region.EndLine;
                        declarationRegion.EndColumn = declarationIdentifiers[declarationIdentifiers.Count - 1].Region.EndColumn;

                        AddToOutput(textDocument2, String.Format(CultureInfo.CurrentCulture,
                            "  Added new namespace '{0}' in file '{1}' ...\n", _newNamespaceName, 
                            projectFileToProcess.FullName),
                            String.Format(CultureInfo.CurrentCulture,
                            "  Added new namespace in file '{0}' at line {1}, col {2} ...", projectFileToProcess.FullName,
                            declarationRegion.StartLine, declarationRegion.StartColumn),
                            projectFileToProcess, compilationUnit2.NamespaceDeclarations[1].Region);
                    }

                    // The new file gets a using directive for the old namespace, in the same way
                    // as the source file does in the in-place path.
                    if (_oldFullNamespaceName != null && _oldFullNamespaceName.Length > 0)
                    {
                        INamespaceDeclaration namespaceDeclaration = compilationUnit2.NamespaceDeclarations[0];
                        ProcessUsing(textDocument2, compilationUnit2, namespaceDeclaration, projectFileToProcess, _oldFullNamespaceName);
                    }
                }
                finally
                {
                    MemoryUtilProxy.ReleaseComObject(ref textDocument2);
                }
            }
            return true;
        }

        /// <summary>
        /// Does nothing when region is null, and inserts at the region's start only; its end is
        /// ignored.
        /// </summary>
        private void InsertTextInIDEDocument(TextDocument textDocument, string newText, IProjectFile projectFile, IRegion region)
        {
            if (region != null)
            {
                AddToOutput(textDocument, "  Insert type reference ...\n",
                        "  Insert type reference in file '{0}' at line {1}, col {2} ...",
                        projectFile, region);
                SaveDocumentIDEHelperDecoratorProxy.InsertTextInRegion(textDocument, newText, region.StartLine,
                        region.StartColumn, ref _documentWasChanged);
            }
        }

        private void ReplaceTextInIDEDocument(string newText, IProjectFile projectFile, TextDocument textDocument,
                                              IRegion region)
        {
            if (region != null)
            {
                // A copy of the region is used only for the output row. Its end column is the
                // start column plus the new text's length, for example 10 + 12 = 22 for
                // "Tools.Parser". The replace itself still spans the original region.
                IRegion region1 = region.Clone();
                region1.EndColumn = region.StartColumn + newText.Length;

                AddToOutput(textDocument, "  Replaced type reference ...\n",
                            "  Replaced type reference in file '{0}' at line {1}, col {2} ...",
                            projectFile, region1);
                SaveDocumentIDEHelperDecoratorProxy.ReplaceTextInRegion(textDocument, newText, region.StartLine,
                                            region.StartColumn, region.EndLine, region.EndColumn, ref _documentWasChanged);
            }
        }

        /// <summary>
        /// The two regions are separate. MoveType passes null for regionToOutput when it cuts the
        /// moved type, so no output row is written; a null regionToDelete skips the delete.
        /// </summary>
        private void DeleteTextInIDEDocument(IProjectFile projectFile, TextDocument textDocument,
                                             IRegion regionToDelete, IRegion regionToOutput)
        {
            if (regionToOutput != null)
                AddToOutput(textDocument, "  Delete namespace reference ...\n",
                            "  Delete namespace reference in file '{0}' at line {1}, col {2} ...",
                            projectFile, regionToOutput);

            if (regionToDelete != null)
                SaveDocumentIDEHelperDecoratorProxy.DeleteTextInRegion(textDocument, regionToDelete.StartLine,
                                            regionToDelete.StartColumn, regionToDelete.EndLine,
                                            regionToDelete.EndColumn, ref _documentWasChanged);
        }

        private void AddNamespaceDeclarationInIDEDocument(TextDocument textDocument)
        {
            // The closing text is inserted at the type's end before the opening text is inserted
            // at column 1 of its first line. In the other order, the opening text could shift the
            // end position that the closing insert uses.
            IRegion regionToInsert = GetTypeRegion();
            string endingNamespaceContent = _currentAmbience.ConvertToEndNamespaceDeclaration();
            SaveDocumentIDEHelperDecoratorProxy.InsertTextInRegion(textDocument,
                                endingNamespaceContent, regionToInsert.EndLine, regionToInsert.EndColumn,
                                ref _documentWasChanged);

            string beginingNamespaceContent = _currentAmbience.ConvertToStartNamespaceDeclaration(_newNamespaceName);
            SaveDocumentIDEHelperDecoratorProxy.InsertTextInRegion(textDocument,
                                beginingNamespaceContent, regionToInsert.StartLine, 1, ref _documentWasChanged);

            // The output region covers the first line from column 1 to one less than the opening
            // text's length, for example 16 for a 17-character opening.
            IRegion outputRegion = regionToInsert.Clone();
            outputRegion.EndLine = outputRegion.StartLine;
            outputRegion.StartColumn = 1;
            outputRegion.EndColumn = beginingNamespaceContent.Substring(0,
                beginingNamespaceContent.Length - 1).Length;

            AddToOutput(textDocument, String.Format(CultureInfo.CurrentCulture,
                "  Added new namespace '{0}' in file '{1}' ...\n", _newNamespaceName, _currentProjectFile.FullName),
                String.Format(CultureInfo.CurrentCulture, "  Added new namespace in file '{0}' at line {1}, col {2} ...",
                _currentProjectFile.FullName, outputRegion.StartLine, outputRegion.StartColumn),
                _currentProjectFile, outputRegion);
        }

        private void ReplaceNamespaceDeclarationInIDEDocument(TextDocument textDocument)
        {
            // The span runs from the first to the last identifier of the declared name, for
            // example all of "Acme.Old" in the existing declaration. It is replaced by
            // _newNamespaceName, which is the root-relative form.
            IdentifierCollection declarationIdentifiers = _currentTypeDeclaration.NamespaceDeclaration.DeclarationIdentifiers;
            IRegion namespaceDeclarationRegion = declarationIdentifiers[0].Region.Clone();
            namespaceDeclarationRegion.EndLine = declarationIdentifiers[declarationIdentifiers.Count - 1].Region.EndLine;
            namespaceDeclarationRegion.EndColumn = declarationIdentifiers[declarationIdentifiers.Count - 1].Region.EndColumn;

            AddToOutput(textDocument, String.Format(CultureInfo.CurrentCulture,
                "  Added new namespace '{0}' in file '{1}' ...\n", _newNamespaceName, _currentProjectFile.FullName),
                String.Format(CultureInfo.CurrentCulture, "  Added new namespace in file '{0}' at line {1}, col {2} ...",
                _currentProjectFile.FullName, namespaceDeclarationRegion.StartLine, namespaceDeclarationRegion.StartColumn),
                _currentProjectFile, namespaceDeclarationRegion);

            SaveDocumentIDEHelperDecoratorProxy.ReplaceTextInRegion(textDocument, _newNamespaceName,
                                    namespaceDeclarationRegion.StartLine, namespaceDeclarationRegion.StartColumn,
                                    namespaceDeclarationRegion.EndLine, namespaceDeclarationRegion.EndColumn,
                                    ref _documentWasChanged);
        }

        private void ClearNamespaceDeclarationInIDEDocument(TextDocument textDocument)
        {
            // The closing line is deleted first. Deleting the opening line first would move the
            // closing line up by one, so the recorded EndLine would point at the wrong line.
            SaveDocumentIDEHelperProxy.DeleteLine(textDocument, _currentTypeDeclaration.NamespaceDeclaration.Region.EndLine,
                ref _documentWasChanged);

            SaveDocumentIDEHelperProxy.DeleteLine(textDocument, _currentTypeDeclaration.NamespaceDeclaration.Region.StartLine,
                ref _documentWasChanged);
        }

        /// <summary>
        /// Adds outputRow as one row to the output view service; callers format the row text before
        /// the call.
        /// </summary>
        private void AddToOutput(TextDocument textDocument, string outputRow, string taskList,
                                 IProjectFile projectFile, IRegion region)
        {
            _outputViewService.AddRow(outputRow);
        }

        /// <summary>
        /// Only C# projects get the root prefix. If the root namespace equals the parser's global
        /// namespace, ignoring case, the name is returned unchanged. With root "Acme": "Tools"
        /// gives "Acme.Tools", an empty name gives "Acme", and "Acme.Tools" is returned unchanged.
        /// The prefix test has no dot, so "AcmeX" also stays unchanged. For other languages the
        /// name is always returned as given.
        /// </summary>
        private static string GetFullNamespaceName(string searchedNamespaceName, IProjectFile projectFile)
        {
            if (projectFile.Project.Language.Equals(ProjectLanguage.CSharp))
            {
                string rootNamespace = projectFile.Project.RootNamespace;
                IParserService globalNamespaceManagement = (IParserService)ServiceManager.Services.GetService(
                                                                typeof(IParserService));
                if (rootNamespace != null && rootNamespace.Length == globalNamespaceManagement.GlobalNamespace.Length &&
                    String.Compare(rootNamespace, globalNamespaceManagement.GlobalNamespace, true,
                                   CultureInfo.InvariantCulture) == 0)
                    return searchedNamespaceName;
                if (!searchedNamespaceName.StartsWith(rootNamespace))
                {
                    if (searchedNamespaceName.Length > 0)
                        return projectFile.Project.RootNamespace + "." + searchedNamespaceName;
                    else return rootNamespace;
                }
            }
            return searchedNamespaceName;
        }

        /// <summary>
        /// The reverse of GetFullNamespaceName, for C# only. With root "Acme": "acme" gives an
        /// empty string because the comparison ignores case, "Acme.Tools" gives "Tools", and
        /// "Tools" stays "Tools".
        /// </summary>
        private static string GetDisplayedFullNamespaceName(string searchedNamespaceName, IProjectFile projectFile)
        {
            if (projectFile.Project.Language.Equals(ProjectLanguage.CSharp))
            {

                string rootNamespace = projectFile.Project.RootNamespace;
                if (searchedNamespaceName != null && rootNamespace != null &&
                    searchedNamespaceName.Length == rootNamespace.Length &&
                    String.Compare(searchedNamespaceName, rootNamespace, true,
                                   CultureInfo.InvariantCulture) == 0)
                    return String.Empty;
                if (searchedNamespaceName.Length > 0 && searchedNamespaceName.StartsWith(rootNamespace + "."))
                    return searchedNamespaceName.Substring(rootNamespace.Length + 1);
            }
            return searchedNamespaceName;
        }

        /// <summary>
        /// Widens the caller's region, in place, to the identifier's end, so the whole written
        /// reference is replaced. The new text is the displayed namespace plus the bare name. For
        /// example, "Acme.Old.Parser" becomes "Tools.Parser", or just "Parser" when the new
        /// namespace is empty or displays as empty.
        /// </summary>
        private void RenameNamespace(TextDocument textDocument, IProjectFile projectFile, IRegion region, IIdentifier identifier)
        {
            region.EndLine = identifier.Region.EndLine;
            region.EndColumn = identifier.Region.EndColumn;
            string newText = identifier.Name;
            if (_newNamespaceName != null && _newNamespaceName.Length > 0)
            {
                string newTextTemp = GetDisplayedFullNamespaceName(_newNamespaceName, _currentProjectFile);
                if (newTextTemp != null && newTextTemp.Length > 0)
                    newText = newTextTemp + "." + identifier.Name;
            }
            ReplaceTextInIDEDocument(newText, projectFile, textDocument, region);
        }

        /// <summary>
        /// Returns true at the first reference it finds to something declared in the enclosing type
        /// chain. It checks base types, including generic arguments, first. For a class or
        /// interface it then checks each inner member's return type, parameter types, local
        /// constant and variable types, and finally each identifier the member uses, after
        /// resolving it.
        /// </summary>
        private bool CurrentTypeReferencesParentType()
        {
            IClassBase currentClass = _currentClass;
            ReturnTypeCollection baseTypes = currentClass.BaseTypes;

            if (IsDeclaredInParentType(currentClass.BaseTypes))
            {
                return true;
            }

            IClassInterface classInterface = currentClass as IClassInterface;
            if (classInterface != null)
            {
                MemberCollection members = classInterface.InnerMembers;
                if (members != null)
                {
                    int membersCount = members.Count;
                    for (int i = 0; i < membersCount; i++)
                    {
                        IMember member = members[i];

                        if (IsDeclaredInParentType(member.ReturnType))
                        {
                            return true;
                        }

                        IParameters parametersMember = member as IParameters;
                        if (parametersMember != null)
                        {
                            ParameterCollection parameters = parametersMember.Parameters;

                            int count = parameters.Count;
                            for (int j = 0; j < count; j++)
                            {
                                IParameter param = parameters[j];
                                if (IsDeclaredInParentType(param.ReturnType))
                                {
                                    return true;
                                }
                            }
                        }

                        IRoutine routine = member as IRoutine;
                        if (routine != null)
                        {
                            LocalConstantCollection localConstants = routine.Constants;
                            int countConstants = localConstants.Count;

                            for (int j = 0; j < countConstants; j++)
                            {
                                ILocalConstant local = localConstants[j];
                                if (IsDeclaredInParentType(local.ReturnType))
                                {
                                    return true;
                                }
                            }

                            VariableCollection localVariables = routine.Variables;
                            int countVars = localVariables.Count;

                            for (int j = 0; j < countVars; j++)
                            {
                                ILocalVariable localVariable = localVariables[j];
                                if (IsDeclaredInParentType(localVariable.ReturnType))
                                {
                                    return true;
                                }
                            }
                        }

                        IdentifierCollection identifierCollection = member.Identifiers;
                        if (identifierCollection != null)
                        {
                            int count = identifierCollection.Count;
                            for (int j = 0; j < count; j++)
                            {
                                IIdentifier identifier = identifierCollection[j];
                                // Resolution can yield a member, a class, a method collection, a
                                // class collection or an ArrayList of members and method
                                // collections. Any item whose Parent is the enclosing type counts
                                // as a hit, except the moved class itself for class results.
                                object identifierType = RuleUtilities.ResolveIdentifierDefinition(identifier,
                                                            identifier.Parent as IExpression, _currentClass, true);
                                if (identifierType != null)
                                {
                                    IMember identifierMember = identifierType as IMember;
                                    if (identifierMember != null &&
                                        identifierMember.Parent == _currentClass.Parent)
                                    {
                                        return true;
                                    }
                                    IClassBase identifierClass = identifierType as IClassBase;
                                    if (identifierClass != null && identifierClass.Parent != null && identifierClass != _currentClass &&
                                        identifierClass.Parent == _currentClass.Parent)
                                    {
                                        return true;
                                    }
                                    MethodCollection identifierMethodCollection = identifierType as MethodCollection;
                                    if (identifierMethodCollection != null)
                                    {
                                        int countMethods = identifierMethodCollection.Count;
                                        for (int k = 0; k < countMethods; k++)
                                        {
                                            IMethod identifierMethod = identifierMethodCollection[k];
                                            if (identifierMethod != null &&
                                                identifierMethod.Parent == _currentClass.Parent)
                                            {
                                                return true;
                                            }
                                        }
                                    }
                                    ClassBaseCollection identifierClassCollection = identifierType as ClassBaseCollection;
                                    if (identifierClassCollection != null)
                                    {
                                        int countClasses = identifierClassCollection.Count;
                                        for (int k = 0; k < countClasses; k++)
                                        {
                                            identifierClass = identifierClassCollection[k];
                                            if (identifierClass != null && identifierClass.Parent != null && identifierClass != _currentClass &&
                                                identifierClass.Parent == _currentClass.Parent)
                                            {
                                                return true;
                                            }
                                        }
                                    }
                                    ArrayList arrayListIdentifier = identifierType as ArrayList;
                                    if (arrayListIdentifier != null)
                                    {
                                        int count1 = arrayListIdentifier.Count;
                                        for (int k = 0; k < count1; k++)
                                        {
                                            identifierMember = arrayListIdentifier[k] as IMember;
                                            if (identifierMember != null && identifierMember.Parent == _currentClass.Parent)
                                            {
                                                return true;
                                            }
                                            else
                                            {
                                                identifierMethodCollection = arrayListIdentifier[k] as MethodCollection;
                                                if (identifierMethodCollection != null)
                                                {
                                                    int countMethods = identifierMethodCollection.Count;
                                                    for (int w = 0; w < countMethods; w++)
                                                    {
                                                        IMethod identifierMethod = identifierMethodCollection[w];
                                                        if (identifierMethod != null &&
                                                            identifierMethod.Parent == _currentClass.Parent)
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
            return false;
        }

        /// <summary>
        /// Checks each type and then, recursively, its generic arguments. For example,
        /// List&lt;Outer.Node&gt; is a hit because of its Node argument, even when List itself is
        /// not.
        /// </summary>
        private bool IsDeclaredInParentType(ReturnTypeCollection returnTypes)
        {
            if (returnTypes != null)
            {
                int returnTypesCount = returnTypes.Count;
                for (int i = 0; i < returnTypesCount; i++)
                {
                    IReturnType returnType = returnTypes[i];
                    if (IsDeclaredInParentType(returnType))
                    {
                        return true;
                    }
                    ReturnTypeCollection templateArgs = returnType.GenericArguments;
                    if (templateArgs != null && IsDeclaredInParentType(templateArgs))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Resolves the written type relative to the moved declaration. A type parameter is a hit
        /// when its owner is the enclosing type or any type above it, for example T of
        /// Outer&lt;T&gt; used inside Outer&lt;T&gt;.Inner. Any other type is a hit when its own
        /// parent lies on that chain, for example a sibling Outer.Node. The moved class itself is
        /// excluded, and an unresolved type is never a hit.
        /// </summary>
        private bool IsDeclaredInParentType(IReturnType returnType)
        {
            if (returnType != null)
            {
                IType type = returnType.FindType(_currentTypeDeclaration, null, _isCaseSensitive, false);
                if (type != null)
                {
                    IType parentType = _currentClass.Parent;
                    //CheckGenericType
                    ITypeParameter typeParameter = type as ITypeParameter;
                    if (typeParameter != null)
                    {
                        ITypeParameters typeParametersOwner = typeParameter.Owner;
                        if (typeParametersOwner != null)
                        {
                            while (parentType != null)
                            {
                                if (parentType == typeParametersOwner)
                                {
                                    return true;
                                }
                                parentType = parentType.Parent;
                            }
                        }
                        return false;
                    }
                    else
                    {
                        //CheckByType
                        IType typeParent = type.Parent;
                        if (typeParent != null && type != _currentClass)
                        {
                            while (parentType != null)
                            {
                                if (parentType == typeParent)
                                {
                                    return true;
                                }
                                parentType = parentType.Parent;
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns a copy of the declaration's region whose start is moved to the first XML doc
        /// comment, so cut and copy operations keep that comment with the type. It returns null
        /// when the declaration, its unit or its region is missing.
        /// </summary>
        private IRegion GetTypeRegion()
        {
            IRegion typeRegion = null;
            if (_currentTypeDeclaration != null && _currentTypeDeclaration.Unit != null &&
                _currentTypeDeclaration.Region != null)
            {
                typeRegion = _currentTypeDeclaration.Region.Clone();
                CommentCollection comments = _currentTypeDeclaration.Unit.GetXmlComment(_currentTypeDeclaration);
                if (comments != null && comments.Count > 0)
                {
                    IRegion typeRegion1 = comments[0].Region.Clone();
                    typeRegion.StartLine = typeRegion1.StartLine;
                    typeRegion.StartColumn = typeRegion1.StartColumn;
                    typeRegion.StartOffset = typeRegion1.StartOffset;
                }
            }
            return typeRegion;
        }
        #endregion

        #region IDispose implementation
        /// <summary>
        /// Only when disposing: runs the base dispose, then drops the references to the parse
        /// objects and the region tables held by this command.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                base.Dispose(disposing);
                _currentClass = null;
                _currentTypeDeclaration = null;
                _currentProjectFile = null;
                _currentAmbience = null;
                _projectFileRegions = null;
                _typeIdentifierTable = null;
            }
        }
        #endregion
    }
}
