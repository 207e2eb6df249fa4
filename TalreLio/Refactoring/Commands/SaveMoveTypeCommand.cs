using System;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Commands;
using TalreLio.Core.Services;
using TalreLio.Core.Win32;
using TalreLio.Core.Utils;
using TalreLio.Refactoring.Utils;
using TalreLio.Refactoring.Resolvers;
using EnvDTE;

namespace TalreLio.Refactoring.Commands
{
	/// <summary>
	/// Moves the type from current position to an existing or a new namespace
	/// </summary>
	public sealed class SaveMoveTypeCommand : AbstractCommand
	{
		/// <summary>
		/// Represents the current class which should be moved to the specified namespace.
		/// </summary>
		private IClassBase currentClass = null;
		
		/// <summary>
		/// Represents the original type declaration of the current class which should be moved to the specified namespace.
		/// </summary>
		private ITypeDeclaration currentTypeDeclaration = null;

		/// <summary>
		/// Represents the original project file.
		/// </summary>
		private IProjectFile currentProjectFile = null;
		
		/// <summary>
		/// Represents the current project file case sensitive bool.
		/// </summary>
		private bool currentProjectFileCaseSensitive = false;
		
		/// <summary>
		/// Represents the ambience for add-in service object.
		/// </summary>
		private IAmbienceAddInService ambienceAddInService = null;
		
		/// <summary>
		/// Represents the parser service object.
		/// </summary>
		private IParserService parserService = null;
		
		/// <summary>
		/// Represents the data of project file's regions.
		/// </summary>
		private ProjectFileSortedRegionsDictionary projectFileRegions = null;
		
		/// <summary>
		/// Represents the po service identifier table which contains all identifiers.
		/// </summary>
		private Hashtable typeIdentifierTable = null;
		
		/// <summary>
		/// Represents the current namespace name of the current class.
		/// </summary>
		private string currentNamespaceName = string.Empty;
		
		/// <summary>
		/// Represents the new namespace name for the current class.
		/// </summary>
		private string newNamespaceName = string.Empty;
		
		/// <summary>
		/// Represents the new namespace for the current class.
		/// </summary>
		private string newNamespaceToInsert = string.Empty;
		
		/// <summary>
		/// Represents the new namespace file path of the file which contains the new namespace.
		/// </summary>
		private string newNamespaceFilePath = string.Empty;

		/// <summary>
		/// Represents the original fully qualified namespace of the current class.
		/// </summary>
		private string fullyQualifiedNamespace = string.Empty;
		
		/// <summary>
		/// Determines if at least one language specific save operation failed.
		/// </summary>
		private bool documentSaveTextFailed = false;
		
		/// <summary>
		/// Represents the output view service instanace.
		/// </summary>
		private OutputViewService outputView = null;
		
		/// <summary>
		/// Represents the output item collection.
		/// </summary>
		private OutputViewItemCollection outputViewItemCollection = new OutputViewItemCollection();
		
		/// <summary>
		/// Represents the ambience service.
		/// </summary>
		private AmbienceReflectionDecorator ambience = null;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="SaveMoveTypeCommand"/> class.
		/// </summary>
		/// <param name="projectFile">Represents the <see cref="IProjectFile"/> which is the original (current) project file.</param>
		/// <param name="namespaceName">Represents the new namespace name for the current class.</param>
		/// <param name="namespaceFilePath">Represents the file of the new namespace declaration.</param>
		/// <param name="currentClass">Represents the <see cref="IClassBase"/> which is currently moved to the specified new namespace.</param>
		/// <param name="projectFileRegions">Represents the project file regions where the current <see cref="IClassBase"/> is declared.</param>
		/// <param name="typeIdentifierTable">Represents the data of all operated files, containing all the identifiers from all files.</param>
		public SaveMoveTypeCommand(IProjectFile projectFile, string namespaceName, string namespaceFilePath, IClassBase currentClass, ProjectFileSortedRegionsDictionary projectFileRegions, Hashtable typeIdentifierTable)
		{
			// The constructor only gathers state and services. Nothing is edited until Run or
			// RunForPreview.
			this.currentClass = currentClass;
			this.currentProjectFileCaseSensitive = projectFile.Project.CaseSensitive;

			this.newNamespaceFilePath = namespaceFilePath;
			
			// newNamespaceName is kept relative to the project's root namespace. With root "Root",
			// "Root.Sub" becomes "Sub", "Other.Sub" stays "Other.Sub", and "Root" itself leaves
			// the field empty. An empty name means the type goes to the root or main namespace.
			string rootNamespace = projectFile.Project.RootNamespace;
			if (rootNamespace.Length > 0) {
				// check if namespace is hosted in start
				if (namespaceName.StartsWith(rootNamespace)) {
					// check if namespace is equals to namespace
					if (namespaceName != rootNamespace) {
						// remove root namespace
						this.newNamespaceName = namespaceName.Substring(rootNamespace.Length + 1);
					}
				} else {
					this.newNamespaceName = namespaceName;
				}
			} else {
				this.newNamespaceName = namespaceName;
			}
			
			// newNamespaceToInsert is the opposite form, fully qualified with the root namespace,
			// because it is written into using directives.
			this.newNamespaceToInsert = GetFullyQualifiedNamespace(namespaceName, projectFile);
			this.fullyQualifiedNamespace = this.newNamespaceToInsert;

			// set current class infomation
			this.currentProjectFile = projectFile;
			// The declaration is looked up by this file's full path, so the class must have a
			// declaration in the given project file.
			this.currentTypeDeclaration = currentClass.TypeDeclarations[projectFile.FullName];
			// A null region means the type is not inside an explicit namespace block. In that case
			// currentNamespaceName stays empty, and later steps treat the type as coming from the
			// main namespace.
			if (currentTypeDeclaration.NamespaceDeclaration.Region != null)
			{
				this.currentNamespaceName = currentTypeDeclaration.NamespaceDeclaration.FullyQualifiedName;
			}
			
			this.projectFileRegions = projectFileRegions;
			this.typeIdentifierTable = typeIdentifierTable;
	
			// get parser service
			this.parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
			
			// get ambience add in service
			this.ambienceAddInService = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
			
			// get output view service
			this.outputView = (OutputViewService)ServiceManager.Services.GetService(typeof(OutputViewService));
			
			// get current ambience
			this.ambience = AmbienceService.CurrentAmbience(this.currentProjectFile);
		}
		
		/// <summary>
		/// Executes the command.
		/// </summary>
		/// <exclude/>
		public override void Run()
		{
			// Output rows and action items are only flushed after all files succeed. On failure
			// only the messages written directly to the pane remain.
			this.outputView.Clear();
			this.outputView.AddRow("\n  ------ Move Type operation started: ------\n\n");
			
			IBackupService backup = (IBackupService)ServiceManager.Services.GetService(typeof(IBackupService));
			IPropertyService properties = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));
			// Under unit testing the two precondition failures return silently instead of
			// throwing. Nothing has been backed up or edited at that point.
			bool runUnitTests = properties.GetProperty("RunUnitTesting", false);
			
