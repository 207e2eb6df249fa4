/*
 * Maps element-info objects back to the live code model so they can be read and edited in source.
 * Every instance operation first calls FindCodeElementAndProjectFile to resolve the info into a
 * code element and the project file holding it, and quietly does nothing, or returns an empty or
 * false result, when either cannot be found. XmlComment reads the source text that spans the
 * element's XML comments. Setting it first locates the comment region to replace, leaving file
 * header comments untouched, and then runs a save command. Rename searches for every identifier
 * occurrence before saving. Comment and the static SetModifier hand their work to their own save
 * commands in the same way.
 */
using System;
using System.Text;

using TalreLio.CodeItRight.Sdk.Core;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Core.Reflection;

using TalreLio.Core.Services;
using TalreLio.CodeObjectModel;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Utils;
using TalreLio.CodeItRight.Sdk.Commands;

namespace TalreLio.CodeItRight.Sdk.Reflection
{
	/// <summary>
	/// This class represents any code element that can be accessed using 
	/// the <see cref="TalreLio.CodeItRight.Sdk.Core.CodeModel"/> object in the IDE.
	/// This completes the namespace information.
	/// </summary>
	[Serializable]
	public abstract class CodeElementInfo : ElementInfo, ICodeElementInfo
	{
        #region ctors & fields

        /// <summary>
        /// Gets or sets the name of the code element.
        /// </summary>
        public abstract string Name { get; set; }

        /// <summary>
        /// Gets the fully qualified name of the code element.
        /// </summary>
        public abstract string FullyQualifiedName { get; }

        /// <summary>
        /// Constructs a new <see cref="CodeElementInfo"/> instance.
        /// </summary>
        public CodeElementInfo()
        { }

        #endregion

        #region TalreLio.Core.Reflection.ICodeElementInfo Members

        /// <summary>
        /// Defaults to Name; subclasses may override it to show a different label.
        /// </summary>
        public virtual string DisplayName
        {
            get { return Name; }
        }

