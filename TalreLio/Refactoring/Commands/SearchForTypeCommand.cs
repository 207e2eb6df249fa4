/*
 * Finds the source locations in a solution that refer to one type and collects them per project
 * file. The constructor records the name and region of the type's declaration in the given file.
 * Run works out how widely the type is visible and picks the classes, delegates, enums and
 * assembly attributes to scan. It walks their identifiers through the inherited Populate* methods,
 * which call back into the PopulateIdentifiers and PopulateIdentifiersFromExpression overrides
 * here. Each confirmed hit goes through TryAddingType, which also sets the shared _stop flag to
 * end a usage-only search at its first outside usage.
 */
#region Imports directives

using System;
using System.Collections;

using ExpressionEvaluation;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.Refactoring.Utils;

#endregion

namespace TalreLio.Refactoring.Commands
{
	public sealed class SearchForTypeCommand : AbstractSearchTypeCommand
	{
		#region Constants

		/// <summary>
		/// Full name passed to the parser service in Run to fetch the attribute base class, so Run
		/// can test whether the searched type inherits from it.
		/// </summary>
		private const string SystemAttribute = "System.Attribute";
		/// <summary>
		/// Builds the long form of an attribute name: identifier "Obsolete" becomes
		/// "ObsoleteAttribute", which is then compared with _sourceName.
		/// </summary>
		private const string AttributeReplacementPattern = "{0}Attribute";

		#endregion

		/// <summary>
		/// Determines whether to remove attribute word from attribute type before checking
		/// </summary>
		private bool _removeAttrWordFromIdentifierDef = false;

		/// <summary>
		/// Determines whether a second search pass over the found types is run
		/// </summary>
		private bool _localSearch = false;
		/// <summary>
		/// Copied from the project of the constructor's file; it picks Ordinal or OrdinalIgnoreCase
		/// for name comparisons, except server tags, which always ignore case.
		/// </summary>
		private bool _caseSensitive = true;

		#region Constructor

		/// <summary>
		/// The declaration of the type in this particular file, looked up by the file's FullName,
		/// supplies _sourceName and _sourceRegion, which every later name check compares against.
		/// </summary>
		public SearchForTypeCommand(IProjectFile projectFile, IClassBase typeObject, IProgressMonitor pm)
		{
			IHandledExceptionService handledEx = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));

			if (projectFile == null)
			{
				handledEx.LogHandler("SearchForTypeCommand->ctor, _currentProjectFile is Null");
			}

			_currentProjectFile = projectFile;
			_currentType = typeObject;

			if (_currentType == null)
			{
                handledEx.LogHandler("SearchForTypeCommand->ctor, _currentType is Null");
			}

			if (_currentType.TypeDeclarations == null)
			{
                handledEx.LogHandler("SearchForTypeCommand->ctor, _currentType.TypeDeclarations is Null");
			}

			if (!(_currentType.TypeDeclarations.Contains(_currentProjectFile.FullName)))
			{
                handledEx.LogHandler("SearchForTypeCommand->ctor, _currentType.TypeDeclarations does not contain file '" + (_currentProjectFile == null ? String.Empty : _currentProjectFile.FullName) + "'");
			}

			// _sourceName and _sourceRegion are assigned only when the type has a declaration in
			// this file with a non-null identifier; while _sourceName is null, the name checks in
			// this class match nothing.
			if (_currentType != null)
			{
				if (_currentType.TypeDeclarations != null)
				{
					if (_currentType.TypeDeclarations.Contains(_currentProjectFile.FullName))
					{
						_sourceIdentifier = _currentType.TypeDeclarations[_currentProjectFile.FullName].DeclarationIdentifier;

						if (_sourceIdentifier == null)
						{
                            handledEx.LogHandler("SearchForTypeCommand->ctor, _sourceIdentifier is Null");
						}

						if (_sourceIdentifier != null)
						{
							_sourceName = _sourceIdentifier.Name;
							_sourceRegion = _sourceIdentifier.Region;
						}
					}
				}
			}