			try
			{
				// check if the destination type has allready the same qualified name
				if (!SuggestCorrectedCirSnippetHelper.IsUniqueTypeName(this.currentProjectFile.Project.Name, this.fullyQualifiedNamespace + "." + currentClass.Name, this.currentProjectFile.Project.CaseSensitive))
				{
					// This check runs before the backup, so a rejected move leaves no history
					// entry to undo.
					if (runUnitTests) {
						return;
					}
					
					throw new ApplicationException(
						"Attempt to move type \"" + 
						currentClass.FullyQualifiedName + 
						"\" to a namespace declaration \"" +
						this.fullyQualifiedNamespace +
						"\" failed because type or namespace with such name already exists.");
				}
				
				// check if current class is not nested in a parent type
				if(this.CheckIfCurrentClassIsInnerClassOfAnyParentType()) {
					if (runUnitTests) {
						return;
					}
					
					throw new ApplicationException(
						"Attempt to move type \"" + 
						currentClass.FullyQualifiedName + 
						"\" to namespace \"" +
						this.fullyQualifiedNamespace +
						"\" has failed because the type references methods or types declared in the parent class."
					);
				}
				
				// set is file path
				if (newNamespaceFilePath.Length > 0) {
					// new file will be created
					backup.Backup(this.projectFileRegions, this.newNamespaceFilePath, HistoryItemOperation.MoveType);
				} else {
					// current file will be stored
					backup.Backup(this.currentProjectFile, this.projectFileRegions, HistoryItemOperation.MoveType);
				}
				
				// Each file is edited and then reparsed through AddFileToUndoContext before the
				// next one. The current project file's own reparse, in
				// InsertSelfNamespaceReference, happens inside UpdateRegions.
				int count = this.projectFileRegions.Count;
				for (int i = 0; i < count; i++) {
					ProjectFileSortedRegions projectFileSortedRegions = this.projectFileRegions[i];
					this.UpdateRegions(projectFileSortedRegions);
					this.AddFileToUndoContext(projectFileSortedRegions.ProjectFile);
				}
				
				this.outputView.FlushOutputText(this.outputViewItemCollection);
				this.outputView.AddRow("\n  ---------------------- Done ----------------------\n  Move Type operation was done successfully.\n");
				this.outputView.ActivateOutputPanes(true);
			}
			catch(SaveCanceledException exc) {
				// output an error message
				IMessageService messageService = (IMessageService)ServiceManager.Services.GetService(typeof(IMessageService));
				messageService.ShowExclamation(exc.Message, TalreLio.Core.Constants.ApplicationName);
				this.outputView.AddRow(string.Format(CultureInfo.CurrentCulture, "  warning: {0}\n", exc.Message));
				// documentSaveTextFailed is set by any text helper that failed. It is passed so
				// the rollback can take partial writes into account.
				backup.UndoAndPop(this.documentSaveTextFailed);
				this.outputView.AddRow("\n  ---------------------- Done ----------------------\n  Move Type operation failed\n");
				this.outputView.ActivateOutputPanes(false);
			}
			catch (Exception exc) {
				// Any other exception is logged and also rolled back. A failure in one file
				// therefore undoes the edits already made in the earlier files.
				IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
				handledExceptionService.LogExceptionHandler(exc);
				this.outputView.AddRow(string.Format(CultureInfo.CurrentCulture, "  error: {0}\n", exc.Message));
				backup.UndoAndPop(this.documentSaveTextFailed);
				this.outputView.AddRow("\n  ---------------------- Done ----------------------\n  Move Type operation failed\n");
				this.outputView.ActivateOutputPanes(false);
			}
		}
		
		/// <summary>
		/// Runs the save operation for preview.
		/// </summary>
		/// <param name="document">Represents the <see cref="ActiproSoftware.SyntaxEditor.Document"/> document which should be changed.</param>
		/// <param name="projectFile">Represents the project file which contains the current identifier.</param>
		/// <param name="regionList">Represents the region list of a project file which contains all identifiers to rename.</param>
		public void RunForPreview(ActiproSoftware.SyntaxEditor.Document document, IProjectFile projectFile, RegionListDictionary regionList)
		{
			// Preview errors are only logged. The preview document may be left partly edited, and
			// no backup or rollback is involved.
			try {
				RegionCollection regionCollection = null;
				if (this.projectFileRegions != null) {
					if (this.projectFileRegions.Count > 0) {
						int count = this.projectFileRegions.Count;
						for (int i = 0; i < count; i++) {
							ProjectFileSortedRegions sortedRegion = this.projectFileRegions[i];
							// The matching file is found by reference identity, not by path. The
							// caller must pass the same IProjectFile instance held in
							// projectFileRegions.
							if (object.ReferenceEquals(projectFile, sortedRegion.ProjectFile)) {
								regionCollection = sortedRegion.SortedRegions;
								break;
							}
						}
					}
				}
				
				if (regionCollection != null) {
					if (regionCollection.Count > 0) {
						// this is necessary because region list contains all identifiers in a unsorted way
						for (int i = regionCollection.Count - 1; i >= 0; i--) {
							IIdentifier identifier = this.typeIdentifierTable[regionCollection[i]] as IIdentifier;
							if (identifier != null) {
								object identifierParent = identifier.Parent;
								string theNamespace = string.Empty;
								
								IRegion saveRegion = null;
								if (identifierParent is IExpression) {
									IExpression expression = identifierParent as IExpression;
									theNamespace = this.GetNamespaceFromExpression(identifier, expression);
									saveRegion = ((IExpression)expression.Parent).Region.Clone();
								} else if (identifierParent is IReturnType) {
									IReturnType retType = identifierParent as IReturnType;
									theNamespace = retType.FullyQualifiedName;
									saveRegion = retType.DeclarationIdentifiers.FirstItem.Region.Clone();
									
									// check if identifier region is needed
									if (saveRegion != null) {
										if (identifier.Region != null) {
											if (!saveRegion.IsInsideRegion(identifier.Region)) {
												saveRegion = identifier.Region;
											}
										}
									}
								} else {
									// Only identifiers under an expression or a return type are
									// previewed. Using, implements and handles references are
									// changed by UpdateRegions but are not shown in the preview.
									continue;
								}
								

								// check if namespace is already changed
								if (theNamespace != identifier.Name) {
									// replace or remove namespace
									if (System.String.Compare(theNamespace, this.currentClass.FullyQualifiedName, this.currentProjectFileCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0) {
										// replace namespace
										saveRegion.EndLine = identifier.Region.EndLine;
										saveRegion.EndColumn = identifier.Region.EndColumn;

										if (saveRegion != null) {
											string textToReplace = identifier.Name;
											if (this.newNamespaceName != null) {
												if (this.newNamespaceName.Length > 0) {
													string trimmedNsName = TrimRootNamespace(this.newNamespaceName, this.currentProjectFile);
													if (trimmedNsName != null) {
														if (trimmedNsName.Length > 0) {
															textToReplace = trimmedNsName + "." + identifier.Name;
														}
													}
												}
											}

											SaveDocumentSyntaxEditorHelper.ReplaceTextInRegion(document, textToReplace, saveRegion.StartLine, saveRegion.StartColumn, saveRegion.EndLine, saveRegion.EndColumn);
										}
									} else {
										// remove namespace
										saveRegion.EndLine = identifier.Region.StartLine;
										saveRegion.EndColumn = identifier.Region.StartColumn;
										
										SaveDocumentSyntaxEditorHelper.DeleteTextInRegion(document, saveRegion.StartLine, saveRegion.StartColumn, saveRegion.EndLine, saveRegion.EndColumn);
									}
								}
								
								// release region
								saveRegion = null;
							}
						}
					}
				}
			}
			catch(Exception exc) {
				IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
				handledExceptionService.LogExceptionHandler(exc);
			}
		}
		
		/// <summary>
		/// Gets the namespace from an expression. It will put the parent expressions together like namespace.subnamespace.type.
		/// </summary>
		/// <param name="identifier">Represents the <see cref="IIdentifier"/> object which contains the expression.</param>
		/// <param name="expression">Represents the <see cref="IExpression"/> object which contains the namespace.</param>
		/// <returns>Returns a string which contains the fully qualified namespace name.</returns>
		private string GetNamespaceFromExpression(IIdentifier identifier, IExpression expression)
		{
			// The name is built by walking single-child access or indexer-access expressions and
			// prefixing each identifier. For example, with identifier "C", visiting "B" and then
			// "A" yields "A.B.C". The walk stops at the first node with zero or several inner
			// expressions.
			string NS = identifier.Name;
			if (expression == null) {
				return NS;
			}
			
			ITypeIdentifier typeIdentifier = identifier as ITypeIdentifier;
			if (typeIdentifier != null) {
				// Type identifiers already carry their resolved full name, so the expression chain
				// is not walked.
				return typeIdentifier.FullyQualifiedName;
			} else {
				IExpression innerExpression = (expression.InnerExpressions.Count == 1) ? expression.InnerExpressions[0] : null;
				IIdentifier identif = null;
				while ((innerExpression != null) &&
				       (innerExpression.InnerExpressions.Count == 1) &&
				       (ExpressionType.MemberAccess == innerExpression.InnerExpressions[0].ExpressionType ||
				        ExpressionType.ElementAccess == innerExpression.InnerExpressions[0].ExpressionType)) {

					IExpression tempExpression = innerExpression.InnerExpressions[0];
					identif = tempExpression.Identifiers[0];
					
					NS = identif.Name + "." + NS;
					
					innerExpression = (tempExpression.InnerExpressions.Count == 1) ? tempExpression.InnerExpressions[0] : null;
				}
				
				return NS;
			}
		}
		
		/// <summary>
		/// Adds an opened file to undo context by the <see cref="IProjectFile"/> reference.
		/// </summary>
		/// <param name="projectFile">Represents the <see cref="IProjectFile"/> which will be added to the undo context.</param>
		private void AddFileToUndoContext(IProjectFile projectFile)
		{
			// Only ParserException is absorbed here. Any other failure propagates to Run and
			// triggers the rollback.
			try {
				IUndoContextService undoContextService = (IUndoContextService)ServiceManager.Services.GetService(typeof(IUndoContextService));
				undoContextService.AddFile(projectFile);
				
				// very important to parse the project file after regions have been added to make editing work
				IParseInformation parseInfo = this.parserService.ParseFile(projectFile);
			}
			catch (ParserException exc) {
				IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
				handledExceptionService.LogExceptionHandler(exc);
			}
		}
		
		/// <summary>
		/// Updates the current regions.
		/// </summary>
		/// <param name="projectFileSortedRegions">Represents the project file which regions should be updated.</param>
		[SuppressMessage("Microsoft.Naming", "CA1720:AvoidTypeNamesInParameters", MessageId = "0#", Justification = "Parameter is a project file."), SuppressMessage("Microsoft.Naming", "CA1720:AvoidTypeNamesInParameters", MessageId = "1#", Justification = "Parameter is a project file.")]
		private void UpdateRegions(ProjectFileSortedRegions projectFileSortedRegions)
		{
			IProjectFile projectFile = projectFileSortedRegions.ProjectFile;
			RegionCollection regions = projectFileSortedRegions.SortedRegions;
			
			TextDocument textDocument = null;
			
			try {
				textDocument = SaveDocumentIDEHelperDecorator.GetOpenedTextDocument(projectFile);
				int maxRegionCount = regions.Count;
	
				// Regions are walked from last to first so that each edit only shifts text after
				// it. Positions of regions not yet processed stay valid. Walking forward would
				// leave every later region offset by earlier replacements.
				for (int i = maxRegionCount - 1; i >= 0; i--) {
					IIdentifier identifier = this.typeIdentifierTable[regions[i]] as IIdentifier;
					if (identifier != null) {
						object identifierParent = identifier.Parent;
						string theNamespace = string.Empty;
						
						IRegion saveRegion = null;
						if (identifierParent is IExpression) {
							IExpression expression = identifierParent as IExpression;
							theNamespace = this.GetNamespaceFromExpression(identifier, expression);
							
							// check for type identifier
							if (identifier is ITypeIdentifier) {
								if (expression.Identifiers != null) {
									if (expression.Identifiers.Count > 0) {
										// convert the IdentifierCollection from a ProjectFileRegion to a normal IRegion
										saveRegion = expression.Identifiers.FirstItem.Region.Clone();
										saveRegion.EndLine = expression.Identifiers.LastItem.Region.EndLine;
										saveRegion.EndColumn = expression.Identifiers.LastItem.Region.EndColumn;
									}
								}
							}

							// Without a type identifier span, the replacement covers the whole
							// parent expression of the access expression.
							if (saveRegion == null) {
								saveRegion = ((IExpression)expression.Parent).Region.Clone();
							}
						} else if (identifierParent is IReturnType) {
							IReturnType retType = identifierParent as IReturnType;
							theNamespace = retType.FullyQualifiedName;
							IdentifierCollection identifierCollection = retType.GetAllIdentifiers();
							
							if (identifierCollection != null) {
								if (identifierCollection.FirstItem != null) {
									if (identifierCollection.LastItem != null) {
										saveRegion = identifierCollection.FirstItem.Region.Clone();
										saveRegion.EndLine = identifierCollection.LastItem.Region.EndLine;
										saveRegion.EndColumn = identifierCollection.LastItem.Region.EndColumn;
									}
								}
							}
						} else if (identifierParent is IUsingMember) {
							IUsingMember usingMember = identifierParent as IUsingMember;
							theNamespace = usingMember.FullyQualifiedName;
							IdentifierCollection identifierCollection = usingMember.DeclarationIdentifiers;

							if (identifierCollection != null) {
								if (identifierCollection.FirstItem != null) {
									if (identifierCollection.LastItem != null) {
										saveRegion = identifierCollection.FirstItem.Region.Clone();
										saveRegion.EndLine = identifierCollection.LastItem.Region.EndLine;
										saveRegion.EndColumn = identifierCollection.LastItem.Region.EndColumn;
									}
								}
							}
						}
						
						// check if save region is found otherwise if attribute or if statement
						if (saveRegion == null && identifierParent is IImplementsIdentifiers) {
							// implements identifiers
							IImplementsIdentifiers implementsIdentifiers = (IImplementsIdentifiers) identifierParent;
							if (implementsIdentifiers.ImplementsIdentifiers.IndexOf(identifier) >= 0) {
								saveRegion = implementsIdentifiers.ImplementsIdentifiers.FirstItem.Region.Clone();
								saveRegion.EndLine = identifier.Region.EndLine;
								saveRegion.EndColumn = identifier.Region.EndColumn;
							}
						}
						
						if (saveRegion == null && identifierParent is IHandlesIdentifiers) {
							// handles identifiers
							IHandlesIdentifiers handlesIdentifiers = (IHandlesIdentifiers) identifierParent;
							int count = handlesIdentifiers.HandlesIdentifiers.Count;
							for (int j = 0; j < count; j++) {
								IdentifierCollection identifiers = handlesIdentifiers.HandlesIdentifiers[j];
								if (identifiers.IndexOf(identifier) >= 0) {
									saveRegion = identifiers.FirstItem.Region.Clone();
									saveRegion.EndLine = identifier.Region.EndLine;
									saveRegion.EndColumn = identifier.Region.EndColumn;
									break;
								}
							}
						}
						
						// check if should be skipped for currently added namespaces
						if (saveRegion != null) {
							// Identifiers whose resolved name equals their own text are
							// unqualified. They are skipped, which also skips names already
							// rewritten to the short form.
							if (System.String.Compare(theNamespace, identifier.Name, this.currentProjectFileCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) != 0) {
								bool isProcessed = false;
								if (theNamespace != null) {
									if (this.currentClass.FullyQualifiedName != null) {
										// The length check is a cheap pre-filter. Only names
										// exactly as long as the moved type's full name can match
										// it exactly.
										if (theNamespace.Length == this.currentClass.FullyQualifiedName.Length) {
											if (System.String.Compare(theNamespace, this.currentClass.FullyQualifiedName, this.currentProjectFileCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0) {
												this.ReplaceTypeReference(textDocument, projectFile, saveRegion, identifier);
												isProcessed = true;
											}
										}
										
										if (!isProcessed) {
											// The prefix match also catches references to members
											// or nested types of the moved type. For example,
											// "N.C.Inner" starts with "N.C", so it is also
											// rewritten to the new qualifier.
											string left = this.currentProjectFileCaseSensitive ? theNamespace : theNamespace.ToLower(CultureInfo.CurrentCulture);
											string right = this.currentProjectFileCaseSensitive ? this.currentClass.FullyQualifiedName : this.currentClass.FullyQualifiedName.ToLower(CultureInfo.CurrentCulture);
											
											if (left.StartsWith(right + ".")) {
												this.ReplaceTypeReference(textDocument, projectFile, saveRegion, identifier);
												isProcessed = true;
											}
										}
									}
								}
								
								// A qualified reference that does not name the moved type has its
								// qualifier removed. The region is cut to end where the identifier
								// starts, so only the "Ns." prefix is deleted.
								if (!isProcessed) {
									saveRegion.EndLine = identifier.Region.StartLine;
									saveRegion.EndColumn = identifier.Region.StartColumn;
									this.RemoveNamespace(projectFile, textDocument, saveRegion, identifier.Region);
								}
							}
							
							// release region
							saveRegion = null;
						}
					}
				}
				
				// add namespace
				ICompilationUnit cu = this.parserService.GetCompilationUnitFromProjectFile(projectFile);
				// NamespaceDeclarations[0] is used as the file-level declaration that holds the
				// top-level using directives.
				INamespaceDeclaration nsDeclaration = cu.NamespaceDeclarations[0];
				
				bool insertNamespaceReference = true;
				
				// check for current project file
				if (object.ReferenceEquals(projectFile, this.currentProjectFile)) {
					// check currently opened project file
					insertNamespaceReference = this.InsertSelfNamespaceReference(textDocument, nsDeclaration);
				}
				
				if (insertNamespaceReference) {
					// update compilation unit
					cu = this.parserService.GetCompilationUnitFromProjectFile(projectFile);
					nsDeclaration = cu.NamespaceDeclarations[0];
					
					// now insert namespace reference
					bool inserted = this.InsertNamespaceReference(textDocument, cu, nsDeclaration, projectFile, this.newNamespaceToInsert);
					
					// check at least if namespace is referenced somewhere
					INamespaceDeclaration ns = this.currentTypeDeclaration.NamespaceDeclaration;
					if (ns.Using != null && object.ReferenceEquals(projectFile, this.currentProjectFile)) {
						if (ns.Using.Region != null) {
							bool newNamespaceAlreadyReferenced = this.InsertNamespaceReference(textDocument, cu, ns, projectFile, this.newNamespaceToInsert);
						}
					}
				}
				
				// check for current project file
				if (object.ReferenceEquals(projectFile, this.currentProjectFile)) {
					// format project file
					this.ambienceAddInService.FormatProjectFile(this.currentProjectFile);
				}
			}
			finally
			{
				// CLR MSDN recommends that com object should be released here manually
				MemoryUtil.ReleaseComObject(ref textDocument);
			}
		}
		
		/// <summary>
		/// Inserts the namespace reference in the specified parse information and the specified text document.
		/// </summary>
		/// <param name="textDocument">Represents the <see cref="TextDocument"/> where the namespaces should be inserted.</param>
		/// <param name="compilationUnit">Represents the <see cref="ICompilationUnit"/> type that contains the namespaces.</param>
		/// <param name="nsDeclaration">Represents the <see cref="INamespaceDeclaration"/> of a namespace where a namespace reference will be inserted.</param>
		/// <param name="projectFile">Represents the <see cref="IProjectFile"/> of the ITypeDeclaration object.</param>
		/// <param name="namespaceToInsert">Represents the namespace that should be inserted.</param>
		/// <returns>Returns true if a namespace reference was inserted.</returns>
		private bool InsertNamespaceReference(TextDocument textDocument, ICompilationUnit compilationUnit, INamespaceDeclaration nsDeclaration, IProjectFile projectFile, string namespaceToInsert)
		{
			IRegion namespaceRegion = null;
			IUsing currentUsing = null;
			ITypeDeclaration foundTypeDeclaration = null;
			
			if (compilationUnit.TypesTable != null) {
				if (compilationUnit.TypesTable.Count > 0) {
					// Only the first entry of the types table is used to locate a type declaration
					// for the using check. A file with no types gets no using inserted, and false
					// is returned.
					foundTypeDeclaration = compilationUnit.TypesTable[0].TypeDeclarations[projectFile.FullName];
				}
			}
			
			if (foundTypeDeclaration != null) {
				// The helper reports, through ref parameters, the region to insert at and the
				// using to render. Insertion happens only when the namespace is not yet imported.
				if (!UsingHelper.IsNamespaceExistInProjectFile(nsDeclaration, namespaceToInsert, foundTypeDeclaration, projectFile, ref namespaceRegion, ref currentUsing)) {
					this.InsertNamespace(textDocument, this.ambience.Convert(currentUsing), projectFile, namespaceRegion);
					return true;
				}
			}
			
			return false;
		}

		/// <summary>
		/// Inserts a new old namespace declaration for old class.
		/// </summary>
		/// <param name="textDocument">Represents the <see cref="TextDocument"/> where the class should be moved.</param>
		/// <param name="nsDeclaration">Represents the targeted namespace declaration.</param>
		/// <returns>Returns true if the new namespace reference should still be inserted.</returns>
		private bool InsertSelfNamespaceReference(TextDocument textDocument, INamespaceDeclaration nsDeclaration)
		{
			// nsminUsing holds the file-level usings and csUsings holds the usings inside the
			// type's namespace block. Both are carried into a new file so it keeps the same
			// imports.
			string nsminUsing = string.Empty;
			string csUsings = string.Empty;
			
			if (nsDeclaration.Using.Region != null) {
				nsminUsing = this.ambience.Convert(nsDeclaration.Using);
			}
			
			if (this.currentTypeDeclaration.NamespaceDeclaration != null) {
				if (this.currentTypeDeclaration.NamespaceDeclaration.Using.Region != null) {
					csUsings = this.ambience.Convert(this.currentTypeDeclaration.NamespaceDeclaration.Using);
				}
			}
			
			// check if new file needs to be created
			if (this.newNamespaceFilePath.Length == 0) {
				// check if class moved from a namespace declaration to the main namespace
				if (this.newNamespaceName.Length == 0 && this.currentNamespaceName != null && this.currentNamespaceName.Length > 0) {
					// delete namespace declaration, but keep using declarations
					this.DeleteNamespaceDeclartion(textDocument);
				} else {
					// check if class is moved from a new namespace to main namespace
					if (this.newNamespaceName.Length == 0) {
						// nothing to add or remove
						return true;
					}
					
					// check if class is contained in a namespace
					if (this.currentTypeDeclaration.NamespaceDeclaration.Region != null) {
						// The namespace block already exists, so only its name is replaced in
						// place.
						this.AddNamespaceDeclarationContainedInNsDeclaration(textDocument);
					} else {
						// There is no namespace block, so one is wrapped around the type
						// declaration.
						this.AddNamespaceDeclarationNotContainedInDeclaration(textDocument);
					}
				}

				// check if current class was already in a namespace
				if (this.currentNamespaceName != null) {
					if (this.currentNamespaceName.Length > 0) {
						// class is moved from a different namespace to a new namespace
						// update parser 
						this.AddFileToUndoContext(this.currentProjectFile);

						TextDocument originalTextDocument = null;
						try {
							ICompilationUnit originalCompilationUnit = this.parserService.GetCompilationUnitFromProjectFile(this.currentProjectFile);
							originalTextDocument = SaveDocumentIDEHelperDecorator.GetOpenedTextDocument(this.currentProjectFile);
							INamespaceDeclaration originalNsDeclaration = originalCompilationUnit.NamespaceDeclarations[0];
							bool saved = this.InsertNamespaceReference(originalTextDocument, originalCompilationUnit, originalNsDeclaration, this.currentProjectFile, this.currentNamespaceName);
						}
						finally
						{
							// CLR MSDN recommends that com object should be released here manually
							MemoryUtil.ReleaseComObject(ref originalTextDocument);
						}
					}
				}
				
				// class moved succesfully
				return false;
			} else {
				// save the new type declaration
				string originalContent = FileUtilityService.GetProjectFileRegionContent(this.currentProjectFile, this.currentTypeDeclaration.Region);
				string modifiedContent = this.ambience.ConvertToType(nsminUsing, csUsings, this.newNamespaceName, originalContent);
				FileUtilityService.SaveContentToProjectFile(this.newNamespaceFilePath, modifiedContent);
				
				// remove the original type declaration
				this.RemoveNamespace(this.currentProjectFile, textDocument, this.currentTypeDeclaration.Region, null);
				// The original file is reparsed after the deletion so that later region lookups
				// match its shortened text.
				this.AddFileToUndoContext(this.currentProjectFile);
				
				// add the new source type and open it for type insert actions
				IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
				ProjectItem projectItem = projectService.AddProjectItemFromFile(this.currentProjectFile.Project, this.newNamespaceFilePath, true) as ProjectItem;
				// Only the COM handle is released. The added item stays in the project.
				MemoryUtil.ReleaseComObject(ref projectItem);
				
				// insert a new namespace declaration if necessary
				IProjectFile newProjectFile = projectService.GetProjectFileByFileName(this.currentProjectFile.Project.Name, this.newNamespaceFilePath);
				TextDocument newTextDocument = null;

				try {
					newTextDocument = SaveDocumentIDEHelperDecorator.GetOpenedTextDocument(newProjectFile);
					this.ambienceAddInService.FormatProjectFile(newProjectFile);
					
					// reflect all namespace declarations from the new project file
					this.AddFileToUndoContext(newProjectFile);
					ICompilationUnit newCu = this.parserService.GetCompilationUnitFromProjectFile(newProjectFile);
					
					// check if namespace has changed
					if (this.newNamespaceName.Length > 0) {
						// Index 1 is the first declared namespace block. Index 0 is the file
						// level, so this assumes ConvertToType wrapped the type in a namespace
						// whenever newNamespaceName is non-empty.
						IdentifierCollection nsDeclarationIdentifiers = newCu.NamespaceDeclarations[1].DeclarationIdentifiers;
						IRegion saveRegion = nsDeclarationIdentifiers[0].Region.Clone();
						saveRegion.EndLine = nsDeclarationIdentifiers[nsDeclarationIdentifiers.Count - 1].Region.EndLine;
						saveRegion.EndColumn = nsDeclarationIdentifiers[nsDeclarationIdentifiers.Count - 1].Region.EndColumn;
						this.InsertActionMsgWithRegion(
							newTextDocument,
							string.Format(
								CultureInfo.CurrentCulture,
								"  Added new namespace '{0}' in file '{1}' ...\n",
								this.newNamespaceName,
								newProjectFile.FullName),
							string.Format(
								CultureInfo.CurrentCulture,
								"  Added new namespace in file '{0}' at line {1}, col {2} ...",
								newProjectFile.FullName,
								saveRegion.StartLine,
								saveRegion.StartColumn),
							newProjectFile,
							newCu.NamespaceDeclarations[1].Region
						);
					}
						
					// check if the original namespace has to be referenced
					if (this.currentNamespaceName != null) {
						if (this.currentNamespaceName.Length > 0) {
							bool newNamespaceAlreadyReferenced = this.InsertNamespaceReference(newTextDocument, newCu, newCu.NamespaceDeclarations[0], newProjectFile, this.currentNamespaceName);
						}
					}
				}
				finally
				{
					// CLR MSDN recommends that com object should be released here manually
					MemoryUtil.ReleaseComObject(ref newTextDocument);
				}

				// insert type reference
				return true;
			}
		}

		/// <summary>
		/// Inserts namespace reference to the document.
		/// </summary>
		/// <param name="textDocument">Represents the <see cref="TextDocument"/> where the namespaces should be inserted.</param>
		/// <param name="namespaceReference">Represents the namespace reference that should be inserted.</param>
		/// <param name="projectFile">Represents the <see cref="IProjectFile"/> where a namespace reference will be inserted.</param>
		/// <param name="namespaceRegion">Represents a <see cref="IRegion"/> where a namespace reference will be inserted.</param>
		private void InsertNamespace(TextDocument textDocument, string namespaceReference, IProjectFile projectFile, IRegion namespaceRegion)
		{
			// A null region means no insertion point was found. Nothing is inserted or logged.
			if (namespaceRegion != null) {
				this.InsertActionMsgWithRegion(
					textDocument,
					"  Insert type reference ...\n",
					"  Insert type reference in file '{0}' at line {1}, col {2} ...",
					projectFile,
					namespaceRegion
				);
				SaveDocumentIDEHelperDecorator.InsertTextInRegion(textDocument, namespaceReference, namespaceRegion.StartLine, namespaceRegion.StartColumn, ref this.documentSaveTextFailed);
			}
		}
		
		/// <summary>
		/// Replaces a type reference with the type name qualified by the trimmed new namespace.
		/// </summary>
		/// <param name="textDocument">Represents the <see cref="TextDocument"/> where the type reference will be replaced.</param>
		/// <param name="projectFile">Represents the <see cref="IProjectFile"/> which contains the type reference.</param>
		/// <param name="saveRegion">Represents the <see cref="IRegion"/> of the type reference.</param>
		/// <param name="identifier">Represents the <see cref="IIdentifier"/> of the referenced type.</param>
		private void ReplaceTypeReference(TextDocument textDocument, IProjectFile projectFile, IRegion saveRegion, IIdentifier identifier)
		{
			// The region is extended to the identifier's end so that the qualifier and the type
			// name are replaced together with the new text.
			saveRegion.EndLine = identifier.Region.EndLine;
			saveRegion.EndColumn = identifier.Region.EndColumn;
			
			string textToReplace = identifier.Name;
			if (this.newNamespaceName != null) {
				if (this.newNamespaceName.Length > 0) {
					// The replacement is relative to the root namespace. With root "Root" and new
					// namespace "Root.Sub", a reference becomes "Sub.C". When the trimmed name is
					// empty, the bare type name "C" is written.
					string trimmedNsName = TrimRootNamespace(this.newNamespaceName, this.currentProjectFile);
					if (trimmedNsName != null) {
						if (trimmedNsName.Length > 0) {
							textToReplace = trimmedNsName + "." + identifier.Name;
						}
					}
				}
			}
			
			this.ReplaceNamespace(textDocument, projectFile, saveRegion, textToReplace);
		}
		
		/// <summary>
		/// Replaces a namespace declaration in the original document.
		/// </summary>
		/// <param name="namespaceNameToReplace">Represents the namespace name that will replace text in <i>namespaceRegion</i>.</param>
		/// <param name="projectFile">Represents the <see cref="IProjectFile"/> where the text in namespaceRegion will be replaced.</param>
		/// <param name="textDocument">Represents the <see cref="TextDocument"/> where textInRegion will be replaced.</param>
		/// <param name="namespaceRegion">Represents the <see cref="IRegion"/> where namespaceNameToReplacement will replace text.</param>
		private void ReplaceNamespace(TextDocument textDocument, IProjectFile projectFile, IRegion namespaceRegion, string namespaceNameToReplace)
		{
			if (namespaceRegion != null) {
				IRegion newRegion = namespaceRegion.Clone();
				// This region is used only for the output item and spans the new text. The actual
				// replacement below uses the original region.
				newRegion.EndColumn = namespaceRegion.StartColumn + namespaceNameToReplace.Length;
				this.InsertActionMsgWithRegion(
					textDocument,
					"  Replaced type reference ...\n",
					"  Replaced type reference in file '{0}' at line {1}, col {2} ...",
					projectFile,
					newRegion
				);
				SaveDocumentIDEHelperDecorator.ReplaceTextInRegion(textDocument, namespaceNameToReplace, namespaceRegion.StartLine, namespaceRegion.StartColumn, namespaceRegion.EndLine, namespaceRegion.EndColumn, ref this.documentSaveTextFailed);
			}
		}

		/// <summary>
		/// Removes a namespace declaration from the original document.
		/// </summary>
		/// <param name="projectFile">Represents the <see cref="IProjectFile"/> where the text in namespaceRegion will be replaced.</param>
		/// <param name="textDocument">Represents the <see cref="TextDocument"/> where textInRegion will be replaced.</param>
		/// <param name="namespaceRegion">Represents the <see cref="IRegion"/> where namespaceNameToReplacement will replace text.</param>
		private void RemoveNamespace(IProjectFile projectFile, TextDocument textDocument, IRegion namespaceRegion, IRegion actionMsgRegion)
		{
			// actionMsgRegion is null when a whole type declaration is removed. That deletion is
			// then not listed as an output item.
			if (actionMsgRegion != null) {
				this.InsertActionMsgWithRegion(
					textDocument,
					"  Delete namespace reference ...\n",
					"  Delete namespace reference in file '{0}' at line {1}, col {2} ...",
					projectFile,
					actionMsgRegion
				);
			}
			
			if (namespaceRegion != null) {
				SaveDocumentIDEHelperDecorator.DeleteTextInRegion(textDocument, namespaceRegion.StartLine, namespaceRegion.StartColumn, namespaceRegion.EndLine, namespaceRegion.EndColumn, ref this.documentSaveTextFailed);
			}
		}

		/// <summary>
		/// Adds a namespace declaration which is not conatined in anyone namespace declaration.
		/// </summary>
		/// <param name="textDocument">Represents the <see cref="TextDocument"/> where the code will be inserted.</param>
		private void AddNamespaceDeclarationNotContainedInDeclaration(TextDocument textDocument)
		{
			// do not delete namespace declaration but insert new namespace declaration after end of file
			IRegion tempRegion = this.currentTypeDeclaration.Region;
			// The closing part is inserted first, at the type's end. Inserting the opening text
			// first would push the end position down and put the closing part in the wrong place.
			String myNamespace = this.ambience.ConvertToEndNamespaceDeclaration();
			
			// insert namespace declaration at the end
			SaveDocumentIDEHelperDecorator.InsertTextInRegion(textDocument, myNamespace, tempRegion.EndLine, tempRegion.EndColumn, ref this.documentSaveTextFailed);
			
			// insert start namespace declaration
			myNamespace = this.ambience.ConvertToStartNamespaceDeclaration(this.newNamespaceName);
			// The opening is inserted at column 1 of the type's first line, so it precedes any
			// indentation or attributes on that line.
			SaveDocumentIDEHelperDecorator.InsertTextInRegion(textDocument, myNamespace, tempRegion.StartLine, 1, ref this.documentSaveTextFailed);
			
			IRegion newRegion = tempRegion.Clone();
			newRegion.EndLine = newRegion.StartLine;
			newRegion.StartColumn = 1;
			
			// The highlighted span leaves out the last character of the inserted opening text.
			newRegion.EndColumn = myNamespace.Substring(0, myNamespace.Length - 1).Length;
			this.InsertActionMsgWithRegion(
				textDocument,
				string.Format(
					CultureInfo.CurrentCulture,
					"  Added new namespace '{0}' in file '{1}' ...\n",
					this.newNamespaceName,
					this.currentProjectFile.FullName),
				string.Format(
					CultureInfo.CurrentCulture,
					"  Added new namespace in file '{0}' at line {1}, col {2} ...",
					this.currentProjectFile.FullName,
					newRegion.StartLine,
					newRegion.StartColumn),
				this.currentProjectFile,
				newRegion);
		}

		/// <summary>
		/// Replaces a namespace declaration which is already contained in another namespace declaration.
		/// </summary>
		/// <param name="textDocument">Represents the <see cref="TextDocument"/> where the code will be inserted.</param>
		private void AddNamespaceDeclarationContainedInNsDeclaration(TextDocument textDocument)
		{
			// The region spans every part of a dotted namespace name, so "A.B" is replaced as a
			// whole.
			IdentifierCollection nsDeclarationIdentifiers = this.currentTypeDeclaration.NamespaceDeclaration.DeclarationIdentifiers;
			IRegion saveRegion = nsDeclarationIdentifiers[0].Region.Clone();
			saveRegion.EndLine = nsDeclarationIdentifiers[nsDeclarationIdentifiers.Count - 1].Region.EndLine;
			saveRegion.EndColumn = nsDeclarationIdentifiers[nsDeclarationIdentifiers.Count - 1].Region.EndColumn;
			
			this.InsertActionMsgWithRegion(
				textDocument,
				string.Format(
					CultureInfo.CurrentCulture,
					"  Added new namespace '{0}' in file '{1}' ...\n",
					this.newNamespaceName,
					this.currentProjectFile.FullName),
				string.Format(
					CultureInfo.CurrentCulture,
					"  Added new namespace in file '{0}' at line {1}, col {2} ...",
					this.currentProjectFile.FullName,
					saveRegion.StartLine,
					saveRegion.StartColumn),
				this.currentProjectFile,
				saveRegion);
					
			// The output item is recorded before the replacement so that its edit point is created
			// at the original position.
			SaveDocumentIDEHelperDecorator.ReplaceTextInRegion(textDocument, this.newNamespaceName, saveRegion.StartLine, saveRegion.StartColumn, saveRegion.EndLine, saveRegion.EndColumn, ref this.documentSaveTextFailed);
		}
		
		/// <summary>
		/// Deletes a old outer namespace declaration.
		/// </summary>
		/// <param name="textDocument">Represents the <see cref="TextDocument"/> where the code will be inserted.</param>
		private void DeleteNamespaceDeclartion(TextDocument textDocument)
		{
			// The closing line is deleted before the opening line. Deleting the opening first
			// would shift the closing line up by one and remove the wrong line.
			SaveDocumentIDEHelper.DeleteLine(textDocument, this.currentTypeDeclaration.NamespaceDeclaration.Region.EndLine, ref this.documentSaveTextFailed);
			SaveDocumentIDEHelper.DeleteLine(textDocument, this.currentTypeDeclaration.NamespaceDeclaration.Region.StartLine, ref this.documentSaveTextFailed);
		}
		
		/// <summary>
		/// Inserts an action message along with a line and column number.
		/// </summary>
		/// <param name="textDocument">Represents the text document where the msg will be inserted.</param>
		/// <param name="outputViewMsg">Represents the msg to be displayed in the output view panel.</param>
		/// <param name="outputViewItemMsg">Represents the msg to be displayed in the pane.</param>
		/// <param name="actionMsgProjectFile">Represents the project file that identifies the original project file.</param>
		/// <param name="region">Represents the region of the original location.</param>
		[SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", MessageId = "textPoint", Justification = "TextPoint is a formal com object."), SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", MessageId = "editPoint", Justification = "EditPoint is a formal com object.")]
		private void InsertActionMsgWithRegion(TextDocument textDocument, string outputViewMsg, string outputViewItemMsg, IProjectFile actionMsgProjectFile, IRegion region)
		{
			TextPoint textPoint = null;
			
			try {
				textPoint = textDocument.StartPoint;
				// The edit point is kept in the output item so the entry can navigate to the
				// location. Only the text point is released here.
				EditPoint editPoint = textPoint.CreateEditPoint();
				editPoint.MoveToLineAndOffset(region.StartLine, region.StartColumn);
				string message = string.Format(
					CultureInfo.CurrentCulture,
					outputViewItemMsg,
					actionMsgProjectFile.FullName,
					region.StartLine,
					region.StartColumn
				);
				
				this.outputViewItemCollection.Add(new OutputViewItem(outputViewMsg, actionMsgProjectFile, message, editPoint));
			}
			finally
			{
				// CLR MSDN recommends that com object should be released here manually
				MemoryUtil.ReleaseComObject(ref textPoint);
			}
		}
		
		/// <summary>
		/// Gets the fully qualified namespace of a project file.
		/// </summary>
		/// <param name="namespaceToInsert">Represents the namespace that should be inserted.</param>
		/// <param name="projectFile">Represents the <see cref="IProjectFile"/> where a namespace reference will be inserted.</param>
		/// <returns>Returns a string which contains the fully qualified namespace for the specified project file.</returns>
		private static string GetFullyQualifiedNamespace(string namespaceToInsert, IProjectFile projectFile)
		{
			// Root namespace qualification applies only to C# projects. Other languages get the
			// name unchanged.
			if (projectFile.Project.Language == ProjectLanguage.CSharp) {
				
				string rootNamespace = projectFile.Project.RootNamespace;
				IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
				// If the root namespace equals the parser's global namespace name, no prefix is
				// added.
				if (System.String.Compare(rootNamespace, parserService.GlobalNamespace, StringComparison.OrdinalIgnoreCase) == 0) {
					return namespaceToInsert;
				}
				
				// With root "Root", "Sub" becomes "Root.Sub", an empty name becomes "Root", and
				// "Root.Sub" is returned unchanged.
				if (!namespaceToInsert.StartsWith(rootNamespace)) {
					if (namespaceToInsert.Length > 0) {
						return projectFile.Project.RootNamespace + "." + namespaceToInsert;
					} else {
						return rootNamespace;
					}
				}
			}
			
			return namespaceToInsert;
		}
		
		/// <summary>
		/// Gets the namespace trimmed by the root namespace of the specified project file.
		/// </summary>
		/// <param name="namespaceName">Represents the namespace that should be trimmed.</param>
		/// <param name="projectFile">Represents the <see cref="IProjectFile"/> whose root namespace is trimmed.</param>
		/// <returns>Returns a string which contains the trimmed namespace for the specified project file.</returns>
		private static string TrimRootNamespace(string namespaceName, IProjectFile projectFile)
		{
			if (projectFile.Project.Language == ProjectLanguage.CSharp) {
				string rootNamespace = projectFile.Project.RootNamespace;
				// The comparison ignores case regardless of the project setting. "Root" or "root"
				// against root "Root" both give an empty string.
				if (System.String.Compare(namespaceName, rootNamespace, StringComparison.OrdinalIgnoreCase) == 0) {
					return string.Empty;
				}
				
				if (namespaceName.Length > 0) {
					// The trailing dot makes the match respect name boundaries. For example,
					// "Root.Sub" becomes "Sub", while "RootX.Sub" is kept as is.
					if (namespaceName.StartsWith(rootNamespace + ".")) {
						return namespaceName.Substring(rootNamespace.Length + 1);
					}
				}
			}
			
			return namespaceName;
		}
		
		/// <summary>
		/// Determines whether the current class is the inner class of any parent type.
		/// </summary>
		/// <returns>True if the current class is the inner class of any parent type.</returns>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "All things are necessary.")]
		private bool CheckIfCurrentClassIsInnerClassOfAnyParentType() {
			ReturnTypeCollection baseTypes = this.currentClass.BaseTypes;
		
			if (this.CheckRetType(this.currentClass.BaseTypes)) {
				return true;
			}
			
			IClassInterface currentClassInterface = this.currentClass as IClassInterface;
			
			if(currentClassInterface != null) {
				// current class or interface
				MemberCollection members = currentClassInterface.InnerMembers;
				if (members != null) {
					// iterate through all members
					int memberCount = members.Count;
					for (int i = 0; i < memberCount; i++) {
						// current member
						IMember currentMember = members[i];
						
						// check method or field
						if (CheckRetType(currentMember.ReturnType)) {
							return true;
						}
						
						// check if member is IParameters
						IParameters param = currentMember as IParameters;
						if (param != null) {
							// get all parameters
							ParameterCollection pc = param.Parameters;
							int pcount = pc.Count;

							// iterate parameters
							for (int pi = 0; pi < pcount; pi++) {
								// current parameter
								IParameter currentParameter = pc[pi];
								
								// check parameter method
								if (CheckRetType(currentParameter.ReturnType)) {
									return true;
								}
							}
						}	
						
						// check if member is IRoutine
						IRoutine routine = currentMember as IRoutine;
						if (routine != null) {
							// get all local constant
							LocalConstantCollection locConstants = routine.Constants;
							int pcount = locConstants.Count;

							// iterate constants
							for (int pi = 0; pi < pcount; pi++) {
								// current local constant
								ILocalConstant currentConstant = locConstants[pi];
								
								// check local constant
								if (CheckRetType(currentConstant.ReturnType)) {
									return true;
								}
							}
							
							// get all local variables
							VariableCollection locVars = routine.Variables;
							pcount = locVars.Count;
							
							// iterate variables
							for (int pi = 0; pi < pcount; pi++) {
								// current variable
								ILocalVariable currentVariable = locVars[pi];
								
								// check local variable
								if (CheckRetType(currentVariable.ReturnType)) {
									return true;
								}
							}
						}
						
						IdentifierCollection idcoll = currentMember.Identifiers;
						if (idcoll != null) {
							int icount = idcoll.Count;
							for (int j = 0; j < icount; j++) {
								IIdentifier currentIdentifier = idcoll[j];
								object ids = currentIdentifier.Definition;
								
								// in case of an array object, convert it first
								ArrayList resultIds = ids as ArrayList;
								if (resultIds != null) {
									if (resultIds.Count > 0) {
										Type type = resultIds[0].GetType();
										if (type != null) {
											if (type.FullName != null) {
												if (type.FullName == "TalreLio.Refactoring.ExpressionEvaluator.ExpressionResult") {
													ids = null;
												}
											}
										}
									}
								}
								
								// in case that ids is still null, resolve it otherwise
								// method calls for current class or parent classes won't be detected.
								// field and property access is already determined but method calls
								// not.
								
								if (ids == null) {
									IExpression identifierParentExpression = currentIdentifier.Parent as IExpression;
									if (identifierParentExpression != null) {
										ITypeDeclaration foundTypeDeclaration = currentClass.TypeDeclarations[identifierParentExpression.ProjectFile.FullName];
										if (foundTypeDeclaration != null) {
											INamespaceDeclaration namespaceDeclaration = foundTypeDeclaration.NamespaceDeclaration;
											MemberIdentifierResolver memberIdentifierResolver = new MemberIdentifierResolver(namespaceDeclaration, currentClass, null);
											bool resolved = memberIdentifierResolver.ResolveIdentifierFromExpression(currentIdentifier, identifierParentExpression);
											ids = currentIdentifier.Definition;
										}
									}
								}
								
								if (ids != null) {
									IMember currentM = ids as IMember;
									if (currentM != null) {
										// A definition whose parent is the moved type's own parent
										// means the type uses a member or a sibling of its
										// enclosing type.
										if (object.ReferenceEquals(currentM.Parent, this.currentClass.Parent)) {
											return true;
										}
									}

									IClassBase currentImemberBase = ids as IClassBase;
									if (currentImemberBase != null && !object.ReferenceEquals(currentImemberBase, this.currentClass)) {
										if (object.ReferenceEquals(currentImemberBase.Parent, this.currentClass.Parent)) {
											return true;
										}
									}

									MethodCollection icmcoll = ids as MethodCollection;
									if (icmcoll != null) {
										int icmcount = icmcoll.Count;
										for (int k = 0; k < icmcount; k++) {
											IMethod currentIcmcoll = icmcoll[k];
											if (currentIcmcoll != null) {
												if (object.ReferenceEquals(currentIcmcoll.Parent, this.currentClass.Parent)) {
													return true;
												}
											}
										}
									}

									ClassBaseCollection cbColl = ids as ClassBaseCollection;
									if (cbColl != null) {
										int icmcount = cbColl.Count;
										for (int k = 0; k < icmcount; k++) {
											IClassBase currentCbColl = cbColl[k];
											if (currentCbColl != null && !object.ReferenceEquals(currentCbColl, this.currentClass)) {
												if (object.ReferenceEquals(currentCbColl.Parent, this.currentClass.Parent)) {
													return true;
												}
											}
										}
									}

									ArrayList arrList = ids as ArrayList;
									if (arrList != null) {
										for (int k = 0; k < arrList.Count; k++) {
											IMember currentArrMember = arrList[k] as IMember;
											if (currentArrMember != null) {
												if (object.ReferenceEquals(currentArrMember.Parent, this.currentClass.Parent)) {
													return true;
												}
											}

											icmcoll = arrList[k] as MethodCollection;
											if (icmcoll != null) {
												int icmcount = icmcoll.Count;
												for (int k2 = 0; k2 < icmcount; k2++) {
													IMethod currentIcmcoll = icmcoll[k2];
													if (currentIcmcoll != null) {
														if (object.ReferenceEquals(currentIcmcoll.Parent, this.currentClass.Parent)) {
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
		/// Checks if a retType collection is equals to the current class.
		/// </summary>
		/// <param name="retTypes">Represents the <see cref="ReturnTypeCollection"/> that should be checked</param>
		/// <returns>Returns true if the parent class was found</returns>
		private bool CheckRetType(ReturnTypeCollection retTypes) {
			if (retTypes != null) {
				int rtCount = retTypes.Count;
				for (int j = 0; j < rtCount; j++) {
					IReturnType currentReturnType = retTypes[j];
					if (this.CheckRetType(currentReturnType)) {
						return true;
					}
					// Generic arguments are checked recursively, so a nesting such as
					// List<Parent.Inner> is also detected.
					ReturnTypeCollection currentGenericArguments = currentReturnType.GenericArguments;
					if (currentGenericArguments != null) {
						if (this.CheckRetType(currentGenericArguments)) {
							return true;
						}
					}
				}
			}

			return false;	
		}
		
		/// <summary>
		/// Checks if a return type collection is equals to the current class.
		/// </summary>
		/// <param name="retType">Represents the <see cref="IReturnType"/> that should be checked</param>
		/// <returns>Returns true if the parent class was found</returns>
		private bool CheckRetType(IReturnType retType) {
			if (retType != null) {
				// now get the real type
				IType foundParentClass = retType.FindType(this.currentTypeDeclaration, null, this.currentProjectFileCaseSensitive, false);
				if (foundParentClass != null) {
					IType currentType = this.currentClass.Parent;
					ITypeParameter ctp = foundParentClass as ITypeParameter;
					// A type parameter is a dependency only when its owner is an enclosing type. A
					// type parameter of the moved type's own members is not.
					if (ctp != null) {
						ITypeParameters owner = ctp.Owner;
						if (owner != null) {
							while (currentType != null) {
								if (object.ReferenceEquals(currentType, owner)) {
									// found parent
									return true;
								}
								
								currentType = currentType.Parent;
							}
						}
						
						return false;
					}
				
					IType parenType = foundParentClass.Parent;
					
					if (parenType != null && !object.ReferenceEquals(foundParentClass, this.currentClass)) {
						while (currentType != null) {
							if (object.ReferenceEquals(currentType, parenType)) {
								// found parent
								return true;
							}
							
							currentType = currentType.Parent;
						}
					}
				}
			}

			return false;	
		}

		/// <summary>
		/// Overriden. Clears all resources.
		/// </summary>
		/// <param name="disposing">Determines whether the custom managed code should be called.</param>
		protected override void Dispose(bool disposing)
		{
			// Base disposal runs first. Every field is then cleared, so the command cannot be run
			// again after Dispose.
			if (disposing) {
				// call base first to throw unnecessary operations immediately
				base.Dispose(disposing);

				// clear all references
				this.currentClass = null;
				this.currentTypeDeclaration = null;
				this.currentProjectFile = null;
				this.ambienceAddInService = null;
				this.parserService = null;
				this.outputView = null;
				this.ambience = null;
				this.projectFileRegions = null;
				this.typeIdentifierTable = null;

				if (this.outputViewItemCollection != null) {
					this.outputViewItemCollection.Clear();
					this.outputViewItemCollection = null;
				}
			}
		}
	}
}
