/*
 * Resolves short or partial names written in source code against the parser service, using the
 * using/import directives and aliases recorded for one scope. Most Search methods first ask the
 * parser service for the name as given. They then retry with every using namespace as a prefix,
 * with the namespace stored under the empty alias key and its parents, and with names rewritten
 * through keyed aliases. The order differs slightly between methods, and the first hit is
 * returned. SearchExtensionMethod instead gathers results from every namespace it reaches. Most
 * searches read compilationUnit.Project before anything else, so a derived class has to assign
 * compilationUnit before calling them.
 */
using System;
using System.Text;

using CodeObjectModelUsing = global::TalreLio.CodeObjectModel.Reflection.IUsing;
using CodeObjectModelScope = global::TalreLio.CodeObjectModel.Reflection.IScope;
using CodeObjectModel = global::TalreLio.CodeObjectModel.Reflection;


namespace CodeParsing
{
	/// <summary>
	/// Abstract base that serves as both the using list and a scope. Derived classes supply
	/// EmptyClone and GetUsingMember and fill compilationUnit and namespaceDeclaration, which this
	/// class only reads.
	/// </summary>
	internal abstract class UsingScopeBase : CodeObjectModelUsing, CodeObjectModelScope
	{
		#region Field

		/// <summary>
		/// Unit whose Project is passed, directly or by name, to the parser-service lookups. When
		/// Project is null, the type, delegate and enum lookups pass a null project name.
		/// </summary>
		protected CodeObjectModel::ICompilationUnit compilationUnit;
		/// <summary>
		/// Enclosing namespace declaration. SearchType uses its dotted name to try the using
		/// namespaces relative to each enclosing namespace, but only when it has a parent
		/// declaration.
		/// </summary>
		protected CodeObjectModel::INamespaceDeclaration namespaceDeclaration;
		protected CodeObjectModel::IRegion region;

		/// <summary>
		/// Parser service fetched from the service manager when the instance is created; the
		/// lookups below go through it.
		/// </summary>
		private CodeObjectModel::IParserService parserService =
			(CodeObjectModel::IParserService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(CodeObjectModel::IParserService));

		/// <summary>
		/// Imported namespaces in declaration order. Searches try them in this order, so an earlier
		/// entry wins when two provide the same name.
		/// </summary>
		protected CodeObjectModel::UsingMemberCollection usings = new CodeObjectModel::UsingMemberCollection();
		/// <summary>
		/// Alias entries, read both by position and by key. The entry stored under the empty key
		/// names a namespace that searches walk upward from, while entries with a non-empty key map
		/// that key onto a fully qualified name.
		/// </summary>
		protected CodeObjectModel::UsingMemberListDictionary aliases = new CodeObjectModel::UsingMemberListDictionary();
		/// <summary>
		/// Identifiers of this scope, returned by GetIdentifiers and passed to PartialCleanup.
		/// </summary>
		protected CodeObjectModel::IdentifierCollection identifiers = new CodeObjectModel::IdentifierCollection();

		#endregion

		#region Constructor

		protected UsingScopeBase()
		{
		}

		#endregion

		#region Properties

		public CodeObjectModel::INamespaceDeclaration Namespace
		{
			get { return namespaceDeclaration; }
		}

		/// <summary>
		/// The base only stores and returns the value; derived classes may override both accessors.
		/// </summary>
		public virtual CodeObjectModel::IRegion Region
		{
			get { return region; }
			set { region = value; }
		}

		public virtual CodeObjectModel::ICompilationUnit Unit
		{
			get { return compilationUnit; }
		}

		public CodeObjectModel::UsingMemberCollection Usings
		{
			get { return usings; }
		}

		public CodeObjectModel::UsingMemberListDictionary Aliases
		{
			get { return aliases; }
		}

		#endregion

		#region Methods

		public abstract CodeObjectModelUsing EmptyClone();

		public abstract CodeObjectModel::IUsingMember GetUsingMember(CodeObjectModelUsing parent, string fullQualifiedName);

		/// <summary>
		/// Returns the field itself, not a copy, so a caller that changes the collection changes
		/// this scope.
		/// </summary>
		public virtual CodeObjectModel::IdentifierCollection GetIdentifiers()
		{
			return identifiers;
		}
		