			// Case sensitivity follows the project that owns the given file, not the project of
			// the type's first declaration that Run uses.
			_caseSensitive = projectFile.Project.CaseSensitive;
			_pm = pm;
		}

		/// <summary>
		/// Types listed in typesToSkip are left out of both type passes in Run; the delegate and
		/// enum passes do not consult the list.
		/// </summary>
		public SearchForTypeCommand(IProjectFile projectFile, IClassBase typeObject, ClassBaseCollection typesToSkip, IProgressMonitor pm)
			: this(projectFile, typeObject, pm)
		{
			_typesToSkip = typesToSkip;
		}

		#endregion

		#region Dispose Method

		/// <summary>
		/// Base disposal runs first, then the skip list is released and the collected class data
		/// disposed; with disposing false nothing is done.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				base.Dispose(disposing);
				_typesToSkip = null;

				DisposeClassBaseClasses();
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// tableClasses holds the types whose bodies and using directives are scanned,
		/// publicInterfaceClasses the delegates scanned like types, and privateInterfaceClasses the
		/// enums scanned only for attributes.
		/// </summary>
		public override void Run()
		{
			_stop = false;

			ClassBaseCollection tableClasses = new ClassBaseCollection();
			ClassBaseCollection publicInterfaceClasses = new ClassBaseCollection();
			ClassBaseCollection privateInterfaceClasses = new ClassBaseCollection();
			ClassBaseCollection publicCandidateClasses = new ClassBaseCollection();
			ClassBaseCollection privateCandidateClasses = new ClassBaseCollection();
			CompilationUnitCollection allClasses = new CompilationUnitCollection();
			Hashtable assemblyAttributes = new Hashtable();

			// Project and solution come from the type's first declaration, so the scope below is
			// chosen relative to that project.
			IProject project = _currentType.TypeDeclarations.FirstDeclaration.ProjectFile.Project;
			ISolution solution = project.Solution;
			int count = 0;

			// Effective visibility starts from the type's own modifier and is narrowed by each
			// enclosing type in turn through ResolveModifier; a None result is treated as Private.
			// The loop climbs until it reaches a type that is not nested.
			MemberModifiers classModifier = ResolveClassModifier(_currentType.Modifiers, _currentType);
			IClassBase tmpType = _currentType as IClassBase;
			IClassBase parentType;
			MemberModifiers tmpModifier;
			while (tmpType.IsNestedType)
			{
				parentType = tmpType.Parent as IClassBase;
				tmpModifier = ResolveModifier(parentType.Modifiers, classModifier);
				if (tmpModifier == MemberModifiers.None)
				{
					classModifier = MemberModifiers.Private;
				}
				else
				{
					classModifier = tmpModifier;
				}

				tmpType = parentType;
			}

			// An Internal result is passed to ConfirmInternalModifier for the current file, and
			// whatever that returns replaces it before the scope is chosen.
			if (classModifier == MemberModifiers.Internal)
			{
				classModifier = ConfirmInternalModifier(_currentProjectFile);
			}

			ClassHelper helper = new ClassHelper();
			IParserService parserService;
			IClassInterface attributeType;
			// Only class or interface types are tested against the attribute base class. A match
			// turns on suffix matching in AddAttributeIdentifierToSearch and the enum attribute
			// pass at the end of Run.
			if (_currentType is IClassInterface)
			{
				parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
				attributeType = parserService.GetSystemClass(SystemAttribute,
									_caseSensitive);

				if (attributeType != null)
				{
					_removeAttrWordFromIdentifierDef = helper.IsInheritedFrom(_currentType as IClassInterface,
						attributeType);
				}
			}

			// Protected and not sealed: classes gathered from the solution relative to the parent
			// type, with the derived flag true, plus their inner delegates. After those come every
			// enclosing type up the chain. A sealed protected type falls through to the step that
			// adds only the type itself.
			if (classModifier == MemberModifiers.Protected)
			{
				if (!(_currentType.IsSealed))
				{
					helper.GetClassesFromSolution(solution, project, _currentType.Parent as IClassBase, tableClasses, true);
					count = tableClasses.Count;
					for (int i = 0; i < count; i++)
					{
						IClassBase declType = tableClasses[i];
						DelegateCollector.AddInnerDelegates(declType as IClassInterface, publicInterfaceClasses);
					}

					// Enclosing types are appended after the delegate loop, so their own inner
					// delegates are not collected here.
					IType currentParent = _currentType.Parent;
					while (currentParent != null)
					{
						tableClasses.Add(currentParent as IClassBase);
						currentParent = currentParent.Parent;
					}

					// Nested enums matter only when the type is an attribute, because the enum
					// pass reads nothing but attributes.
					if (_removeAttrWordFromIdentifierDef)
					{
						count = tableClasses.Count;
						for (int j = 0; j < count; j++)
						{
							IClassBase declType = tableClasses[j];
							EnumCollector.AddInnerEnums(declType as IClassInterface, privateInterfaceClasses);
						}
					}
				}
			}
			else if (classModifier == MemberModifiers.Internal)
			{
				// Internal: classes of the project, the project's delegates, its enums when in
				// attribute mode, and the project's own assembly attributes.
				helper.GetClassesFromProject(project, _currentType, tableClasses, false);
				DelegateCollector.AddProjectDelegates(project, publicInterfaceClasses);
				if (_removeAttrWordFromIdentifierDef)
				{
					EnumCollector.AddProjectEnums(project, privateInterfaceClasses);
				}
				assemblyAttributes = project.AssemblyAttributes;
			}
			else if (classModifier == (MemberModifiers.Protected | MemberModifiers.Internal))
			{
				// Protected internal takes the union of the protected set, when not sealed, and
				// the internal set; a class found both ways can appear twice in tableClasses.
				if (!(_currentType.IsSealed))
				{
					helper.GetClassesFromSolution(solution, project, _currentType.Parent as IClassBase, tableClasses, true);
					count = tableClasses.Count;
					for (int i = 0; i < count; i++)
					{
						IClassBase declType = tableClasses[i];
						DelegateCollector.AddInnerDelegates(declType as IClassInterface, publicInterfaceClasses);
					}

					IType currentParent = _currentType.Parent;
					while (currentParent != null)
					{
						tableClasses.Add(currentParent as IClassBase);
						currentParent = currentParent.Parent;
					}

					if (_removeAttrWordFromIdentifierDef)
					{
						count = tableClasses.Count;
						for (int j = 0; j < count; j++)
						{
							IClassBase declType = tableClasses[j];
							EnumCollector.AddInnerEnums(declType as IClassInterface, privateInterfaceClasses);
						}
					}
				}

				helper.GetClassesFromProject(project, _currentType, tableClasses, false);
				DelegateCollector.AddProjectDelegates(project, publicInterfaceClasses);
				if (_removeAttrWordFromIdentifierDef)
				{
					EnumCollector.AddProjectEnums(project, privateInterfaceClasses);
				}
				assemblyAttributes = project.AssemblyAttributes;
			}
            else if (classModifier == MemberModifiers.Public)
            {
                // Public: classes from the whole solution and all delegates; in attribute mode,
                // every enum the parser knows.
                helper.GetClassesFromSolution(solution, project, _currentType, tableClasses, false);
                DelegateCollector.AddAllDelegates(publicInterfaceClasses);
                if (_removeAttrWordFromIdentifierDef)
                {
                    IParserService ps = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
                    allClasses.AddRange(ps.GetAllCompilationUnits());
                    EnumCollector.AddEnumsFromParser(privateInterfaceClasses);
                }

                // Assembly attributes of all projects are merged by key; the first project to
                // supply a key wins and later duplicates are skipped, so Add never meets an
                // existing key.
                ProjectListDictionary projects = solution.Projects;
                if (projects != null)
                {
                    int projsCount = projects.Count;
                    for (int i = 0; i < projsCount; i++)
                    {
                        IProject proj = projects[i];

                        // The enumerator is disposed in finally when it implements IDisposable, as
                        // a foreach statement would do.
                        IDictionaryEnumerator dEnum = proj.AssemblyAttributes.GetEnumerator();
                        try
                        {
                            while (dEnum.MoveNext())
                            {
                                DictionaryEntry entry = (DictionaryEntry)dEnum.Current;
                                if (!(assemblyAttributes.Contains(entry.Key)))
                                {
                                    assemblyAttributes.Add(entry.Key,
                                        entry.Value);
                                }
                            }
                        }
                        finally
                        {
                            IDisposable disposable = dEnum as IDisposable;
                            if (disposable != null)
                            {
                                disposable.Dispose();
                            }
                        }
                    }
                }
            }
            else if (classModifier == MemberModifiers.Private)
            {
                // Private: only the parent type and its nested types can see it; if the parent is
                // not an IClassBase, only the type itself is added below.
                IClassBase parentClass = _currentType.Parent as IClassBase;
                if (parentClass != null)
                {
                    tableClasses.Add(parentClass);
                    if (parentClass.InnerTypeMembers != null)
                    {
                        tableClasses.AddRange(parentClass.InnerTypeMembers);
                    }
                }
            }

            // The searched type is always scanned, and the IndexOf check adds it just once.
            if (tableClasses.IndexOf(_currentType) < 0)
            {
                tableClasses.Add(_currentType);
            }

            // ResolveLocalModifier reports whether the type has constants or static members; when
            // it does, each scanned type gets a second pass with PopulateIdentifiersFromType(type,
            // true).
            MemberModifiers localModifier = MemberModifiers.None;
            _localSearch = ResolveLocalModifier(_currentType as IClassInterface,
                classModifier,
                out localModifier);
            if (_localSearch)
            {
                if (localModifier == MemberModifiers.Protected)
                {
                    if (!(_currentType.IsSealed))
                    {
                        helper.GetClassesFromSolution(solution, project, _currentType.Parent as IClassBase, publicCandidateClasses, true);
                        count = publicCandidateClasses.Count;
                        for (int i = 0; i < count; i++)
                        {
                            IClassBase declType = publicCandidateClasses[i];
                            EnumCollector.AddInnerEnums(declType as IClassInterface, privateCandidateClasses);
                        }
                    }
                }
                else if (localModifier == MemberModifiers.Internal)
                {
                    helper.GetClassesFromProject(project, _currentType, publicCandidateClasses, false);
                    EnumCollector.AddProjectEnums(project, privateCandidateClasses);
                }
                else if (localModifier == (MemberModifiers.Protected | MemberModifiers.Internal))
                {
                    if (!(_currentType.IsSealed))
                    {
                        helper.GetClassesFromProject(project, _currentType.Parent as IClassBase, publicCandidateClasses, true);
                        count = publicCandidateClasses.Count;
                        for (int i = 0; i < count; i++)
                        {
                            IClassBase declType = publicCandidateClasses[i];
                            EnumCollector.AddInnerEnums(declType as IClassInterface, privateCandidateClasses);
                        }
                    }
                }
                else if (localModifier == MemberModifiers.Public)
                {
                    helper.GetClassesFromSolution(solution, project, _currentType, publicCandidateClasses, false);
                    EnumCollector.AddEnumsFromParser(privateCandidateClasses);
                }
                else if (localModifier == MemberModifiers.Private)
                {
                    publicCandidateClasses.Add(_currentType.Parent as IClassBase);
                }

                publicCandidateClasses.Add(_currentType);
            }

            // Enums always get the second pass, even when ResolveLocalModifier reports no static
            // members.
            if (!(_localSearch) && _currentType is IEnum)
            {
                _localSearch = true;
            }

            // The helper is disposed once every collection has been filled; nothing after this
            // point uses it.
            helper.Dispose();

            count = tableClasses.Count;
            int position = 0;
            if (_pm != null)
            {
                // Progress total is one step per scanned type, doubled when the second pass will
                // run.
                _pm.BeginProgress(String.Empty, _localSearch ? count * 2 : count);
            }

            // The type's own declarations, constructors and destructors are recorded before any
            // usage is scanned.
            AddMembersFromType();

            // Tracks files whose using directives were already scanned, so a file declaring
            // several scanned types is processed only once; the stored value 0 is never read.
            Hashtable fileTable = new Hashtable();

            for (int i = 0; i < count; i++)
            {
                if (_pm != null)
                {
                    _pm.Worked(position++);
                }

                IClassBase type = tableClasses[i];

                // Skip from types array
                if (_typesToSkip != null)
                {
                    if (_typesToSkip.Count > 0)
                    {
                        if (_typesToSkip.Contains(type))
                        {
                            continue;
                        }
                    }
                }

                PopulateIdentifiersFromType(type);
                TypeDeclarationListDictionary decls = type.TypeDeclarations;
                for (int j = 0, dCount = decls.Count; j < dCount; j++)
                {
                    ITypeDeclaration declType = decls[j];
                    if (!(fileTable.Contains(declType.ProjectFile)))
                    {
                        INamespaceDeclaration currentNamespace = declType.NamespaceDeclaration;
                        // Walks from the innermost namespace declaration outward, so using
                        // directives at every nesting level of the file are scanned.
                        while (currentNamespace != null)
                        {
                            PopulateIdentifiersFromUsing(declType.ProjectFile, currentNamespace.Using, type);
                            currentNamespace = currentNamespace.ParentNamespaceDeclaration;
                        }

                        fileTable.Add(declType.ProjectFile, 0);
                    }
                }

                // Lets pending window messages run between types so the interface keeps updating
                // during a long scan.
                System.Windows.Forms.Application.DoEvents();

                // _stop may have been set by TryAddingType during this type's scan in usage-only
                // mode.
                if (_stop)
                {
                    return;
                }
            }

            // Assembly-level attribute sections have no owning member, so null is passed as the
            // owner.
            if (assemblyAttributes != null)
            {
                IDictionaryEnumerator dEnum = assemblyAttributes.GetEnumerator();
                try
                {
                    while (dEnum.MoveNext())
                    {
                        DictionaryEntry entry = (DictionaryEntry)dEnum.Current;
                        AttributeSectionCollection section = entry.Value as AttributeSectionCollection;
                        PopulateIdentifiersFromAttributes(null, section);
                    }
                }
                finally
                {
                    IDisposable disposable = dEnum as IDisposable;
                    if (disposable != null)
                    {
                        disposable.Dispose();
                    }
                }
            }

            fileTable.Clear();
            fileTable = null;
            // Second pass over the same types with the same skip rule, calling the overload with
            // the extra true flag.
            if (_localSearch)
            {
                for (int i = 0; i < count; i++)
                {
                    if (_pm != null)
                    {
                        _pm.Worked(position++);
                    }

                    IClassBase type = tableClasses[i];

					// Skip from types array
					if (_typesToSkip != null)
					{
						if (_typesToSkip.Count > 0)
						{
							if (_typesToSkip.Contains(type))
							{
								continue;
							}
						}
					}

					PopulateIdentifiersFromType(type, true);
					System.Windows.Forms.Application.DoEvents();
                }
            }

            if (_stop)
            {
                return;
            }

            // Delegates are scanned like ordinary types, without the skip list or the
            // using-directive step.
            if (publicInterfaceClasses.Count > 0)
			{
				count = publicInterfaceClasses.Count;
                for (int i = 0; i < count; i++)
                {
                    if (_pm != null)
                    {
                        _pm.Worked(position++);
                    }

                    IClassBase type = publicInterfaceClasses[i];
                    PopulateIdentifiersFromType(type);
                    System.Windows.Forms.Application.DoEvents();
                }
            }

			// Enums are read only for attributes: first those on the enum itself, then those on
			// each member, each passed with its owner.
			if (_removeAttrWordFromIdentifierDef)
			{
				if (privateInterfaceClasses.Count > 0)
				{
					count = privateInterfaceClasses.Count;
					for (int i = 0; i < count; i++)
					{
						if (_pm != null)
						{
							_pm.Worked(position++);
						}

						IClassBase type = privateInterfaceClasses[i];
						IEnum enumType = type as IEnum;
						if (enumType != null)
						{
							PopulateIdentifiersFromAttributes(enumType, enumType.Attributes);
							EnumMemberCollection members = enumType.Members;
							for (int j = 0, memCount = members.Count; j < memCount; j++)
							{
								IEnumMember mem = members[j];
								PopulateIdentifiersFromAttributes(mem, mem.Attributes);
							}
						}

						System.Windows.Forms.Application.DoEvents();
					}
				}
			}

			if (_pm != null)
			{
				_pm.Done();
			}
		}

		/// <summary>
		/// Each declaration of the type, one per file for a partial type, is recorded by region
		/// alone, with a null identifier. Constructors are recorded in C# projects, and destructors
		/// whose name matches the type. The type's type parameters are scanned as well.
		/// </summary>
		private void AddMembersFromType()
		{
			TypeDeclarationListDictionary decls = _currentType.TypeDeclarations;
			for (int i = 0, count = decls.Count; i < count; i++)
			{
				ITypeDeclaration decl = decls[i];
				if (decl.DeclarationIdentifier != null)
				{
					TryAddingType(_currentType,
						null,
						decl.DeclarationIdentifier.Region,
						decls[i].ProjectFile);
				}
			}


			IClassInterface interfaceType = _currentType as IClassInterface;
			if (interfaceType != null)
			{
				string interfaceName = interfaceType.Name;
				MethodCollection methods = interfaceType.Methods;
				int methodsCount = methods.Count;
				int interfaceNameLength = interfaceName.Length;
				for (int i = 0; i < methodsCount; i++)
				{
					IMethod method = methods[i];
					if (method.IsConstructor)
					{
						// Constructors are recorded by their identifier only when the current
						// file's project is C#.
						if (_currentProjectFile.Project.Language == ProjectLanguage.CSharp)
						{
							TryAddingType(
								method,
								method.DeclarationIdentifier,
								null,
								method.ProjectFile);
						}
					}
					if (method.IsDestructor)
					{
						// Compares the type name with the method name starting at its second
						// character, over the type name's length, in the project's case mode.
						if (String.Compare(interfaceName,
							0,
							method.Name, 1,
							interfaceNameLength,
							_caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
						{
							IRegion newRegion = method.DeclarationIdentifier.Region.Clone();
							TryAddingType(method,
								null,
								newRegion,
								method.ProjectFile);
						}
					}
				}

				PopulateIdentifiersFromTypeParameters(interfaceType);
			}
		}

		/// <summary>
		/// Records one hit. An identifier's region overrides defRegion. The preview and identifier
		/// tables keep the first entry per region, and their exceptions are logged, not thrown. In
		/// usage-only mode, the routine stops early or sets _stop before adding the region under
		/// the file's full name.
		/// </summary>
		private void TryAddingType(
			object member,
			IIdentifier identifier,
			IRegion defRegion,
			IProjectFile projectFile)
		{

            // A one-item list, because each hit is wrapped separately in its own
            // ProjectFileSortedRegions.
            RegionCollection regions = new RegionCollection(1);

            if (identifier != null)
			{
				defRegion = identifier.Region;
			}

			if (defRegion != null)
			{
				regions.Add(defRegion);
				if (_isSearchForPreview)
				{
					try
					{
						if (!(_memberRegionTable.Contains(defRegion)))
						{
							_memberRegionTable.Add(defRegion, member);
						}
					}
					catch (Exception ex)
					{
						IHandledExceptionService handledEx = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
						handledEx.LogExceptionHandler(ex);
					}
				}
			}

			if (_isSearchForIdentifiers && identifier != null)
			{
				try
				{
					if (defRegion != null)
					{
						if (!(_memberIdentifierTable.Contains(defRegion)))
						{
							// The identifier and its parent expression or return type are stored
							// as clones rather than the parsed objects themselves.
							IIdentifier idClone = (IIdentifier)identifier.Clone();
							if (identifier.Parent != null)
							{
								IExpression parentExpr = identifier.Parent as IExpression;
								if (parentExpr != null)
								{
									idClone.Parent = (IExpression)parentExpr.Clone();
								}
								else
								{
									IReturnType parentReturnType = identifier.Parent as IReturnType;
									if (parentReturnType != null)
									{
										idClone.Parent = (IReturnType)parentReturnType.Clone();
									}
								}
							}

							_memberIdentifierTable.Add(defRegion, idClone);
						}
					}
				}
				catch (Exception ex)
				{
					IHandledExceptionService handledEx = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
					handledEx.LogExceptionHandler(ex);
				}
			}

			if (defRegion != null)
			{
				// In usage-only mode, a hit other than a method invocation that lies inside the
				// type's own declaration in the same file is dropped. Any other hit sets _stop, so
				// the scan ends after this one is added.
				if (_findUsageOnly)
				{
					if (identifier == null || identifier.Type != IdentifierType.MethodInvocation)
					{
						if (IsAlreadyCountedRegion(_currentType, projectFile, defRegion))
						{
							return;
						}

						_stop = true;
					}
				}

				ProjectFileSortedRegions psr = new ProjectFileSortedRegions(projectFile,
					regions);
				_projectFileRegions.Add(projectFile.FullName, psr);
			}
		}

		/// <summary>
		/// Same as the two-argument overload with no enclosing attribute.
		/// </summary>
		protected override void PopulateIdentifiersFromExpression(IExpression expression)
		{
			PopulateIdentifiersFromExpression(expression, null);
		}

		/// <summary>
		/// Each identifier whose name equals _sourceName needs a context: the parent member's type,
		/// or the expression's parent type, or an enclosing attribute. Identifiers with none are
		/// skipped. The resolver then decides whether the name really means _currentType before
		/// TryAddingType records it. Anonymous method bodies and inner expressions are searched
		/// recursively, and the attribute is passed down.
		/// </summary>
		protected override void PopulateIdentifiersFromExpression(IExpression expression, IAttribute attribute)
		{
			if (expression != null)
			{
				IdentifierCollection identifiers = expression.Identifiers;
				for (int i = 0, count = identifiers.Count; i < count; i++)
				{
					IIdentifier identifier = identifiers[i];

                    if (_sourceName != null && String.Compare(_sourceName, identifier.Name, _caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
                    {
						IType parentType = null;
						IMember parentMember = expression.ParentMember;
						// With no parent member, the expression's own parent type is the context;
						// with neither, only an attribute lets the identifier through.
						if (parentMember == null)
						{
							parentType = expression.ParentType;
							if (parentType == null && attribute == null)
							{
								continue;
							}
						}

						if (parentType == null && parentMember != null)
						{
							parentType = parentMember.Parent;
						}

						if (parentType != null || attribute != null)
						{
							INamespaceDeclaration currentNamespace = null;
							if (parentType != null)
							{
								// Namespace context comes from the parent type's declaration in
								// the expression's file; for an attribute alone, it is the unit's
								// first namespace declaration, or null when there is none.
								currentNamespace = parentType.TypeDeclarations[expression.ProjectFile.FullName].NamespaceDeclaration;
							}
							else if (expression.Unit != null)
							{
								if (expression.Unit.NamespaceDeclarations != null)
								{
									if (expression.Unit.NamespaceDeclarations.Count > 0)
									{
										currentNamespace = expression.Unit.NamespaceDeclarations[0];
									}
								}
							}

							Refactoring.Resolvers.TypeIdentifierResolver resolver = new TalreLio.Refactoring.Resolvers.TypeIdentifierResolver(
								currentNamespace,
								parentType as IClassBase,
								_currentType);

							if (resolver.ResolveIdentifierFromExpression(identifier, expression))
							{
								TryAddingType(parentMember,
									identifier,
									null,
									expression.ProjectFile);
							}
						}
					}
				}

				#region AnonymousMethod

				// Anonymous method bodies are statements, not inner expressions, so they go
				// through the statement scanner.
				if (expression.ExpressionType == ExpressionType.AnonymousMethod)
				{
					IAnonymousMethod anonymousMethod = expression.AnonymousMethod;
					if (anonymousMethod != null)
					{
						if (anonymousMethod.Block != null)
						{
							if (anonymousMethod.Block.Statements != null)
							{
								PopulateIdentifiersFromStatements(anonymousMethod.Block.Statements);
							}
						}
					}
				}

				#endregion

				// Inner expressions are scanned with the same attribute, so nested arguments of an
				// attribute keep their attribute context.
				ExpressionCollection innerExpressions = expression.InnerExpressions;
				if (innerExpressions != null)
				{
					if (innerExpressions.Count > 0)
					{
						PopulateIdentifiersFromExpressions(innerExpressions, attribute);
					}
				}
			}
		}

		/// <summary>
		/// The whole collection is resolved at most once, and only when some identifier first
		/// passes the name filter; the shared flag is passed by ref to each check.
		/// </summary>
		protected override void PopulateIdentifiers(
			IProjectFile projectFile,
			IClassBase type,
			IdentifierCollection identifiers)
		{
			if (identifiers == null)
			{
				return;
			}

			bool added = false;
			for (int i = 0, count = identifiers.Count; i < count; i++)
			{
				IIdentifier identifier = identifiers[i];
				CheckAndAddIdentifier(
					projectFile,
					type,
					identifiers,
					identifier,
					ref added);
			}
		}

		/// <summary>
		/// Checks run in order: the cheap name filter, then a single resolution of the collection,
		/// then IsSearchedIdentifier on an already resolved definition. An identifier defined by a
		/// using member is not recorded. Otherwise ResolveIdentifier makes the final decision.
		/// </summary>
		private void CheckAndAddIdentifier(
			IProjectFile projectFile,
			IClassBase type,
			IdentifierCollection identifiers,
			IIdentifier identifier,
			ref bool added)
		{
			if (!(AddAttributeIdentifierToSearch(identifier.Name)))
			{
				return;
			}

			if (!(added))
			{
				IdentifierResolutionHelper.ResolveIdentifiers(projectFile, type, identifiers, _caseSensitive);
				added = true;
			}

			Refactoring.Resolvers.TypeIdentifierResolver resolver = new TalreLio.Refactoring.Resolvers.TypeIdentifierResolver(
				type.TypeDeclarations[projectFile.FullName].NamespaceDeclaration,
				type,
				_currentType);

			if (identifier.Definition != null)
			{
				if (resolver.IsSearchedIdentifier(identifier, _currentType))
				{
					TryAddingType(identifier.Parent as IType,
						identifier,
						null,
						projectFile);
					return;
				}
			}

			// Reached only when IsSearchedIdentifier rejected the definition or there is none; a
			// definition coming from a using member stops the check here.
			if (identifier.Definition != null)
			{
				if (identifier.Definition is IUsingMember)
				{
					return;
				}
			}

			if (resolver.ResolveIdentifier(identifier))
			{
				TryAddingType(identifier.Parent as IType,
					identifier,
					null,
					projectFile);
			}
		}

		/// <summary>
		/// Short check for identifier name if it is part to search
		/// </summary>
		private bool AddAttributeIdentifierToSearch(string idName)
		{
			if (_sourceName != null)
			{
                if (String.Compare(_sourceName, idName, _caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
				{
					return true;
				}
			}

			if (_removeAttrWordFromIdentifierDef)
			{
				if (_sourceName != null)
				{
					return String.Compare(_sourceName,
						String.Format(AttributeReplacementPattern, idName),
						_caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0;
				}

				return false;
			}

			return false;
		}

		/// <summary>
		/// Server tags are checked only when the searched type is a class. The tag's type name is
		/// compared ignoring case whatever the project setting. The single return-type identifier
		/// is resolved in its own collection before the resolver tests it.
		/// </summary>
		protected override void PopulateIdentifiers(
			IProjectFile projectFile,
			IClassBase type,
			IServerTag tag)
		{
			if (_currentType is IClass)
			{
				ITypeIdentifier typeId = tag.ReturnTypeDeclarationIdentifier;
				if (typeId != null)
				{
					if (_sourceName != null)
					{
                        if (String.Compare(_sourceName, tag.TypeName, StringComparison.OrdinalIgnoreCase) == 0)
						{
							IdentifierCollection col = new IdentifierCollection(1);
							col.Add(typeId);
							IdentifierResolutionHelper.ResolveIdentifiers(projectFile, type, col, _caseSensitive);

							Refactoring.Resolvers.TypeIdentifierResolver resolver = new TalreLio.Refactoring.Resolvers.TypeIdentifierResolver(
								type.TypeDeclarations[projectFile.FullName].NamespaceDeclaration,
								type,
								_currentType);

							// An identifier with a definition relies only on IsSearchedIdentifier;
							// ResolveIdentifier is tried only when resolution left the definition
							// null.
							if (typeId.Definition != null)
							{
								if (resolver.IsSearchedIdentifier(typeId, _currentType))
								{
									TryAddingType(typeId.Parent as IType,
										typeId,
										null,
										projectFile);
								}
							}
							else if (resolver.ResolveIdentifier(typeId))
							{
								TryAddingType(typeId.Parent as IType,
									typeId,
									null,
									projectFile);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Picks one access level from a flags value, in this priority: Public, protected internal,
		/// Protected, Internal, Private. Protected|Internal gives the combined value even when
		/// other flags are set. With no access flag, a top-level type counts as Internal and a
		/// nested one as Private.
		/// </summary>
		public static MemberModifiers ResolveClassModifier(MemberModifiers classModifier, IClassBase classObject)
		{
			if ((classModifier & MemberModifiers.Public) == MemberModifiers.Public)
			{
				return MemberModifiers.Public;
			}
			else if ((classModifier & (MemberModifiers.Protected | MemberModifiers.Internal)) == (MemberModifiers.Protected | MemberModifiers.Internal))
			{
				return MemberModifiers.Protected | MemberModifiers.Internal;
			}
			else if ((classModifier & MemberModifiers.Protected) == MemberModifiers.Protected)
			{
				return MemberModifiers.Protected;
			}
			else if ((classModifier & (MemberModifiers.Internal)) == MemberModifiers.Internal)
			{
				return MemberModifiers.Internal;
			}
            else if ((classModifier & MemberModifiers.Private) == MemberModifiers.Private)
            {
                return MemberModifiers.Private;
            }
			else if (!(classObject.IsNestedType))
			{
				return MemberModifiers.Internal;
			}

			return MemberModifiers.Private;
		}

		/// <summary>
		/// Returns true when the type has any constant or any static field, method, property,
		/// operator or event. The modifier starts at classModifier and is combined with each such
		/// member's modifier through ResolveModifier; a None result becomes Private. A null type
		/// gives false and None.
		/// </summary>
		private bool ResolveLocalModifier(IClassInterface interf, MemberModifiers classModifier, out MemberModifiers localModifier)
		{
			if (interf == null)
			{
				localModifier = MemberModifiers.None;
				return false;
			}

			bool result = false;
			MemberModifiers modifier = classModifier;
			ConstantCollection constants = interf.Constants;
			int count = constants.Count;
			for (int i = 0; i < count; i++)
			{
				// Constants are counted without an IsStatic check, unlike the member kinds below.
				IConstant constant = constants[i];
				if (!result)
				{
					result = true;
				}

				MemberModifiers tmpModifier = ResolveModifier(modifier, constant.Modifiers);
				if (tmpModifier == MemberModifiers.None)
				{
					modifier = MemberModifiers.Private;
				}
				else
				{
					modifier = tmpModifier;
				}
			}

			FieldCollection fields = interf.Fields;
			count = fields.Count;
			for (int i = 0; i < count; i++)
			{
				IField field = fields[i];
				if (field.IsStatic)
				{
					if (!result)
					{
						result = true;
					}

					MemberModifiers tmpModifier = ResolveModifier(modifier, field.Modifiers);
					if (tmpModifier == MemberModifiers.None)
					{
						modifier = MemberModifiers.Private;
					}
					else
					{
						modifier = tmpModifier;
					}
				}
			}

			MethodCollection methods = interf.Methods;
			count = methods.Count;
			for (int i = 0; i < count; i++)
			{
				IMethod method = methods[i];
				if (method.IsStatic)
				{
					if (!result)
					{
						result = true;
					}

					MemberModifiers tmpModifier = ResolveModifier(modifier, method.Modifiers);
					if (tmpModifier == MemberModifiers.None)
					{
						modifier = MemberModifiers.Private;
					}
					else
					{
						modifier = tmpModifier;
					}
				}
			}

			PropertyCollection properties = interf.Properties;
			count = properties.Count;
			for (int i = 0; i < count; i++)
			{
				IProperty property = properties[i];
				if (property.IsStatic)
				{
					if (!result)
					{
						result = true;
					}

					MemberModifiers tmpModifier = ResolveModifier(modifier, property.Modifiers);
					if (tmpModifier == MemberModifiers.None)
					{
						modifier = MemberModifiers.Private;
					}
					else
					{
						modifier = tmpModifier;
					}
				}
			}

			OperatorCollection operators = interf.Operators;
			count = operators.Count;
			for (int i = 0; i < count; i++)
			{
				IOperator oper = operators[i];
				if (oper.IsStatic)
				{
					if (!result)
					{
						result = true;
					}

					MemberModifiers tmpModifier = ResolveModifier(modifier, oper.Modifiers);
					if (tmpModifier == MemberModifiers.None)
					{
						modifier = MemberModifiers.Private;
					}
					else
					{
						modifier = tmpModifier;
					}
				}
			}

			EventCollection events = interf.Events;
			for (int i = 0, count3 = events.Count; i < count3; i++)
			{
				IEvent evnt = events[i];
				if (evnt.IsStatic)
				{
					if (!result)
					{
						result = true;
					}

					MemberModifiers tmpModifier = ResolveModifier(modifier, evnt.Modifiers);
					if (tmpModifier == MemberModifiers.None)
					{
						modifier = MemberModifiers.Private;
					}
					else
					{
						modifier = tmpModifier;
					}
				}
			}

			localModifier = modifier;
			return result;
		}


		/// <summary>
		/// True when one of the type's declarations lies in the same project file, compared by
		/// reference, and its region passes IsInsideRegion against declRegion. Declarations whose
		/// file is null, or a null projectFile, never match.
		/// </summary>
		private bool IsAlreadyCountedRegion(IType itype, IProjectFile projectFile, IRegion declRegion)
		{
			TypeDeclarationListDictionary decls = itype.TypeDeclarations;
			if (decls != null)
			{
				for (int i = 0, declsCount = decls.Count; i < declsCount; i++)
				{
					ITypeDeclaration decl = decls[i];
					IProjectFile localProjectFile = decl.ProjectFile;
					if (localProjectFile != null && projectFile != null)
					{
						if (projectFile == localProjectFile)
						{
							if (decl.Region.IsInsideRegion(declRegion))
							{
								return true;
							}
						}
					}
				}
			}

			return false;
		}

		#endregion
	}
}