        /// <summary>
        /// Gets the xml comment associated to this instance. If no xml comment exists, this returns an empty comment but does not add one.
        /// To add an Xml comment on a code element, set this property to a valid Xml comment. The diff save will be performed internally.
        /// </summary>
        public string XmlComment
        {
            get
            {
                CommentCollection comments = null;
                IProjectFile projectFile = null;
                object codeElement = null;

                // When nothing resolves, both outputs stay null and the getter falls through to
                // return an empty string.
                CodeElementInfo.FindCodeElementAndProjectFile(this, out codeElement, out projectFile);

                if (projectFile != null && codeElement != null)
                {
                    IType type = codeElement as IType;
                    if (type != null)
                    {
                        if (type.TypeDeclarations != null)
                        {
                            // Type declarations are keyed by file full name, so for a type spread
                            // over several files only the declaration in the resolved project file
                            // is read.
                            ITypeDeclaration t = type.TypeDeclarations[projectFile.FullName];
                            if (t != null && t.Unit != null)
                            {
                                comments = t.Unit.GetXmlComment(t); ;
                            }
                        }
                    }

                    // Checked after the type branch, so an object that is both an IType and an
                    // IMember ends up with the member's comments.
                    IMember member = codeElement as IMember;
                    if (member != null)
                    {
                        if (member.Unit != null)
                        {
                            comments = member.Unit.GetXmlComment(member);
                        }
                    }

                    if (comments != null && comments.Count > 0)
                    {
                        IRegion tempRegion = comments[0].Region.Clone();

                        tempRegion.EndLine = comments[comments.Count - 1].Region.EndLine;
                        tempRegion.EndColumn = comments[comments.Count - 1].Region.EndColumn;
                        tempRegion.EndOffset = comments[comments.Count - 1].Region.EndOffset;

                        // Returns the file text inside the combined region, so everything between
                        // the first and last comment is included.
                        return FileUtilityService.GetProjectFileRegionContent(projectFile, tempRegion);
                    }
                }

                // Reached when the element or file cannot be resolved or when the element has no
                // XML comments.
                return string.Empty;
            }
            set
            {
                IProjectFile projectFile;
                object codeElement;

                FindCodeElementAndProjectFile(this, out codeElement, out projectFile);

                // If the element cannot be resolved, the assignment is silently ignored.
                if (codeElement != null && projectFile != null)
                {
                    // Null when the element has no XML comment or its only comment looks like a
                    // file header, so a header is never treated as the comment to replace.
                    IRegion xmlCommentToBeReplaced = GetExistingXmlCommentRegion(projectFile.FullName, codeElement);

                    // The using block disposes the command as soon as Run returns.
                    using (SaveAddCommentsCommand saveCommentsCommand = new SaveAddCommentsCommand(codeElement, projectFile, value, xmlCommentToBeReplaced, true))
                    {
                        saveCommentsCommand.Run();
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same lookup as the XmlComment getter but only reports whether any comment
        /// exists, without reading file text; keep the two lookups in step when changing either.
        /// </summary>
        bool ICodeElementInfo.HasXmlComments
        {
            get
            {
                CommentCollection comments = null;
                IProjectFile projectFile = null;
                object codeElement = null;

                CodeElementInfo.FindCodeElementAndProjectFile(this, out codeElement, out projectFile);

                if (projectFile != null && codeElement != null)
                {
                    IType type = codeElement as IType;
                    if (type != null)
                    {
                        if (type.TypeDeclarations != null)
                        {
                            ITypeDeclaration t = type.TypeDeclarations[projectFile.FullName];
                            if (t != null && t.Unit != null)
                            {
                                comments = t.Unit.GetXmlComment(t); ;
                            }
                        }
                    }

                    IMember member = codeElement as IMember;
                    if (member != null)
                    {
                        if (member.Unit != null)
                        {
                            comments = member.Unit.GetXmlComment(member);
                        }
                    }

                    if (comments != null && comments.Count > 0)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Renames the <paramref name="codeElementInfo"/> with the specified name.
        /// </summary>
        /// <param name="newName">The new name of the source element.</param>
        void ICodeElementInfo.Rename(string newName)
        {
            IProjectFile projectFile;
            object codeElement;

            CodeElementInfo.FindCodeElementAndProjectFile(this, out codeElement, out projectFile);
            
            // Overload checking applies only to member infos and uses the owning project's case
            // sensitivity, so renaming one overload can take its siblings into account.
            bool checkForOverloads = false;
            IMemberInfo memberInfo = this as IMemberInfo;
            if (memberInfo != null) //only check for overloaded members
                checkForOverloads = MemberHelperProxy.IsContainsOverloads(codeElement as IMember, projectFile.Project.CaseSensitive, true);
                
            if (codeElement != null && projectFile != null)
            {
                // A namespace has no single declaring element, so the last of the first
                // declaration's identifiers is used as the anchor for the search.
                IIdentifier namespaceIdentifier = null; //special case for namespaces because they have no unique 

                INamespaceInfo namespaceInfo = this as INamespaceInfo;
                if (namespaceInfo != null)
                {
                    INamespaceDeclaration nsDecl = CodeElementFactory.GetFirstNamespaceDeclaration(namespaceInfo);
                    if (nsDecl != null
                        && nsDecl.DeclarationIdentifiers != null
                        && nsDecl.DeclarationIdentifiers.Count > 0)
                    {
                        namespaceIdentifier = nsDecl.DeclarationIdentifiers.LastItem;
                    }
                }

                // Collects every region in the project files where the element's identifier
                // occurs, grouped by file; these regions are what the save command rewrites from
                // the old Name to newName.
                ProjectFileSortedRegionsDictionary projectFileRegions =
                    RefactoringWrapper.RunSearchForIdentifiersCommand(namespaceIdentifier, projectFile, codeElement, null, null, checkForOverloads, false, true);                    

                using (SaveIdentifiersCommand saveIdentifiersCommand =
                    new SaveIdentifiersCommand(codeElement, Name, projectFileRegions, newName))
                {
                    saveIdentifiersCommand.Run();
                }

                // Name is updated only when the undo context was not aborted, so the info keeps
                // matching the source if the save is cancelled.
                IUndoContextService undoService = ServiceManager.Services
                    .GetService(typeof(IUndoContextService)) as IUndoContextService;

                if (!undoService.IsAborted)
                {
                    Name = newName;
                }
            }
            else
            {
                // Unlike the other operations, a rename on an element that cannot be resolved
                // throws instead of doing nothing.
                throw new Exception("Error during rename operation, newName = " + newName);
            }		
        }

        /// <summary>
        /// Comments the <paramref name="codeElementInfo"/>.
        /// </summary>
        void ICodeElementInfo.Comment()
        {
            IProjectFile projectFile;
            object codeElement;

            CodeElementInfo.FindCodeElementAndProjectFile(this, out codeElement, out projectFile);

            // An unresolved element is skipped silently.
            if (codeElement != null && projectFile != null)
            {
                using (SaveCommentedCodeCommand comm = new SaveCommentedCodeCommand(codeElement, projectFile))
                {
                    comm.Run();
                }
            }
        }

		/// <summary>
		/// This method will try to find the code element and
		/// project file instances, from the assembly explorer items.
		/// </summary>
        /// <param name="codeElementInfo"></param>
		/// <param name="codeElement">The code element instance.</param>
		/// <param name="projectFile">The project file instance.</param>
		public static void FindCodeElementAndProjectFile(ICodeElementInfo codeElementInfo, 
				out object codeElement, out IProjectFile projectFile)
		{
			// Outputs start as null so a caller receives nulls when no branch below matches. The
			// branches are tried in a fixed order: namespace, namespace declaration, local
			// variable, member, type, parameter, then the script kinds. The first branch that
			// resolves returns, so an info implementing several interfaces resolves by the
			// earliest one. A branch that fails falls through to the later ones.
			projectFile = null;
			codeElement = null;
			INamespaceDeclaration namespaceDeclaration = null;

			#region NamespaceInfo

			INamespaceInfo namespaceInfo = codeElementInfo as INamespaceInfo;
			if (namespaceInfo != null)
			{
				// Only the first declaration of the namespace is used, so its file is the one
				// returned even when the namespace is declared in many files.
				namespaceDeclaration = CodeElementFactory.GetFirstNamespaceDeclaration(namespaceInfo);
				if (namespaceDeclaration != null)
				{
					projectFile = namespaceDeclaration.ProjectFile;
					codeElement = namespaceDeclaration;
					return;
				}
			}

			#endregion

			#region NamespaceDeclarationInfo

			INamespaceDeclarationInfo namespaceDeclarationInfo = codeElementInfo as INamespaceDeclarationInfo;
			if (namespaceDeclarationInfo != null)
			{
				namespaceDeclaration = CodeElementFactory.GetNamespaceDeclaration(namespaceDeclarationInfo);
				if (namespaceDeclaration != null)
				{
					projectFile = namespaceDeclaration.ProjectFile;
					codeElement = namespaceDeclaration;
					return;
				}
			}

			#endregion

			#region LocalVariableInfo

			ILocalVariableInfo localVariableInfo = codeElementInfo as ILocalVariableInfo;
			ILocalVariable localVariable = null;
			// The project file comes from the variable's parent, so a parent is required both on
			// the info and on the resolved variable.
			if (localVariableInfo != null && localVariableInfo.Parent != null)
			{
				localVariable = CodeElementFactory.GetLocalVariable(localVariableInfo);

				if (localVariable != null && localVariable.Parent != null)
				{
					projectFile = localVariable.Parent.ProjectFile;
					codeElement = localVariable;
					return;
				}
			}

			#endregion

			#region MemberInfo

			IMemberInfo memberInfo = codeElementInfo as IMemberInfo;
			IMember member = null;
			if (memberInfo != null)
			{
				member = CodeElementFactory.GetMember(memberInfo);
				if (member != null)
				{
					projectFile = member.ProjectFile;
					codeElement = member;
					return ;
				}
			}

			#endregion

			#region TypeInfo

			ITypeInfo typeInfo = codeElementInfo as ITypeInfo;
			IType type = null;
			if (typeInfo != null)
			{
				type = CodeElementFactory.GetType(typeInfo);
				// Types without any declaration are skipped. The file of the first declaration is
				// used, even for a type declared in several files.
				if (type != null && type.TypeDeclarations != null && type.TypeDeclarations.Count > 0)
				{
                    projectFile = type.TypeDeclarations.FirstDeclaration.ProjectFile;
					codeElement = type;
					return ;
				}
			}

			#endregion

			#region ParameterInfo

			IParameterInfo parameterInfo = codeElementInfo as IParameterInfo;
			IParameter param = null;
			if (parameterInfo != null)
			{
				param = CodeElementFactory.GetParameter(parameterInfo);
				if (param != null)
				{
					// A parameter without a parent still resolves, but with a null project file.
					// Callers that test both outputs therefore treat it as not found.
					if (param.Parent != null)
					{
                        projectFile = param.Parent.ProjectFile;
					}
					codeElement = param;
					return ;
				}
			}

			#endregion

			#region JavaScriptFunctionInfo

			IJavaScriptFunctionInfo scriptFunctionInfo = codeElementInfo as IJavaScriptFunctionInfo;
			IScriptFunction scriptFunction = null;
			if (scriptFunctionInfo != null)
			{
				scriptFunction = CodeElementFactory.GetJavaScriptFunction(scriptFunctionInfo);
				if (scriptFunction != null && scriptFunction.ProjectFileScript != null)
				{
                    projectFile = scriptFunction.ProjectFileScript.ProjectFile;
					codeElement = scriptFunction;
					return ;
				}
			}
			#endregion

			#region JavaScriptParameterInfo

			IJavaScriptParameterInfo scriptParameterInfo = codeElementInfo as IJavaScriptParameterInfo;
			IScriptParameter scriptParameter = null;
			if (scriptParameterInfo != null)
			{
				scriptParameter = CodeElementFactory.GetJavaScriptParameter(scriptParameterInfo);
				// The file is reached through the parameter's parent function, so both the parent
				// and its script file must be present.
				if (scriptParameter != null && scriptParameter.ParentFunction != null && 
					scriptParameter.ParentFunction.ProjectFileScript != null)
				{
					projectFile = scriptParameter.ParentFunction.ProjectFileScript.ProjectFile;
					codeElement = scriptParameter;
					return ;
				}
			}
			#endregion

			#region JavaScriptGlobalVariableInfo

			// Global variables are tried before general script variables; an info that is both
			// resolves as a global.
			IJavaScriptGlobalVariableInfo globalVariableInfo = codeElementInfo as IJavaScriptGlobalVariableInfo;
			IScriptVariable scriptGlobalVariable = null;
			if (globalVariableInfo != null)
			{
				scriptGlobalVariable = CodeElementFactory.GetJavaScriptGlobalVariable(globalVariableInfo);
				if (scriptGlobalVariable != null && scriptGlobalVariable.ProjectFileScript != null)
				{
					projectFile = scriptGlobalVariable.ProjectFileScript.ProjectFile;
					codeElement = scriptGlobalVariable;					
					return ;
				}
			}

			#endregion

			#region JavaScriptVariableInfo

			IJavaScriptVariableInfo variableInfo = codeElementInfo as IJavaScriptVariableInfo;
			IScriptVariable scriptVariable = null;
			if (variableInfo != null)
			{
				scriptVariable = CodeElementFactory.GetJavaScriptVariable(variableInfo);
				if (scriptVariable != null && scriptVariable.ProjectFileScript != null)
				{
					projectFile = scriptVariable.ProjectFileScript.ProjectFile;
					codeElement = scriptVariable;
					return ;
				}
			}

			#endregion
		}

		/// <summary>
		/// Sets the modifier for the code element.
		/// </summary>
		/// <param name="codeElementInfo">The source code element info.</param>
		/// <param name="newModifier">The new modifier of the element.</param>
		public static void SetModifier(ICodeElementInfo codeElementInfo, MemberInfoModifiers newModifier)
		{
			// When the info is neither a member nor a class-like type, decoration stays null and
			// nothing is saved. A member info for which GetMember returns null is skipped the
			// same way.
			IDecoration decoration = null;
			// Stays null for a member, which has its own project file; for a type it is taken from
			// the first declaration.
			IProjectFile projectFile = null;

			#region MemberInfo

			IMemberInfo memberInfo = codeElementInfo as IMemberInfo;

			if (memberInfo != null)
			{
				IMember member = CodeElementFactory.GetMember(memberInfo);
				if (member != null)
				{
					projectFile = member.ProjectFile;
					decoration = member;
				}
			}

			#endregion

			#region TypeInfo

			// Checked after the member branch, so for an info that is both, the type overwrites
			// the member. Types that are not IClassBase leave the member result in place.
			ITypeInfo typeInfo = codeElementInfo as ITypeInfo;
			IClassBase type = null;

			if (typeInfo != null)
			{
				type = CodeElementFactory.GetType(typeInfo) as IClassBase;
				if (type != null)
				{
					projectFile = type.TypeDeclarations.FirstDeclaration.ProjectFile;
					decoration = type;
				}
			}

			#endregion 

			if (decoration != null)
			{
				// The cast maps values by number, so MemberInfoModifiers and MemberModifiers must
				// keep matching underlying values.
				using (SaveSetModifierCommand setModifierCommand = new SaveSetModifierCommand(decoration, projectFile, (MemberModifiers)newModifier))
				{
					setModifierCommand.Run();
				}
			}
		}

		#endregion
		
		#region GetExistingXmlCommentRegion

		/// <summary>
		/// Returns the source region covering an element's existing XML comment so the XmlComment
		/// setter can replace it in place, or null when there is nothing to replace.
		/// </summary>
		IRegion GetExistingXmlCommentRegion(string fileName, object codeObject)
		{
			IRegion tempRegion = null;
			ICompilationUnit compilationUnit = null;

			// For a type, the lookup switches to its declaration in fileName so that only the
			// comments on that declaration are found. If fileName holds no declaration, no
			// compilation unit is found and the method returns null.
			if (codeObject is IMember)
				compilationUnit = (codeObject as IMember).Unit;
			else if ((codeObject is IType))
			{
				TypeDeclarationListDictionary typeDeclarations = (codeObject as IType).TypeDeclarations;
				if (typeDeclarations != null &&
					typeDeclarations.Count > 0 &&
					typeDeclarations.Contains(fileName))
				{
					ITypeDeclaration typeDeclaration = typeDeclarations[fileName];
					codeObject = typeDeclaration;
					compilationUnit = typeDeclaration.Unit;
				}
			}

			tempRegion = null;
			StringBuilder tempElementText = new StringBuilder();

			if (compilationUnit != null)
			{
				CommentCollection tempComments = compilationUnit.GetXmlComment(codeObject);
				if (tempComments != null)
				{
					int tempCommentsCount = tempComments.Count;
					for (int i = 0; i < tempCommentsCount; ++i)
					{
						IComment comment = tempComments[i];

						string text = comment.Text;
						if (text != null)
						{
							// The region starts at the first comment that has both text and a
							// region; comments with null text are ignored entirely.
							if (tempRegion == null && comment.Region != null)
								tempRegion = comment.Region.Clone();

                            // The end is taken only from the last comment in the collection, so if
                            // that comment has null text the region keeps the first comment's end.
                            if (i == tempCommentsCount - 1)
							{
								if (comment.Region != null)
								{
									tempRegion.EndLine   = comment.Region.EndLine;
									tempRegion.EndColumn = comment.Region.EndColumn;
									tempRegion.EndOffset = comment.Region.EndOffset;
								}
							}

							// Trimmed comment texts are joined with newlines; the joined text is
							// used only for the file header test below.
							if (tempElementText.Length > 0)
								tempElementText.Append(Environment.NewLine);

							tempElementText.Append(text.Trim());
						}
					}
				}
			}

			#region Region

			// A comment judged to be a file header is not returned, so setting XmlComment never
			// overwrites it.
			if (IsFileHeaderComment(tempElementText.ToString(), tempRegion))
				tempRegion = null;

			#endregion

			return tempRegion; 
		}

		bool IsFileHeaderComment(string text, IRegion region)
		{
			if (region != null)
			{
				if (region.StartLine <= 3)
				{
					if (text != null && text.Length > 2)
					{
						string trimmedText = text.TrimStart();
                        
                        if (trimmedText.StartsWith("/*") ||
                            (trimmedText.StartsWith("//") &&
                            !trimmedText.StartsWith("///")))
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		#endregion

    }
}