		/// <summary>
		/// Tries four sources in turn and returns the first namespace found, or null. These are the
		/// name as given, each using namespace as a prefix, the empty-key alias namespace and its
		/// parents, and any alias whose key equals the whole name. Example: with using System and
		/// name "IO", the second step looks up "System.IO".
		/// </summary>
		public CodeObjectModel::INamespace SearchNamespace(string partitialNamespaceName, bool isCaseSensitive)
		{
			CodeObjectModel::IProject project = compilationUnit.Project;
			CodeObjectModel::INamespace searchedNamespace;

			// A name that is already complete resolves here without consulting usings or aliases.
			if (parserService.TryGetNamespace(partitialNamespaceName, project, isCaseSensitive, out searchedNamespace))
				return searchedNamespace;

			int length, index;
            CodeObjectModel::IUsingMember member;
			string searchedName;

			if (usings != null) {
				for (length = usings.Count, index = 0; index < length; index++) {
					member = usings[index];
					searchedName = member.FullyQualifiedName + "." + partitialNamespaceName;

					searchedNamespace =
						parserService.GetNamespace(searchedName,
						                           project,
						                           isCaseSensitive);

					if (searchedNamespace != null)
						return searchedNamespace;
				}
			}

			// Reads the entry stored under the empty key; its name is where the upward walk below
			// starts.
			string anonyme = aliases[string.Empty].FullyQualifiedName;

			if (anonyme != null) {
				// Walks from the full name toward the root, one segment per pass. With "A.B.C" and
				// name "D" it tries "A.B.C.D", "A.B.D" and "A.D", then stops because "A" has no
				// dot.
				while (anonyme.Length > 0) {
					if (anonyme.Length > 0) {
						string searchedName1 = anonyme + "." + partitialNamespaceName;

						if (parserService.TryGetNamespace(searchedName1, project, isCaseSensitive, out searchedNamespace))
							return searchedNamespace;

						// Also accepts the current prefix itself when it already ends with the
						// searched text, e.g. prefix "A.B" and name "B".
						if (anonyme.EndsWith(partitialNamespaceName)) {
							if (parserService.TryGetNamespace(anonyme, project, isCaseSensitive, out searchedNamespace))
								return searchedNamespace;
						}

						int pointIndex = anonyme.LastIndexOf('.');

						// Stopping at no dot, or at a dot in position 0, keeps the walk from
						// reaching an empty prefix.
						if (pointIndex <= 0)
							break;

						anonyme = anonyme.Substring(0, pointIndex);
					}
				}
			}

			// Last step: an alias keyed by the searched text stands for the namespace it targets.
			for (int index1 = aliases.Count, index2 = 0; index2 < index1; index2++) {
				CodeObjectModel::IUsingMember member1 = aliases[index2];
				string key = member1.Key;

				if (key != null) {
					if (key.Length >= 0) {
						// Only a key matching the whole name counts; the length check skips the
						// comparison for keys of other lengths. The test is ordinal and ignores
						// case when isCaseSensitive is false.
						if (partitialNamespaceName.Length == key.Length) {
							if (String.Compare(partitialNamespaceName,
							                   key,
							                   isCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0) {

								// The alias target, not the key, is the namespace looked up.
								searchedName = member1.FullyQualifiedName;

								if (parserService.TryGetNamespace(searchedName, project, isCaseSensitive, out searchedNamespace))
									return searchedNamespace;
							}
						}
					}
				}
			}

			return null;
		}
		
		/// <summary>
		/// Returns the first class found, or null. It tries, in order: the name as given; for
		/// Visual Basic projects, the name under the global namespace; names rewritten by keyed
		/// aliases, resolved by a recursive call; each using namespace, first plainly and then
		/// under each enclosing namespace; and the empty-key alias namespace walked upward.
		/// </summary>
		public CodeObjectModel::IClassBase SearchType(string partitialTypeName, bool isCaseSensitive)
		{
			CodeObjectModel::IParserService resolverService = parserService;
			CodeObjectModel::IClassBase resolvedClass =
				resolverService.GetClass(compilationUnit.Project == null ? null : compilationUnit.Project.Name,
				                         partitialTypeName,
				                         isCaseSensitive,
				                         true);

			if (resolvedClass != null)
				return resolvedClass;

            if (compilationUnit != null) {
                if (compilationUnit.Project != null) {
                    // Only for Visual Basic projects, the name is prefixed with the parser
                    // service's GlobalNamespace and resolved with ResolveTypeByName instead of
                    // GetClass.
                    if (compilationUnit.Project.Language == CodeObjectModel::ProjectLanguage.VisualBasic) {
                        string globalNamespace =
                            ((CodeObjectModel::IParserService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(CodeObjectModel::IParserService))).GlobalNamespace;
                        string qualifiedTypeName = globalNamespace + "." + partitialTypeName;
                        resolvedClass =
                            parserService.ResolveTypeByName(compilationUnit.Project == null ? null : compilationUnit.Project.Name,
                                                   qualifiedTypeName);

                        if (resolvedClass != null)
                            return resolvedClass;
                    }
                }
            }

			// Each alias with a non-empty key may turn the name into a fuller one. The empty-key
			// entry is handled separately by the upward walk at the end.
			for (int length = aliases.Count, index = 0; index < length; index++) {
				CodeObjectModel::IUsingMember alias = aliases[index];
				string key = alias.Key;
				string fullyQualifiedName = alias.FullyQualifiedName;
				
				if (key != null) {
					if (key.Length > 0) {
						string fullModuleName = GetPatternType(partitialTypeName,
						                                       fullyQualifiedName,
						                                       key,
						                                       isCaseSensitive);

						if (fullModuleName != null) {
							// The rewritten name goes through the whole search again, so another
							// alias may rewrite it further. GetPatternType refuses alias targets
							// that equal the name or that the name starts with. In those cases the
							// rewrite can hand back the same name, and the recursion would repeat
							// on it.
							resolvedClass = SearchType(fullModuleName, isCaseSensitive);

							if (resolvedClass != null)
								return resolvedClass;
						}
					}
				}
			}
			
			// Here index holds the count of usings and ignored is the position being tried.
			for (int index = usings.Count, ignored = 0; ignored < index; ignored++) {
				CodeObjectModel::IUsingMember member = usings[ignored];
				string searchedPartialTypeName = member.FullyQualifiedName + "." + partitialTypeName;
				
				resolvedClass =
					parserService.GetClass(compilationUnit.Project == null ? null : compilationUnit.Project.Name,
					                       searchedPartialTypeName,
					                       isCaseSensitive,
					                       true);

				if (resolvedClass != null)
					return resolvedClass;


				// Only a nested namespace declaration gets the relative tries below.
				if (namespaceDeclaration != null) {
					if (namespaceDeclaration.ParentNamespaceDeclaration != null) {
						string[] namespaces;
						string complexNamespace = namespaceDeclaration.FullyQualifiedName;
                        // Splits on '+' as well as '.', so both count as segment boundaries. The
                        // prefixes are rejoined with '.' only.
                        namespaces = complexNamespace.Split(new char[] { '.', '+' });

						if (namespaces != null) {
							int length = namespaces.Length;

							// Tries each enclosing namespace from innermost to outermost. With
							// namespace "A.B", using "X" and name "T" it tries "A.B.X.T" and then
							// "A.X.T".
							for (int index1 = length - 1; index1 >= 0; index1--) {
								string partialNamespace = String.Join(".",
								                                      namespaces,
								                                      0,
								                                      index1 + 1);

								string completeNamespace = partialNamespace + "."
								                           + member.FullyQualifiedName;
								string fullTypeName = completeNamespace + "."
								                      + partitialTypeName;

								resolvedClass =
									parserService.GetClass(compilationUnit.Project == null ? null : compilationUnit.Project.Name,
									                       fullTypeName,
									                       isCaseSensitive,
									                       true);

								if (resolvedClass != null)
									return resolvedClass;
							}
						}
					}
				}
			}

			// The same upward walk as in SearchNamespace, without the ends-with check: "A.B" and
			// "T" give "A.B.T" and then "A.T".
			string anonyme = aliases[string.Empty].FullyQualifiedName;

			if (anonyme != null) {
				while (anonyme.Length > 0) {
					string searchedPartialTypeName = anonyme + "." + partitialTypeName;

					resolvedClass = 
						parserService.GetClass(compilationUnit.Project == null ? null : compilationUnit.Project.Name,
						                       searchedPartialTypeName,
						                       isCaseSensitive,
						                       true);

					if (resolvedClass != null)
						return resolvedClass;

					int pointIndex = anonyme.LastIndexOf('.');

					if (pointIndex <= 0)
						break;

					anonyme = anonyme.Substring(0, pointIndex);
				}
			}
			return null;
		}
		
		/// <summary>
		/// Like SearchType but for delegates, with a shorter order: the name as given, each using
		/// prefix, the empty-key alias walk, and last the alias rewrites. The rewrites are looked
		/// up directly, with no recursive search.
		/// </summary>
		public CodeObjectModel::IClassBase SearchDelegate(string partitialTypeName,
		                                                  bool isCaseSensitive)
		{
			CodeObjectModel::IParserService resolverService = parserService;
			CodeObjectModel::IClassBase resolvedDelegate =
				resolverService.GetDelegate(compilationUnit.Project == null ? null : compilationUnit.Project.Name,
				                            partitialTypeName,
				                            isCaseSensitive);

			if (resolvedDelegate != null)
				return resolvedDelegate;
			
			// Each using namespace is prefixed to the name; the first delegate found wins.
			for (int count = usings.Count, index = 0; index < count; index++) {
				CodeObjectModel::IUsingMember usingMember = usings[index];
				string partialTypeNames = usingMember.FullyQualifiedName + "." + partitialTypeName;

				resolvedDelegate =
					parserService.GetDelegate(compilationUnit.Project == null ? null : compilationUnit.Project.Name,
					                          partialTypeNames,
					                          isCaseSensitive);

				if (resolvedDelegate != null)
					return resolvedDelegate;
			}
			
			string anonyme = aliases[string.Empty].FullyQualifiedName;

			if (anonyme != null) {
				while (anonyme.Length > 0) {
					string partialTypeNames = anonyme + "." + partitialTypeName;

					resolvedDelegate =
						parserService.GetDelegate(compilationUnit.Project == null ? null : compilationUnit.Project.Name,
						                          partialTypeNames,
						                          isCaseSensitive);

					if (resolvedDelegate != null)
						return resolvedDelegate;

					int pointIndex = anonyme.LastIndexOf('.');

					if (pointIndex <= 0)
						break;

					anonyme = anonyme.Substring(0, pointIndex);
				}
			}

			for (int length = aliases.Count, index = 0; index < length; index++) {
				CodeObjectModel::IUsingMember alias = aliases[index];
				string key = alias.Key;
				string fullyQualifiedName = alias.FullyQualifiedName;

				if (key != null) {
					if (key.Length > 0) {
						string fullModuleName = GetPatternType(partitialTypeName,
						                                       fullyQualifiedName,
						                                       key,
						                                       isCaseSensitive);
						// The rewritten name goes straight to GetDelegate; unlike in SearchType,
						// it is not searched again through usings or other aliases.
						if (fullModuleName != null) {
							resolvedDelegate =
								parserService.GetDelegate(compilationUnit.Project == null ? null : compilationUnit.Project.Name,
								                          fullModuleName,
								                          isCaseSensitive);

							if (resolvedDelegate != null)
								return resolvedDelegate;
						}
					}
				}
			}
			return null;
		}
		
		/// <summary>
		/// Same order and rules as SearchDelegate, with GetEnum as the lookup.
		/// </summary>
		public CodeObjectModel::IClassBase SearchEnum(string partitialTypeName,
		                                              bool isCaseSensitive)
		{
			CodeObjectModel::IParserService resolverService = parserService;
			CodeObjectModel::IClassBase resolvedEnum =
				resolverService.GetEnum(compilationUnit.Project == null ? null : compilationUnit.Project.Name,
				                        partitialTypeName,
				                        isCaseSensitive);

			if (resolvedEnum != null)
				return resolvedEnum;

			for (int count = usings.Count, index = 0; index < count; index++) {
				CodeObjectModel::IUsingMember usingMember = usings[index];
				string partialTypeNames = usingMember.FullyQualifiedName + "." + partitialTypeName;

				resolvedEnum =
					parserService.GetEnum(compilationUnit.Project == null ? null : compilationUnit.Project.Name,
					                      partialTypeNames,
					                      isCaseSensitive);

				if (resolvedEnum != null)
					return resolvedEnum;
			}

			string anonyme = aliases[string.Empty].FullyQualifiedName;

			if (anonyme != null) {
				while (anonyme.Length > 0) {
					string partialTypeNames = anonyme + "." + partitialTypeName;

					resolvedEnum =
						parserService.GetEnum(compilationUnit.Project == null ? null : compilationUnit.Project.Name,
						                      partialTypeNames,
						                      isCaseSensitive);

					if (resolvedEnum != null)
						return resolvedEnum;

					int pointIndex = anonyme.LastIndexOf('.');

					if (pointIndex <= 0)
						break;

					anonyme = anonyme.Substring(0, pointIndex);
				}
			}

			for (int length = aliases.Count, index = 0; index < length; index++) {
				CodeObjectModel::IUsingMember alias = aliases[index];
				string key = alias.Key;
				string fullyQualifiedName = alias.FullyQualifiedName;
				
				if (key != null) {
					if (key.Length > 0) {
						string fullModuleName = GetPatternType(partitialTypeName,
						                                       fullyQualifiedName,
						                                       key,
						                                       isCaseSensitive);

						if (fullModuleName != null) {
							resolvedEnum =
								parserService.GetEnum(compilationUnit.Project == null ? null : compilationUnit.Project.Name,
								                      fullModuleName,
								                      isCaseSensitive);

							if (resolvedEnum != null)
								return resolvedEnum;
						}
					}
				}
			}
			return null;
		}
		
		/// <summary>
		/// Looks among the parser service's system classes. It tries the name as given and then the
		/// unit's GetFullTypeName result. After that it tries the usings, the empty-key alias walk
		/// and the alias rewrites, as SearchDelegate does.
		/// </summary>
		public CodeObjectModel::IClassBase SearchSystemType(string partitialTypeName, bool isCaseSensitive)
		{
			CodeObjectModel::IClassInterface systemType =
				parserService.GetSystemClass(partitialTypeName, isCaseSensitive);

			if (systemType != null)
				return systemType;

			// Unlike the other searches, this one reaches compilationUnit only after the first
			// lookup fails.
			string completeName = compilationUnit.GetFullTypeName(partitialTypeName);
			systemType =
				parserService.GetSystemClass(completeName, isCaseSensitive);

			if (systemType != null)
				return systemType;

			for (int length = usings.Count, index = 0; index < length; index++) {
				CodeObjectModel::IUsingMember member = usings[index];
				string systemTypeName = member.FullyQualifiedName + "." + partitialTypeName;
				systemType =
					parserService.GetSystemClass(systemTypeName,
					                             isCaseSensitive);

				if (systemType != null)
					return systemType;
			}

			string anonyme = aliases[string.Empty].FullyQualifiedName;

			if (anonyme != null) {
				while (anonyme.Length > 0) {
					string searchedSystemTypeName = anonyme + "." + partitialTypeName;
					systemType =
						parserService.GetSystemClass(searchedSystemTypeName,
						                             isCaseSensitive);

					if (systemType != null)
						return systemType;

					int pointIndex = anonyme.LastIndexOf('.');

					if (pointIndex <= 0)
						break;

					anonyme = anonyme.Substring(0, pointIndex);
				}
			}
			
			for (int length = aliases.Count, index = 0; index < length; index++) {
				CodeObjectModel::IUsingMember alias = aliases[index];
				string key = alias.Key;
				string fullyQualifiedName = alias.FullyQualifiedName;

				if (key != null) {
					if (key.Length > 0) {
						string fullModuleName = GetPatternType(partitialTypeName,
						                                       fullyQualifiedName,
						                                       key,
						                                       isCaseSensitive);

						if (fullModuleName != null) {
							systemType =
								parserService.GetSystemClass(fullModuleName,
								                             isCaseSensitive);

							if (systemType != null)
								return systemType;
						}
					}
				}
			}

			return null;
		}
		
		/// <summary>
		/// Unlike the other searches, this one does not stop at the first hit. It adds the matches
		/// of every namespace it finds (global namespace, each using, the empty-key alias namespace
		/// and each keyed alias) to one list. An empty list, not null, means nothing was found or
		/// the unit has no project.
		/// </summary>
		public CodeObjectModel::MethodCollection SearchExtensionMethod(string methodName,
		                                                    bool isCaseSensitive)
		{
			CodeObjectModel::MethodCollection list = new CodeObjectModel::MethodCollection();
			CodeObjectModel::IProject project = compilationUnit.Project;

			if (compilationUnit != null) {
				if (project != null) {
					CodeObjectModel::INamespace namespaceModel = null;
					// Fetched again from the service manager only to read GlobalNamespace; the
					// namespace lookups still use the field.
					CodeObjectModel::IParserService parserServiceLocal =
						(CodeObjectModel::IParserService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(CodeObjectModel::IParserService));
					
					namespaceModel =
						parserService.GetNamespace(parserServiceLocal.GlobalNamespace, project, isCaseSensitive);
					
					if (namespaceModel != null)
						list.AddRange(namespaceModel.SearchExtensionMethod(methodName, isCaseSensitive));

					int length, index;
					length = usings.Count;

					for (index = 0; index < length; index++) {
						CodeObjectModel::IUsingMember usingMember = usings[index];
						namespaceModel =
							parserService.GetNamespace(usingMember.FullyQualifiedName,
							                           project,
							                           isCaseSensitive);

						if (namespaceModel != null)
							list.AddRange(namespaceModel.SearchExtensionMethod(methodName, isCaseSensitive));
					}

					string anonyme = aliases[string.Empty].FullyQualifiedName;
					
					if (anonyme != null) {
						// The empty-key namespace is searched only when its name starts with the
						// global namespace name, and only as a whole, with no upward walk.
						if (anonyme.StartsWith(parserServiceLocal.GlobalNamespace)) {
							namespaceModel =
								parserService.GetNamespace(anonyme, project, isCaseSensitive);

							if (namespaceModel != null)
								list.AddRange(namespaceModel.SearchExtensionMethod(methodName,
								                                                   isCaseSensitive));
						}
					}

					int length2, index2;
					length2 = aliases.Count;

					for (index2 = 0; index2 < length2; index2++) {
						CodeObjectModel::IUsingMember alias = aliases[index2];
						string key = alias.Key;

						if (key != null) {
							if (key.Length > 0) {
								// Here the alias key itself, not its target name, is looked up as
								// a namespace.
								namespaceModel =
									parserService.GetNamespace(key, project, isCaseSensitive);

								if (namespaceModel != null)
									list.AddRange(namespaceModel.SearchExtensionMethod(methodName,
									                                                   isCaseSensitive));
							}
						}
					}
				}
			}
			return list;
		}
		
		/// <summary>
		/// Returns null for projects in any language other than Visual Basic. For Visual Basic it
		/// asks for a module member with the given name, in order, in the global namespace, each
		/// using namespace, the empty-key alias namespace and each keyed alias. The first one found
		/// is returned.
		/// </summary>
		public CodeObjectModel::IMember SearchModuleMember(string memberName, bool isCaseSensitive)
		{
			CodeObjectModel::IMember member = null;
			CodeObjectModel::IProject project = compilationUnit.Project;

			if (compilationUnit != null) {
				if (project != null) {
					if (project.Language == CodeObjectModel::ProjectLanguage.VisualBasic) {
						CodeObjectModel::INamespace namespaceModel = null;
						CodeObjectModel::IParserService parserServiceLocal =
							(CodeObjectModel::IParserService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(CodeObjectModel::IParserService));
						
						namespaceModel =
							parserService.GetNamespace(parserServiceLocal.GlobalNamespace,
							                           project,
							                           isCaseSensitive);

						if (namespaceModel != null) {
							member = namespaceModel.SearchModuleMember(memberName, isCaseSensitive);
							
							if (member != null)
								return member;
						}

						int length, index;
						length = usings.Count;

						for (index = 0; index < length; index++) {
							CodeObjectModel::IUsingMember usingMember = usings[index];
							namespaceModel =
								parserService.GetNamespace(usingMember.FullyQualifiedName,
								                           project,
								                           isCaseSensitive);

							if (namespaceModel != null) {
								member = namespaceModel.SearchModuleMember(memberName, isCaseSensitive);

								if (member != null)
									return member;
							}
						}

						// The empty-key namespace is tried as a whole only; there is no upward
						// walk here, and no global-namespace prefix check as in
						// SearchExtensionMethod.
						string anonyme = aliases[string.Empty].FullyQualifiedName;

						if (anonyme != null) {
							namespaceModel =
								parserService.GetNamespace(anonyme, project, isCaseSensitive);

							if (namespaceModel != null) {
								member = namespaceModel.SearchModuleMember(memberName, isCaseSensitive);

								if (member != null)
									return member;
							}
						}

						int length2, index2;
						length2 = aliases.Count;

						for (index2 = 0; index2 < length2; index2++) {
							CodeObjectModel::IUsingMember alias = aliases[index2];
							string key = alias.Key;

							if (key != null) {
								if (key.Length > 0) {
									// As in SearchExtensionMethod, the key rather than the target
									// names the namespace.
									namespaceModel =
										parserService.GetNamespace(key, project, isCaseSensitive);

									if (namespaceModel != null) {
										member =
											namespaceModel.SearchModuleMember(memberName,
											                                  isCaseSensitive);

										if (member != null)
											return member;
									}
								}
							}
						}
					}
				}
			}
			return member;
		}
		
		/// <summary>
		/// Same steps and Visual Basic restriction as SearchModuleMember, asking each namespace for
		/// a module type instead of a module member.
		/// </summary>
		public CodeObjectModel::IType SearchModuleType(string memberName, bool isCaseSensitive)
		{
			CodeObjectModel::IType member = null;
			CodeObjectModel::IProject project = compilationUnit.Project;

			if (compilationUnit != null) {
				if (project != null) {
					if (project.Language == CodeObjectModel::ProjectLanguage.VisualBasic) {
						CodeObjectModel::INamespace namespaceModel = null;
						CodeObjectModel::IParserService parserServiceLocal =
							(CodeObjectModel::IParserService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(CodeObjectModel::IParserService));

						namespaceModel =
							parserService.GetNamespace(parserServiceLocal.GlobalNamespace,
							                           project,
							                           isCaseSensitive);

						if (namespaceModel != null) {
							member = namespaceModel.SearchModuleType(memberName, isCaseSensitive);

							if (member != null)
								return member;
						}

						int length, index;
						length = usings.Count;
						
						for (index = 0; index < length; index++) {
							CodeObjectModel::IUsingMember usingMember = usings[index];
							namespaceModel =
								parserService.GetNamespace(usingMember.FullyQualifiedName,
								                           project,
								                           isCaseSensitive);

							if (namespaceModel != null) {
								member = namespaceModel.SearchModuleType(memberName, isCaseSensitive);

								if (member != null)
									return member;
							}
						}

						string anonyme = aliases[string.Empty].FullyQualifiedName;

						if (anonyme != null) {
							namespaceModel =
								parserService.GetNamespace(anonyme, project, isCaseSensitive);

							if (namespaceModel != null) {
								member = namespaceModel.SearchModuleType(memberName, isCaseSensitive);

								if (member != null)
									return member;
							}
						}

						int length2, index2;
						length2 = aliases.Count;

						for (index2 = 0; index2 < length2; index2++) {
							CodeObjectModel::IUsingMember alias = aliases[index2];
							string key = alias.Key;
							
							if (key != null) {
								if (key.Length > 0) {
									namespaceModel =
										parserService.GetNamespace(key, project, isCaseSensitive);

									if (namespaceModel != null) {
										member =
											namespaceModel.SearchModuleType(memberName,
											                                isCaseSensitive);

										if (member != null)
											return member;
									}
								}
							}
						}
					}
				}
			}
			return member;
		}

		/// <summary>
		/// Collects, in using order, the usings whose full name resolves to a type; usings that do
		/// not resolve are left out.
		/// </summary>
		public CodeObjectModel::ClassBaseCollection GetTypesFromImports()
		{
			CodeObjectModel::ClassBaseCollection table =
				new CodeObjectModel::ClassBaseCollection();
			int length, index;
			length = usings.Count;

			for (index = 0; index < length; index++) {
				CodeObjectModel::IUsingMember member = usings[index];
				CodeObjectModel::IParserService resolverService =
					parserService;
				// The project name comes from the unit that owns the using member, not from this
				// scope's unit. A missing unit or project gives a null name.
				CodeObjectModel::IClassBase resolvedClass =
					resolverService.ResolveTypeByName(member.Parent.Unit == null ? null : member.Parent.Unit.Project == null ? null : member.Parent.Unit.Project.Name,
					                                  member.FullyQualifiedName);

				if (resolvedClass != null)
					table.Add(resolvedClass);
			}
			return table;
		}
		
		/// <summary>
		/// Returns the first alias whose key equals name, or null. The comparison is ordinal and
		/// ignores case when isCaseSensitive is false. Aliases with a null key never match, and the
		/// empty key matches an empty name.
		/// </summary>
		public CodeObjectModel::IUsingMember SearchAlias(string name, bool isCaseSensitive)
		{
			for (int length = aliases.Count, index = 0; index < length; index++) {
				CodeObjectModel::IUsingMember alias = aliases[index];
				string key = alias.Key;

				if (key != null) {
					if (key.Length == name.Length) {
						if (String.Compare(name,
						                   key,
						                   isCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0) {
							return alias;
						}
					}
				}
			}
			return null;
		}
		
		/// <summary>
		/// Lists only the usings, not the aliases or identifiers.
		/// </summary>
		public override string ToString()
		{
			StringBuilder stringBuilder = new StringBuilder("[AbstractUsing: using list=");
			int length, index;
			length = usings.Count;

			for (index = 0; index < length; index++) {
				CodeObjectModel::IUsingMember member = usings[index];
				stringBuilder.Append(member.FullyQualifiedName);
				// Each using is followed by ", ", the last one too, so usings System and System.IO
				// give "[AbstractUsing: using list=System, System.IO, ]".
				stringBuilder.Append(", ");
			}

			stringBuilder.Append("]");
			return stringBuilder.ToString();
		}
		
		/// <summary>
		/// Passes PartialCleanup on to the three collections, skipping any that is null.
		/// </summary>
		public void PartialCleanup()
		{
			if (usings != null)
				usings.PartialCleanup();

			if (aliases != null)
				aliases.PartialCleanup();

			if (identifiers != null)
				identifiers.PartialCleanup();
		}

		/// <summary>
		/// Rewrites pattern through one alias that maps key onto name, or returns null when the
		/// alias does not apply. The comparisons here use the current culture, unlike the ordinal
		/// ones in SearchNamespace and SearchAlias.
		/// </summary>
		private string GetPatternType(string pattern,
		                              string name,
		                              string key,
		                              bool isCaseSensitive)
		{
			// Whole-name match. Key "L" with name "Sys.List" turns pattern "L" into "Sys.List".
			if (pattern.Length == key.Length) {
				if (String.Compare(pattern,
				                   key,
				                   isCaseSensitive ? StringComparison.CurrentCulture : StringComparison.CurrentCultureIgnoreCase) == 0) {
					// A target equal to the pattern, or one the pattern starts with, is refused
					// here and in the dotted case below.
					if (name.Length == pattern.Length) {
						if (String.Compare(name,
						                   pattern,
						                   isCaseSensitive ? StringComparison.CurrentCulture : StringComparison.CurrentCultureIgnoreCase) == 0) {
							return null;
						}
					}

					if (pattern.Length > name.Length) {
						if (pattern.StartsWith(name,
						                       isCaseSensitive ? StringComparison.CurrentCulture : StringComparison.CurrentCultureIgnoreCase)) {
							return null;
						}
					}

					return name;
				}
			}

			// Prefix match, where the key must be followed by a dot. Key "Col" with name
			// "Sys.Collections" turns "Col.List" into "Sys.Collections.List": the key is replaced
			// and the rest is kept.
			if (pattern.Length > key.Length) {
				if (pattern.StartsWith(key + ".",
				                       isCaseSensitive ? StringComparison.CurrentCulture : StringComparison.CurrentCultureIgnoreCase)) {
					if (name.Length == pattern.Length) {
						if (String.Compare(name,
						                   pattern,
						                   isCaseSensitive ? StringComparison.CurrentCulture : StringComparison.CurrentCultureIgnoreCase) == 0) {
							return null;
						}
					}

					if (pattern.Length > name.Length) {
						if (pattern.StartsWith(name,
						                       isCaseSensitive ? StringComparison.CurrentCulture : StringComparison.CurrentCultureIgnoreCase)) {
							return null;
						}
					}

					// Remove drops only the key, so the result keeps the dot and everything after
					// it.
					return name + pattern.Remove(0, key.Length);
				}
			}
			// Neither the whole name nor a dotted prefix matched the key.
			return null;
		}
		#endregion
	}
}
