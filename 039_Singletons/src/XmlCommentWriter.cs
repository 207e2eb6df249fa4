/*
 * Gathers XML documentation text for namespaces, types and members into a caller-owned dictionary
 * keyed by code object, filtered by solution settings for access levels and tag lists, for later
 * help-file output. Three sources feed it: parsed compilation units, whose comment regions are cut
 * from the file text loaded into a shared buffer; symbol objects reached through reflection-based
 * providers when the unit had compile errors and a code model service is available; and EnvDTE
 * code elements walked recursively. Entries are added only when absent, so the first source to
 * register an object keeps it, and an <exclude/> tag in a comment drops the object. The static
 * buffer, the lazily created virtual global namespace and the namespace-declaration map persist
 * between calls, so results of one call carry into the next. Separate helpers rebuild comment text
 * by stripping comment tokens, convert tags through pattern tables, and prune empty member entries
 * from a finished XML documentation file.
 */
using System;
using System.Xml;
using System.IO;
using System.Collections;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using TalreLio.CodeObjectModel.Reflection;
using EnvDTE;
using EnvDTE80;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;
using TalreLio.GhostDoc;
using TalreLio.Refactoring.Commands;
using TalreLio.Spelling.Services;

namespace Singletons
{
	/// <summary>
	/// Collects the XML documentation comments of source files for the help file generation.
	/// </summary>
	internal static class XmlCommentWriter
	{
		/// <summary>Global namespace variable.</summary>
		private static INamespace globalNamespace = null;
		/// <summary>Patterns used to convert see tags.</summary>
		private static readonly string[][] wordsStandAlone = new string[0][];
		/// <summary>Patterns used to convert inline tags.</summary>
		private static readonly string[][] removeWordsStandAlone = new string[0][];
		/// <summary>Matches the exclude tag.</summary>
		private static readonly Regex excludeRegex = new Regex("<\\s*exclude\\s*/>", RegexOptions.Compiled);
		/// <summary>Content of the current source file.</summary>
		private static readonly StringBuilder codeDocument = new StringBuilder(1048576);
		/// <summary>Namespace declarations whose comments are used for the namespaces.</summary>
		private static Dictionary<INamespace, INamespaceDeclaration> namespaceForComments = new Dictionary<INamespace, INamespaceDeclaration>();

		/// <summary>Global namespace object.</summary>
		private static INamespace GlobalNamespace
		{
			get
			{
				// Created on first use and cached in the static field; later calls return the same
				// virtual namespace, to which AddVirtualType keeps appending inner types.
				if (XmlCommentWriter.globalNamespace == null)
				{
					IParserService parser = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
					XmlCommentWriter.globalNamespace = parser.CreateVirtualNamespace(parser.GlobalNamespace);
				}
				
				return XmlCommentWriter.globalNamespace;
			}
		}

		#region contruction/destruction.
		
		/// <summary>Releases the remembered namespace declarations.</summary>
		internal static void ReleaseNamespaceDeclarations()
		{
			// Only the namespace-declaration map is cleared; the cached virtual global namespace
			// and the shared text buffer are left as they are.
			if (namespaceForComments != null)
			{
				namespaceForComments.Clear();
			}
		}
		#endregion

		#region comment regenerator methods.
		
		/// <summary>Adds the XML comment of the specified object and entries for its containers.</summary>
		internal static void CollectMemberComments(IDictionary<object, StringBuilder> commentsForCT,
			IDictionary<IType, ITypeDeclaration> typeForComments, ICompilationUnit compilUnitIn,
			CodeLanguage codeLanguage, object codeObj)
		{
			// Nothing is recorded without a compilation unit and an object; the unit is needed
			// because parsed comments are looked up through it.
			if (compilUnitIn != null)
			{
				if (codeObj != null)
				{
					// First the container entries are made sure to exist with empty builders: a
					// type gets its namespace, a type declaration gets the namespace of its type,
					// and a member gets both its declaring type and that type's namespace.
					if (codeObj is IType && ((IType)codeObj).Namespace != null)
					{
						if (!commentsForCT.ContainsKey(((IType)codeObj).Namespace))
						{
							commentsForCT.Add(((IType)codeObj).Namespace, new StringBuilder(0));
						}
					}
					else if (codeObj is ITypeDeclaration
						&& ((ITypeDeclaration)codeObj).Parent != null
						&& ((ITypeDeclaration)codeObj).Parent.Namespace != null)
					{
						if (!commentsForCT.ContainsKey(((ITypeDeclaration)codeObj).Parent.Namespace))
						{
							commentsForCT.Add(((ITypeDeclaration)codeObj).Parent.Namespace, new StringBuilder(0));
						}
					}
					else if (codeObj is IMember)
					{
						if (((IMember)codeObj).Parent != null)
						{
							if (!commentsForCT.ContainsKey(((IMember)codeObj).Parent))
							{
								commentsForCT.Add(((IMember)codeObj).Parent, new StringBuilder(0));
							}
							if (((IMember)codeObj).Parent.Namespace != null)
							{
								if (!commentsForCT.ContainsKey(((IMember)codeObj).Parent.Namespace))
								{
									commentsForCT.Add(((IMember)codeObj).Parent.Namespace, new StringBuilder(0));
								}
							}
						}
					}

					// For a type declaration of an enum, every enum member gets its own entry with
					// its regenerated comment, so the members appear even though only the
					// declaration was passed in.
					if (codeObj is ITypeDeclaration)
					{
						if (((ITypeDeclaration)codeObj).Parent is IEnum)
						{
							IEnum eParent = (IEnum)((ITypeDeclaration)codeObj).Parent;
							for (int idx = 0; idx < eParent.Members.Count; idx++)
							{
								if (!commentsForCT.ContainsKey(eParent.Members[idx]))
								{
									string comment = string.Empty;
									CommentCollection collec = compilUnitIn.GetXmlComment(eParent.Members[idx]);
									if (collec != null)
									{
										comment = RegenerateXmlComment(collec.GetText(), codeLanguage);
									}
									commentsForCT.Add(eParent.Members[idx], new StringBuilder(comment));
								}
							}
						}
					}

					// The same container work is repeated for symbol objects; an object counts as
					// a symbol only when the symbol assembly is loaded and its runtime type
					// derives from the symbol base type obtained by reflection.
					ICodeModelService codeModel = (ICodeModelService)ServiceManager.Services.GetService(typeof(ICodeModelService));
					Type t = codeObj.GetType();
					if (codeObj != null)
					{
						if (RoslynAssemblyProvider.GetAssembly() != null
							&& TypeTokenProvider.GetSymbolType() != null
							&& t.IsSubclassOf(TypeTokenProvider.GetSymbolType()))
						{
							// A type symbol only needs its containing namespace registered.
							if (codeModel.IsTypeSymbol(codeObj))
							{
								object namespaceSymbol = codeModel.GetContainingNamespace(codeObj);
								if (namespaceSymbol != null)
								{
									if (!commentsForCT.ContainsKey(namespaceSymbol))
									{
										commentsForCT.Add(namespaceSymbol, new StringBuilder(0));
									}
								}
							}
							else if (codeModel.IsMemberSymbol(codeObj))
							{
								// For a member symbol the containing-symbol property is followed
								// upward until a type or namespace symbol is reached, so a member
								// whose container is another member climbs through it to the
								// enclosing type.
								object container = TypeTokenProvider.GetContainingSymbolProperty().GetValue(codeObj, null);
								while (container != null && !codeModel.IsTypeSymbol(container) && !codeModel.IsNamespaceSymbol(container))
								{
									container = TypeTokenProvider.GetContainingSymbolProperty().GetValue(container, null);
								}
								if (container != null)
								{
									if (codeModel.IsTypeSymbol(container) || codeModel.IsNamespaceSymbol(container))
									{
										object namespaceSymbol = codeModel.GetContainingNamespace(container);
										if (namespaceSymbol != null)
										{
											if (!commentsForCT.ContainsKey(namespaceSymbol))
											{
												commentsForCT.Add(namespaceSymbol, new StringBuilder(0));
											}
										}
									}
								}
							}

							// When the object's runtime type is exactly the container symbol type,
							// each of its members gets an entry holding its documentation text; a
							// null or empty text becomes an empty builder.
							if (t == ContainerSymbolProvider.GetSymbolType())
							{
								IEnumerable members = ContainerSymbolProvider.GetMembersProperty().GetValue(codeObj, null) as IEnumerable;
								if (members != null)
								{
									foreach (object member in members)
									{
										if (!commentsForCT.ContainsKey(member))
										{
											string comment = codeModel.GetDocumentationText(member, codeLanguage);
											commentsForCT.Add(member, new StringBuilder(!string.IsNullOrEmpty(comment) ? comment : string.Empty));
										}
									}
								}
							}
							else if (t == EnumTypeSymbolProvider.GetSymbolType())
							{
								// For an enum type symbol the members are read from its container
								// rather than from the enum itself, and each member not yet
								// recorded gets its documentation text.
								object container = TypeTokenProvider.GetContainingSymbolProperty().GetValue(codeObj, null);
								if (container != null)
								{
									IEnumerable members = RuntimeHelper.GetMembersProperty().GetValue(container, null) as IEnumerable;
									if (members != null)
									{
										foreach (object member in members)
										{
											if (!commentsForCT.ContainsKey(member))
											{
												string comment = codeModel.GetDocumentationText(member, codeLanguage);
												commentsForCT.Add(member, new StringBuilder(!string.IsNullOrEmpty(comment) ? comment : string.Empty));
											}
										}
									}
								}
							}
						}
					}

					// The object's own entry comes last, so if a step above already registered it,
					// for instance as an enum member, the existing text is kept.
					if (!commentsForCT.ContainsKey(codeObj))
					{
						if (codeObj != null
							&& RoslynAssemblyProvider.GetAssembly() != null
							&& TypeTokenProvider.GetSymbolType() != null
							&& t.IsSubclassOf(TypeTokenProvider.GetSymbolType()))
						{
							// Symbols take their text from the code model and return here,
							// skipping the compilation-unit lookup that only understands parsed
							// objects.
							string symbolComment = codeModel.GetDocumentationText(codeObj, codeLanguage);
							commentsForCT.Add(codeObj, new StringBuilder(!string.IsNullOrEmpty(symbolComment) ? symbolComment : string.Empty));
							return;
						}
						string comment = string.Empty;
						// Parsed objects take the unit's XML comment for the object, stripped of
						// comment tokens; an object without a comment still gets an empty entry.
						CommentCollection collec = compilUnitIn.GetXmlComment(codeObj);
						if (collec != null)
						{
							comment = RegenerateXmlComment(collec.GetText(), codeLanguage);
						}
						commentsForCT.Add(codeObj, new StringBuilder(comment));
					}
				}
			}
		}
		
		/// <summary>Collects the XML comments of the specified compilation unit for the help file.</summary>
		internal static void WriteCompilationUnitComments(IDictionary<object, StringBuilder> commentsForCT,
			IDictionary<IType, ITypeDeclaration> typeForComments, IDictionary<string, object> typeIndex,
			ICompilationUnit compilUnitIn, CodeLanguage codeLanguage, bool helpFileWithSpecificTags)
		{
			// The tag setting read here decides below whether objects not yet registered may still
			// be added from their comments.
			SolutionPropertyService ps = (SolutionPropertyService)ServiceManager.Services.GetService(typeof(SolutionPropertyService));
			bool tagsAreEnabled = ps.GetProperty("HelpFileTagsEnabled", false);
			// The shared buffer is emptied and refilled with this unit's source text before
			// anything reads comment regions from it, including the tag check inside
			// CollectHelpFileObjects; running that step earlier would read the previous file's
			// text.
			codeDocument.Length = 0;
			FileUtilityService.GetProjectItemContent(compilUnitIn.ProjectFile, codeDocument);
			ICodeModelService codeModel = (ICodeModelService)ServiceManager.Services.GetService(typeof(ICodeModelService));
			// Registers every object that passes the visibility and tag settings, mostly with
			// empty builders that the comment loop below fills.
			CollectHelpFileObjects(commentsForCT, typeForComments, typeIndex, compilUnitIn, codeLanguage, helpFileWithSpecificTags);

			// Units with compile errors take the symbol path when a code model exists, the version
			// value is at least 15 and the symbol libraries are present; CollectHelpFileObjects
			// has then already stored the full documentation text, so only indenting and exclusion
			// remain.
			if (((ICompilationUnitBase)compilUnitIn).ErrorsDuringCompile
				&& codeModel != null
				&& TalreLio.Core.Constants.VersionAsInt >= 15
				&& CopyLibsHelper.CheckForRoslyn())
			{
				Dictionary<object, object> excluded = new Dictionary<object, object>();
				// Keys are copied first because entries are removed inside the loop, which would
				// break enumeration of the dictionary itself.
				List<object> keys = new List<object>(commentsForCT.Count);
				foreach (object key in commentsForCT.Keys)
				{
					keys.Add(key);
				}
				foreach (object key in keys)
				{
					if (!excluded.ContainsKey(key))
					{
						if (commentsForCT.ContainsKey(key))
						{
							StringBuilder sb = commentsForCT[key];
							// The exclude test uses the text taken before the two-space indent is
							// inserted; an excluded key is removed, every other key keeps its
							// indent and gets a trailing newline.
							string text = sb.ToString();
							sb.Insert(0, "  ");
							if (excludeRegex.IsMatch(text))
							{
								if (!excluded.ContainsKey(key))
								{
									excluded.Add(key, null);
								}
								commentsForCT.Remove(key);
							}
							else
							{
								sb.Append(Environment.NewLine);
							}
						}
					}
				}
				// The parsed-comment pass below is not reached on this path.
				return;
			}

			// Parsed path: each XML comment of the unit is credited to its owner object, with
			// redirects for type and namespace declarations, and appended to that owner's builder.
			CommentCollection XmlDocumentationCommentCollection = compilUnitIn.XmlComments;
			if (XmlDocumentationCommentCollection != null)
			{
				// Holds owners already removed because of <exclude/>, so later comments of the
				// same owner can't re-create the entry through the unregistered branch.
				IDictionary<object, object> parents = new Dictionary<object, object>();
				int count = XmlDocumentationCommentCollection.Count;
				for (int i = 0; i < count; i++)
				{
					IComment anInnerComment = XmlDocumentationCommentCollection[i];
					object anInherited = anInnerComment.Parent;
					if (anInherited != null)
					{
						// A comment on one declaration of a type spread over several declarations
						// is redirected to the declaration registered in typeForComments, so all
						// parts merge into one entry.
						if (anInherited is ITypeDeclaration)
						{
							//Get comments for general types.
							if (typeForComments.ContainsKey(((ITypeDeclaration)anInherited).Parent))
							{
								if (typeForComments[((ITypeDeclaration)anInherited).Parent] != anInherited)
								{
									anInherited = typeForComments[((ITypeDeclaration)anInherited).Parent];
								}
							}
						}
						// A namespace declaration's comment is credited to the namespace itself;
						// the flag passed to GetNamespace is true for every language except Visual
						// Basic.
						if (anInherited is INamespaceDeclaration)
						{
							//Get comments for general namespace.
							INamespace aiNamespace = ((INamespaceDeclaration)anInherited).GetNamespace(codeLanguage != CodeLanguage.VisualBasic);
							if (aiNamespace != null)
							{
								// Once a declaration has been chosen for a namespace, comments
								// from any other declaration of it are skipped; the choice
								// survives across units until ReleaseNamespaceDeclarations.
								if (namespaceForComments.ContainsKey(aiNamespace))
								{
									if (namespaceForComments[aiNamespace] != anInherited)
									{
										continue;
									}
								}
								if (commentsForCT.ContainsKey(aiNamespace))
								{
									if (!namespaceForComments.ContainsKey(aiNamespace))
									{
										// The declaration is remembered only when the namespace's
										// builder already holds text, so the first comment
										// appended to an empty builder does not settle the choice
										// yet.
										if (commentsForCT[aiNamespace].Length > 0)
										{
											namespaceForComments.Add(aiNamespace, (INamespaceDeclaration)anInherited);
										}
									}
								}
								anInherited = aiNamespace;
							}
						}

						if (!parents.ContainsKey(anInherited))
						{
							// Registered owners get a two-space indent, the regenerated comment
							// and a newline appended; several comments for one owner accumulate in
							// document order.
							if (commentsForCT.ContainsKey(anInherited))
							{
								StringBuilder sb = commentsForCT[anInherited];
								sb.Append("  ");
								string comment = RegenerateXmlComment(GetCommentText(codeDocument, anInnerComment), codeLanguage);
								// An <exclude/> tag drops the owner entirely, including text
								// appended by earlier comments and the indent added just before.
								if (excludeRegex.IsMatch(comment))
								{
									if (!parents.ContainsKey(anInherited))
									{
										parents.Add(anInherited, null);
									}
									commentsForCT.Remove(anInherited);
								}
								else
								{
									sb.Append(comment);
									sb.Append(Environment.NewLine);
								}
							}
							else if (!tagsAreEnabled)
							{
								// Without tag filtering, an owner not registered earlier is still
								// added when the visibility settings don't hide it; its builder
								// starts with a newline before the indent.
								if (!IsHiddenByVisibility(anInherited, helpFileWithSpecificTags))
								{
									StringBuilder sb = new StringBuilder(Environment.NewLine);
									sb.Append("  ");
									string comment = RegenerateXmlComment(GetCommentText(codeDocument, anInnerComment), codeLanguage);
									if (excludeRegex.IsMatch(comment))
									{
										if (!parents.ContainsKey(anInherited))
										{
											parents.Add(anInherited, null);
										}
										commentsForCT.Remove(anInherited);
									}
									else
									{
										sb.Append(comment);
										sb.Append(Environment.NewLine);
										commentsForCT.Add(anInherited, sb);
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>Collects the comments of the specified code element and of its children.</summary>
		internal static void WriteCodeElementComments(IDictionary<object, StringBuilder> commentsForCT, EnvDTE.CodeElement codeElement,
			CodeLanguage codeLanguage, bool parseForPrivates)
		{
			// Null elements and elements hidden by tag or visibility settings end the walk, so
			// their children are never visited either.
			if (codeElement == null)
			{
				return;
			}
			EnvDTE.CodeElements children = null;
			if (IsHiddenCodeElement(codeElement, parseForPrivates))
			{
				return;
			}
			// A namespace makes no entry of its own here; its members are walked, and its comment
			// is added when a type inside it is registered.
			EnvDTE.CodeNamespace codeNamespace = codeElement as EnvDTE.CodeNamespace;
			if (codeNamespace != null)
			{
				children = codeNamespace.Members;
			}

			EnvDTE80.CodeClass2 classObject = codeElement as EnvDTE80.CodeClass2;
			// Types whose info location is external are neither registered nor walked.
			if (classObject != null && classObject.InfoLocation != EnvDTE.vsCMInfoLocation.vsCMInfoLocationExternal)
			{
				if (!commentsForCT.ContainsKey(classObject))
				{
					// Reading Namespace can throw for some elements; the exception is ignored and
					// the variable keeps its previous value.
					try
					{
						codeNamespace = classObject.Namespace;
					}
					catch (Exception)
					{
					}
					if (codeNamespace == null)
					{
						string className = classObject.FullName;
						// Generic arguments are cut from the name before the virtual type is made,
						// e.g. "Box<T>" becomes "Box"; a '<' at position 0 leaves the name
						// unchanged.
						if (className.IndexOf('<') > 0)
						{
							className = className.Substring(0, className.IndexOf('<'));
						}
						AddVirtualType(commentsForCT, className);
					}
					else
					{
						AddNamespaceComment(commentsForCT, codeNamespace);
					}
					// The lambda defers reading DocComment so that a failure while reading it is
					// caught inside AddDocComment.
					AddDocComment(commentsForCT, classObject, () => classObject.DocComment);
				}
				// Members are walked even when the class itself was registered earlier; their own
				// ContainsKey checks keep them from being added twice.
				children = classObject.Members;
			}

			EnvDTE80.CodeInterface2 iObject = codeElement as EnvDTE80.CodeInterface2;
			if (iObject != null && iObject.InfoLocation != EnvDTE.vsCMInfoLocation.vsCMInfoLocationExternal)
			{
				if (!commentsForCT.ContainsKey(iObject))
				{
					try
					{
						codeNamespace = iObject.Namespace;
					}
					catch (Exception)
					{
					}
					if (codeNamespace == null)
					{
						AddVirtualType(commentsForCT, iObject.FullName);
					}
					else
					{
						AddNamespaceComment(commentsForCT, codeNamespace);
					}
					AddDocComment(commentsForCT, iObject, () => iObject.DocComment);
				}
				children = iObject.Members;
			}

			EnvDTE80.CodeStruct2 structObject = codeElement as EnvDTE80.CodeStruct2;
			if (structObject != null && structObject.InfoLocation != EnvDTE.vsCMInfoLocation.vsCMInfoLocationExternal)
			{
				if (!commentsForCT.ContainsKey(structObject))
				{
					try
					{
						codeNamespace = structObject.Namespace;
					}
					catch (Exception)
					{
					}
					if (codeNamespace == null)
					{
						AddVirtualType(commentsForCT, structObject.FullName);
					}
					else
					{
						AddNamespaceComment(commentsForCT, codeNamespace);
					}
					AddDocComment(commentsForCT, structObject, () => structObject.DocComment);
				}
				children = structObject.Members;
			}

			// Delegates have no members, so children stays unset and the walk ends with the
			// delegate.
			EnvDTE80.CodeDelegate2 delegateObject = codeElement as EnvDTE80.CodeDelegate2;
			if (delegateObject != null && delegateObject.InfoLocation != EnvDTE.vsCMInfoLocation.vsCMInfoLocationExternal)
			{
				if (!commentsForCT.ContainsKey(delegateObject))
				{
					try
					{
						codeNamespace = delegateObject.Namespace;
					}
					catch (Exception)
					{
					}
					if (codeNamespace == null)
					{
						AddVirtualType(commentsForCT, delegateObject.FullName);
					}
					else
					{
						AddNamespaceComment(commentsForCT, codeNamespace);
					}
					AddDocComment(commentsForCT, delegateObject, () => delegateObject.DocComment);
				}
			}

			EnvDTE.CodeEnum enumObject = codeElement as EnvDTE.CodeEnum;
			if (enumObject != null && enumObject.InfoLocation != EnvDTE.vsCMInfoLocation.vsCMInfoLocationExternal)
			{
				if (!commentsForCT.ContainsKey(enumObject))
				{
					try
					{
						codeNamespace = enumObject.Namespace;
					}
					catch (Exception)
					{
					}
					if (codeNamespace == null)
					{
						AddVirtualType(commentsForCT, enumObject.FullName);
					}
					else
					{
						AddNamespaceComment(commentsForCT, codeNamespace);
					}
					AddDocComment(commentsForCT, enumObject, () => enumObject.DocComment);
				}
				children = enumObject.Members;
			}

			// Children go to the dispatcher, which comes back here for nested namespaces and
			// types.
			if (children != null)
			{
				WriteCodeElementsComments(commentsForCT, children, codeLanguage, parseForPrivates);
			}
		}

		/// <summary>Collects the comments of the specified code elements.</summary>
		internal static void WriteCodeElementsComments(IDictionary<object, StringBuilder> commentsForCT, EnvDTE.CodeElements codeElements,
			CodeLanguage codeLanguage, bool parseForPrivates)
		{
			if (codeElements != null)
			{
				// The type tests pick an overload: properties, events, variables and functions go
				// to the typed private overloads, namespaces and type kinds to the general method,
				// and any other element kind is ignored.
				foreach (EnvDTE.CodeElement element in codeElements)
				{
					if (element is EnvDTE.CodeNamespace)
					{
						WriteCodeElementComments(commentsForCT, element, codeLanguage, parseForPrivates);
					}
					else if (element is EnvDTE.CodeProperty)
					{
						// The cast selects the CodeProperty overload at compile time; the general
						// method would match none of its kinds for a property and record nothing.
						WriteCodeElementComments(commentsForCT, (EnvDTE.CodeProperty)element, codeLanguage, parseForPrivates);
					}
					else if (element is EnvDTE80.CodeEvent)
					{
						WriteCodeElementComments(commentsForCT, (EnvDTE80.CodeEvent)element, codeLanguage, parseForPrivates);
					}
					else if (element is EnvDTE80.CodeVariable2)
					{
						WriteCodeElementComments(commentsForCT, (EnvDTE80.CodeVariable2)element, codeLanguage, parseForPrivates);
					}
					else if (element is EnvDTE80.CodeFunction2)
					{
						WriteCodeElementComments(commentsForCT, (EnvDTE80.CodeFunction2)element, codeLanguage, parseForPrivates);
					}
					else if (element is EnvDTE80.CodeClass2
						|| element is EnvDTE80.CodeInterface2
						|| element is EnvDTE80.CodeStruct2
						|| element is EnvDTE80.CodeDelegate2
						|| element is EnvDTE.CodeEnum)
					{
						WriteCodeElementComments(commentsForCT, element, codeLanguage, parseForPrivates);
					}
				}
			}
		}

		/// <summary>
		/// Records a property's doc comment unless the property is external, hidden, not under a
		/// documentable parent, already recorded or marked &lt;exclude/&gt;.
		/// </summary>
		private static void WriteCodeElementComments(IDictionary<object, StringBuilder> commentsForCT, EnvDTE.CodeProperty propObject,
			CodeLanguage codeLanguage, bool parseForPrivates)
		{
			if (propObject.InfoLocation == EnvDTE.vsCMInfoLocation.vsCMInfoLocationExternal)
			{
				return;
			}
			if (IsHiddenCodeElement(propObject, parseForPrivates))
			{
				return;
			}
			// The outer catch also covers failures in IsDocumentableParent and in the exclude
			// test, so any error leaves the property unrecorded.
			try
			{
				if (CodeModelHelper.IsDocumentableParent(propObject.Parent))
				{
					if (!commentsForCT.ContainsKey(propObject))
					{
						try
						{
							string comment = StripDocTags(propObject.DocComment);
							if (!excludeRegex.IsMatch(comment))
							{
								commentsForCT.Add(propObject, new StringBuilder(comment));
							}
						}
						catch (COMException)
						{
						}
					}
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Same rule as for properties, but only COM errors raised while reading the comment are
		/// caught here.
		/// </summary>
		private static void WriteCodeElementComments(IDictionary<object, StringBuilder> commentsForCT, EnvDTE80.CodeEvent eventObject,
			CodeLanguage codeLanguage, bool parseForPrivates)
		{
			if (eventObject.InfoLocation == EnvDTE.vsCMInfoLocation.vsCMInfoLocationExternal)
			{
				return;
			}
			if (IsHiddenCodeElement(eventObject, parseForPrivates))
			{
				return;
			}
			if (CodeModelHelper.IsDocumentableParent(eventObject.Parent))
			{
				if (!commentsForCT.ContainsKey(eventObject))
				{
					try
					{
						string comment = StripDocTags(eventObject.DocComment);
						if (!excludeRegex.IsMatch(comment))
						{
							commentsForCT.Add(eventObject, new StringBuilder(comment));
						}
					}
					catch (COMException)
					{
					}
				}
			}
		}

		/// <summary>
		/// Functions follow the same steps as events.
		/// </summary>
		private static void WriteCodeElementComments(IDictionary<object, StringBuilder> commentsForCT, EnvDTE80.CodeFunction2 funcObject,
			CodeLanguage codeLanguage, bool parseForPrivates)
		{
			if (funcObject.InfoLocation == EnvDTE.vsCMInfoLocation.vsCMInfoLocationExternal)
			{
				return;
			}
			if (IsHiddenCodeElement(funcObject, parseForPrivates))
			{
				return;
			}
			if (CodeModelHelper.IsDocumentableParent(funcObject.Parent))
			{
				if (!commentsForCT.ContainsKey(funcObject))
				{
					try
					{
						string comment = StripDocTags(funcObject.DocComment);
						if (!excludeRegex.IsMatch(comment))
						{
							commentsForCT.Add(funcObject, new StringBuilder(comment));
						}
					}
					catch (COMException)
					{
					}
				}
			}
		}

		/// <summary>
		/// Variables follow the same steps as events.
		/// </summary>
		private static void WriteCodeElementComments(IDictionary<object, StringBuilder> commentsForCT, EnvDTE80.CodeVariable2 varObject,
			CodeLanguage codeLanguage, bool parseForPrivates)
		{
			if (varObject.InfoLocation == EnvDTE.vsCMInfoLocation.vsCMInfoLocationExternal)
			{
				return;
			}
			if (IsHiddenCodeElement(varObject, parseForPrivates))
			{
				return;
			}
			if (CodeModelHelper.IsDocumentableParent(varObject.Parent))
			{
				if (!commentsForCT.ContainsKey(varObject))
				{
					try
					{
						string comment = StripDocTags(varObject.DocComment);
						if (!excludeRegex.IsMatch(comment))
						{
							commentsForCT.Add(varObject, new StringBuilder(comment));
						}
					}
					catch (COMException)
					{
					}
				}
			}
		}

		/// <summary>Registers a virtual type of the global namespace for a code element without namespace.</summary>
		private static void AddVirtualType(IDictionary<object, StringBuilder> commentsForCT, string typeName)
		{
			// The global namespace entry is created empty on first use so that the virtual types
			// added to it appear under it.
			if (!commentsForCT.ContainsKey(GlobalNamespace))
			{
				commentsForCT.Add(GlobalNamespace, new StringBuilder(0));
			}
			IParserService parser = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
			// Each call appends a new virtual type to the cached namespace; no check is made for a
			// name already present.
			GlobalNamespace.InnerTypes.Add(parser.CreateVirtualType(typeName));
		}

		/// <summary>Adds the documentation comment of the specified namespace.</summary>
		private static void AddNamespaceComment(IDictionary<object, StringBuilder> commentsForCT, EnvDTE.CodeNamespace codeNamespace)
		{
			// The check keeps the Add inside AddDocComment from failing on a namespace recorded
			// earlier for another type.
			if (!commentsForCT.ContainsKey(codeNamespace))
			{
				AddDocComment(commentsForCT, codeNamespace, () => codeNamespace.DocComment);
			}
		}

		/// <summary>Adds a documentation comment unless it contains the exclude tag.</summary>
		private static void AddDocComment(IDictionary<object, StringBuilder> commentsForCT, object key, Func<string> docComment)
		{
			try
			{
				// A null doc comment passes StripDocTags as null and makes the regex test throw,
				// which the catch turns into no entry; an existing key makes Add throw and is
				// ignored the same way.
				string comment = StripDocTags(docComment());
				if (!excludeRegex.IsMatch(comment))
				{
					commentsForCT.Add(key, new StringBuilder(comment));
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>Checks if the specified object is hidden by the visibility settings of the help file.</summary>
		internal static bool IsHiddenByVisibility(object codeObj, bool parsePrivates)
		{
            // The four settings default to documenting publics only; with defaults an internal
            // member is hidden and a public one is not.
            SolutionPropertyService ps = (SolutionPropertyService)ServiceManager.Services.GetService(typeof(SolutionPropertyService));
            bool parsePublics = ps.GetProperty("HelpFileDocumentPublics", true);
            bool parseInternals = ps.GetProperty("HelpFileDocumentInternals", false);
            bool parseProtected = ps.GetProperty("HelpFileDocumentProtected", false);
            bool parsePrivate = ps.GetProperty("HelpFileDocumentPrivates", false);

            // The caller's flag overrides all four settings, and the test below then reports
            // nothing as hidden.
            if (parsePrivates)
            {
                bool b = true;
                parsePrivate = b;
                parseProtected = b;
                parseInternals = b;
                parsePublics = b;
            }

            if (parsePublics && parseInternals && parseProtected && parsePrivate)
            {
                return false;
            }

			// Parsed objects carry modifiers themselves or, for a type declaration, through their
			// type.
			IDecoration decoration = codeObj as IDecoration;
			if (decoration == null && codeObj is ITypeDeclaration)
			{
				decoration = ((ITypeDeclaration)codeObj).Parent as IDecoration;
			}

			if (decoration != null)
			{
				MemberModifiers modifiers = decoration.Modifiers;

				IType parent = null;
				if (decoration is IMember)
				{
					parent = ((IMember)decoration).Parent;
				}
				else if (decoration is IType)
				{
					parent = ((IType)decoration).Parent;
				}
				// Modifiers are folded with those of each enclosing type, innermost first, through
				// ResolveModifier, so a member's result depends on its outer types too.
				while (parent != null)
				{
					modifiers = AbstractSearchTypeCommand.ResolveModifier(((IDecoration)parent).Modifiers, modifiers);
					parent = parent.Parent;
				}

                // Checks run in a fixed order and the first hit wins; e.g. protected internal with
                // internals off and protected on fails the combined test but is then hidden by the
                // internal test.
                if (!parsePublics && ((modifiers & MemberModifiers.Public) == MemberModifiers.Public))
				{
					return true;
				}
				else if (!parseInternals && !parseProtected
					&& ((modifiers & (MemberModifiers.Internal | MemberModifiers.Protected)) == (MemberModifiers.Internal | MemberModifiers.Protected)))
				{
					return true;
				}
				else if (!parseInternals && ((modifiers & MemberModifiers.Internal) == MemberModifiers.Internal))
				{
					return true;
				}
				else if (!parseProtected && ((modifiers & MemberModifiers.Protected) == MemberModifiers.Protected))
				{
					return true;
				}
				else if (!parsePrivate && ((modifiers & MemberModifiers.Private) == MemberModifiers.Private))
				{
					return true;
				}

				return false;
			}

			// Other objects are treated as EnvDTE code elements; each kind supplies its access
			// value and is hidden outright when its file is not part of a loaded project.
			EnvDTE.vsCMAccess access = EnvDTE.vsCMAccess.vsCMAccessDefault;
			EnvDTE80.CodeClass2 classObject = codeObj as EnvDTE80.CodeClass2;
			if (classObject != null)
			{
				access = classObject.Access;
				if (!CheckExactProject(classObject.ProjectItem))
				{
					return true;
				}
			}
			else
			{
				EnvDTE80.CodeInterface2 iObject = codeObj as EnvDTE80.CodeInterface2;
				if (iObject != null)
				{
					access = iObject.Access;
					if (!CheckExactProject(iObject.ProjectItem))
					{
						return true;
					}
				}
				else
				{
					EnvDTE80.CodeStruct2 structObject = codeObj as EnvDTE80.CodeStruct2;
					if (structObject != null)
					{
						access = structObject.Access;
						if (!CheckExactProject(structObject.ProjectItem))
						{
							return true;
						}
					}
					else
					{
						EnvDTE80.CodeDelegate2 delegateObject = codeObj as EnvDTE80.CodeDelegate2;
						if (delegateObject != null)
						{
							access = delegateObject.Access;
							if (!CheckExactProject(delegateObject.ProjectItem))
							{
								return true;
							}
						}
						else
						{
							EnvDTE.CodeProperty propObject = codeObj as EnvDTE.CodeProperty;
							if (propObject != null)
							{
								access = propObject.Access;
								if (!CheckExactProject(propObject.ProjectItem))
								{
									return true;
								}
							}
							else
							{
								EnvDTE80.CodeEvent eventObject = codeObj as EnvDTE80.CodeEvent;
								if (eventObject != null)
								{
									access = eventObject.Access;
									if (!CheckExactProject(eventObject.ProjectItem))
									{
										return true;
									}
								}
								else
								{
									EnvDTE80.CodeVariable2 varObject = codeObj as EnvDTE80.CodeVariable2;
									if (varObject != null)
									{
										access = varObject.Access;
										if (!CheckExactProject(varObject.ProjectItem))
										{
											return true;
										}
									}
									else
									{
										EnvDTE80.CodeFunction2 funcObject = codeObj as EnvDTE80.CodeFunction2;
										if (funcObject != null)
										{
											access = funcObject.Access;
											if (!CheckExactProject(funcObject.ProjectItem))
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

			// Default access, which also covers objects of none of these kinds, never hides;
			// assembly-or-family counts as internal and project-or-protected as protected.
			if (access != EnvDTE.vsCMAccess.vsCMAccessDefault)
			{
				if (!parsePublics && (access == EnvDTE.vsCMAccess.vsCMAccessPublic))
				{
					return true;
				}
				else if (!parseInternals && (access == EnvDTE.vsCMAccess.vsCMAccessProject || 
					access == EnvDTE.vsCMAccess.vsCMAccessAssemblyOrFamily))
				{
					return true;
				}
				else if (!parseProtected && (access == EnvDTE.vsCMAccess.vsCMAccessProtected || 
					access == EnvDTE.vsCMAccess.vsCMAccessProjectOrProtected))
				{
					return true;
				}
				else if (!parsePrivate && (access == EnvDTE.vsCMAccess.vsCMAccessPrivate))
				{
					return true;
				}
			}

			return false;

		}

		/// <summary>Checks if the specified code element is hidden by the tag or visibility settings of the help file.</summary>
		internal static bool IsHiddenCodeElement(object codeObj, bool parseForPrivates)
		{
			SolutionPropertyService ps = (SolutionPropertyService)ServiceManager.Services.GetService(typeof(SolutionPropertyService));
			bool isPublicDocumented = ps.GetProperty("HelpFileDocumentPublics", true);
			bool isInternalDocumented = ps.GetProperty("HelpFileDocumentInternals", false);
			bool isProtectedDocumented = ps.GetProperty("HelpFileDocumentProtected", false);
			bool isPrivateDocumented = ps.GetProperty("HelpFileDocumentPrivates", false);

			// With tag filtering on, a tag in the element's own comment shows it regardless of
			// access, no tag on it or any ancestor hides it, and a tag only on an ancestor leaves
			// the decision to the access checks below; namespaces are exempt.
			if (ps.GetProperty("HelpFileTagsEnabled", false))
			{
				string tagList = ps.GetProperty("HelpFileTagList", string.Empty);
				if (tagList != null)
				{
					if (tagList.Length > 0 && !(codeObj is EnvDTE.CodeNamespace))
					{
						int hasTags = 0;
						// hasTags becomes 1 only for a match in the element's own comment, because
						// ancestor checks report through a separate variable.
						if (CheckCommentElements(codeObj, tagList, ref hasTags))
						{
							if (hasTags == 1)
							{
								return false;
							}
						}
						else
						{
							return true;
						}
					}
				}
			}

			// From here the same override and access rules as in IsHiddenByVisibility apply to the
			// element's access value.
			if (parseForPrivates)
			{
				bool b = true;
				isPrivateDocumented = b;
				isProtectedDocumented = b;
				isInternalDocumented = b;
				isPublicDocumented = b;
			}

			if (isPublicDocumented && isInternalDocumented && isProtectedDocumented && isPrivateDocumented)
			{
				return false;
			}

			EnvDTE.vsCMAccess access = EnvDTE.vsCMAccess.vsCMAccessDefault;
			EnvDTE80.CodeClass2 classObject = codeObj as EnvDTE80.CodeClass2;
			if (classObject != null)
			{
				access = classObject.Access;
				if (!CheckExactProject(classObject.ProjectItem))
				{
					return true;
				}
			}
			else
			{
				EnvDTE80.CodeInterface2 iObject = codeObj as EnvDTE80.CodeInterface2;
				if (iObject != null)
				{
					access = iObject.Access;
					if (!CheckExactProject(iObject.ProjectItem))
					{
						return true;
					}
				}
				else
				{
					EnvDTE80.CodeStruct2 structObject = codeObj as EnvDTE80.CodeStruct2;
					if (structObject != null)
					{
						access = structObject.Access;
						if (!CheckExactProject(structObject.ProjectItem))
						{
							return true;
						}
					}
					else
					{
						EnvDTE80.CodeDelegate2 delegateObject = codeObj as EnvDTE80.CodeDelegate2;
						if (delegateObject != null)
						{
							access = delegateObject.Access;
							if (!CheckExactProject(delegateObject.ProjectItem))
							{
								return true;
							}
						}
						else
						{
							EnvDTE.CodeProperty propObject = codeObj as EnvDTE.CodeProperty;
							if (propObject != null)
							{
								access = propObject.Access;
								if (!CheckExactProject(propObject.ProjectItem))
								{
									return true;
								}
							}
							else
							{
								EnvDTE80.CodeEvent eventObject = codeObj as EnvDTE80.CodeEvent;
								if (eventObject != null)
								{
									access = eventObject.Access;
									if (!CheckExactProject(eventObject.ProjectItem))
									{
										return true;
									}
								}
								else
								{
									EnvDTE80.CodeVariable2 varObject = codeObj as EnvDTE80.CodeVariable2;
									if (varObject != null)
									{
										access = varObject.Access;
										if (!CheckExactProject(varObject.ProjectItem))
										{
											return true;
										}
									}
									else
									{
										EnvDTE80.CodeFunction2 funcObject = codeObj as EnvDTE80.CodeFunction2;
										if (funcObject != null)
										{
											access = funcObject.Access;
											if (!CheckExactProject(funcObject.ProjectItem))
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

			if (access != EnvDTE.vsCMAccess.vsCMAccessDefault)
			{
				if (!isPublicDocumented && (access == EnvDTE.vsCMAccess.vsCMAccessPublic))
				{
					return true;
				}
				else if (!isInternalDocumented && (access == EnvDTE.vsCMAccess.vsCMAccessProject ||
					access == EnvDTE.vsCMAccess.vsCMAccessAssemblyOrFamily))
				{
					return true;
				}
				else if (!isProtectedDocumented && (access == EnvDTE.vsCMAccess.vsCMAccessProtected ||
					access == EnvDTE.vsCMAccess.vsCMAccessProjectOrProtected))
				{
					return true;
				}
				else if (!isPrivateDocumented && (access == EnvDTE.vsCMAccess.vsCMAccessPrivate))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>Checks if the file of the specified project item belongs to a loaded project.</summary>
		/// <param name="anItem">The an item.</param>	
		/// <returns>A bool</returns>	
		private static bool CheckExactProject(EnvDTE.ProjectItem anItem)
		{
			// A null item or an item without a file path is treated as belonging, so only a path
			// the project service can't match hides the element.
			if (anItem != null)
			{
				string path = FileUtilityService.GetProjectItemFilePath(anItem);
				if (!string.IsNullOrEmpty(path))
				{
					IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(typeof(IProjectService));
                    var psaFiles = projectService.GetProjectFilesByFileName(path);
					if(psaFiles != null)
					{
                        // A non-empty list of project files with this file name means the file is
                        // part of a loaded project.
                        return psaFiles.Count > 0;
					}
                    return false;
				}
			}
			return true;
		}

		/// <summary>Finds the objects of the compilation unit whose comments contain one of the specified tags.</summary>
		private static void CheckCommentElements(ICompilationUnit compilUnit, IDictionary<object, int> hasTagList, string tagList,
			CodeLanguage codeLanguage)
		{
			// Tags are separated by semicolons or commas and empty pieces dropped, e.g.
			// "api;;beta, x" gives "api", "beta" and " x"; spaces are trimmed later when tags are
			// compared.
			string[] tagArray = tagList.Split(new char[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries);
			if (tagArray != null)
			{
				if (tagArray.Length != 0)
				{
					// Maps each owner to all comments attached to it, so an owner with several
					// comment blocks is checked on their combined text.
					IDictionary<object, CommentCollection> parents = new Dictionary<object, CommentCollection>();
					ICodeModelService codeModel = (ICodeModelService)ServiceManager.Services.GetService(typeof(ICodeModelService));
					// Same symbol-path condition as in WriteCompilationUnitComments; symbols
					// without documentation never enter the map and so get no entry in hasTagList.
					if (((ICompilationUnitBase)compilUnit).ErrorsDuringCompile
						&& codeModel != null
						&& TalreLio.Core.Constants.VersionAsInt >= 15
						&& CopyLibsHelper.CheckForRoslyn())
					{
						IParserService parser = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
						object compilation;
						List<object> symbols = codeModel.GetSymbols(compilUnit.ProjectFile, out compilation);
						if (symbols == null)
						{
							return;
						}
						foreach (object symbol in symbols)
						{
							IRegion region;
							string comment = codeModel.GetDocumentation(symbol, codeLanguage, false, out region);
							if (!string.IsNullOrEmpty(comment))
							{
								if (!parents.ContainsKey(symbol))
								{
									CommentCollection commentCollection = new CommentCollection();
									// Each symbol's documentation is wrapped in a comment object
									// with its region, so the shared check below treats both paths
									// alike.
									commentCollection.Add(parser.CreateComment(compilUnit, symbol, comment, region));
									parents.Add(symbol, commentCollection);
								}
								else
								{
									parents[symbol].Add(parser.CreateComment(compilUnit, symbol, comment, region));
								}
							}
						}
					}
					else
					{
						CommentCollection XmlDocumentationCommentCollection = compilUnit.XmlComments;
						if (XmlDocumentationCommentCollection != null)
						{
							int count = XmlDocumentationCommentCollection.Count;
							for (int i = 0; i < count; i++)
							{
								IComment anInnerComment = XmlDocumentationCommentCollection[i];
								object anInherited = anInnerComment.Parent;
								if (anInherited != null)
								{
									// Comments on a type declaration are filed under the type, so
									// all declarations of one type share one entry.
									if (anInherited is ITypeDeclaration)
									{
										anInherited = ((ITypeDeclaration)anInherited).Parent;
									}
									if (!parents.ContainsKey(anInherited))
									{
										CommentCollection commentCollection = new CommentCollection();
										commentCollection.Add(anInnerComment);
										parents.Add(anInherited, commentCollection);
									}
									else
									{
										parents[anInherited].Add(anInnerComment);
									}
								}
							}
						}
					}
					// Every owner whose own or inherited comment has a listed tag is added with 1
					// for its own match or 0 for a match found only on an ancestor; owners without
					// any match stay out.
					foreach (KeyValuePair<object, CommentCollection> entry in parents)
					{
						int hasTag = 0;
						if (CheckCommentElements(parents, entry.Key, entry.Value, tagArray, codeLanguage, ref hasTag))
						{
							hasTagList.Add(entry.Key, hasTag);
						}
					}
				}
			}
		}

		/// <summary>Checks if the documentation comment of the code element or of its parents contains one of the specified tags.</summary>
		private static bool CheckCommentElements(object codeObject, string tagList, ref int hasTags)
		{
			// Only EnvDTE code elements are checked; anything else, including a null parent
			// reached by recursion, counts as untagged.
			if (codeObject != null)
			{
				if (codeObject is EnvDTE.CodeElement)
				{
					string[] tagArray = tagList.Split(new char[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries);
					if (tagArray != null)
					{
						if (tagArray.Length > 0)
						{
							// Any exception while reading comments or parents counts as no tag.
							try
							{
								// DocComment is read by property name, so one call serves every
								// element kind.
								string docComment = ReflectionUtility.GetProperty("DocComment", codeObject) as string;
								if (docComment != null)
								{
									if (CheckTagsExist(docComment, tagArray))
									{
										hasTags = 1;
										return true;
									}
								}

								// Ancestors are checked with a throwaway counter, so a tag found
								// only on a parent returns true while the caller's hasTags stays
								// 0.
								int micho = 0;
								if (codeObject is EnvDTE.CodeProperty)
								{
									return CheckCommentElements(((EnvDTE.CodeProperty)codeObject).Parent, tagList, ref micho);
								}
								else if (codeObject is EnvDTE80.CodeVariable2)
								{
									return CheckCommentElements(((EnvDTE80.CodeVariable2)codeObject).Parent, tagList, ref micho);
								}
								else if (codeObject is EnvDTE80.CodeEvent)
								{
									return CheckCommentElements(((EnvDTE80.CodeEvent)codeObject).Parent, tagList, ref micho);
								}
								else if (codeObject is EnvDTE.CodeFunction)
								{
									return CheckCommentElements(((EnvDTE.CodeFunction)codeObject).Parent, tagList, ref micho);
								}
								else if (codeObject is EnvDTE.CodeClass)
								{
									return CheckCommentElements(((EnvDTE.CodeClass)codeObject).Parent, tagList, ref micho);
								}
								else if (codeObject is EnvDTE.CodeInterface)
								{
									return CheckCommentElements(((EnvDTE.CodeInterface)codeObject).Parent, tagList, ref micho);
								}
								else if (codeObject is EnvDTE.CodeStruct)
								{
									return CheckCommentElements(((EnvDTE.CodeStruct)codeObject).Parent, tagList, ref micho);
								}
								else if (codeObject is EnvDTE.CodeEnum)
								{
									return CheckCommentElements(((EnvDTE.CodeEnum)codeObject).Parent, tagList, ref micho);
								}
								else if (codeObject is EnvDTE.CodeDelegate)
								{
									return CheckCommentElements(((EnvDTE.CodeDelegate)codeObject).Parent, tagList, ref micho);
								}
							}
							catch (Exception)
							{
							}
						}
					}
				}

			}
			return false;
		}

		/// <summary>
		/// Joins the regenerated text of all the owner's comments, separated by newlines, and
		/// checks it for a tag; failing that, climbs to the nearest parent that itself has comments
		/// in the table.
		/// </summary>
		private static bool CheckCommentElements(IDictionary<object, CommentCollection> ParentsCommentsTable, object parentObj, 
			CommentCollection commentCollection, string[] tagArray, CodeLanguage codeLanguage, ref int hasTags)
		{
			if (commentCollection != null)
			{
				// Comment regions are cut from the shared buffer, so this relies on the current
				// unit's text having been loaded first.
				StringBuilder child = new StringBuilder(50);
				int anInnerCount = commentCollection.Count;
				for (int j = 0; j < anInnerCount; j++)
				{
					IComment comm = commentCollection[j];
					string xmlComm = RegenerateXmlComment(GetCommentText(codeDocument, comm), codeLanguage);
					child.Append(xmlComm);
					child.Append(Environment.NewLine);
				}
				if (CheckTagsExist(child.ToString(), tagArray))
				{
					hasTags = 1;
					return true;
				}
			}
			// Check parents...
			IMember member = parentObj as IMember;
			// A member climbs to its declaring type and a type to its enclosing type; the climb
			// stops at the first ancestor without comments, so a tag two levels up is not seen
			// when the level between has none.
			if (member != null)
			{
				if (ParentsCommentsTable.ContainsKey(member.Parent))
				{
					int micho = 0;
					return CheckCommentElements(ParentsCommentsTable, member.Parent, ParentsCommentsTable[member.Parent],
						tagArray, codeLanguage, ref micho);
				}
			}
			IType itype = parentObj as IType;
			if (itype != null)
			{
				if (itype.Parent != null)
				{
					if (ParentsCommentsTable.ContainsKey(itype.Parent))
					{
						int micho = 0;
						return CheckCommentElements(ParentsCommentsTable, itype.Parent, ParentsCommentsTable[itype.Parent],
							tagArray, codeLanguage, ref micho);
					}
				}
			}

			// Symbol owners climb through the containing-symbol property: members to any container
			// present in the table, types only to an enclosing type symbol, so a namespace's tags
			// never reach its types.
			ICodeModelService codeModel = (ICodeModelService)ServiceManager.Services.GetService(typeof(ICodeModelService));
			if (codeModel != null)
			{
				if (codeModel.IsMemberSymbol(parentObj))
				{
					object container = TypeTokenProvider.GetContainingSymbolProperty().GetValue(parentObj, null);
					if (container != null)
					{
						if (ParentsCommentsTable.ContainsKey(container))
						{
							int micho = 0;
							return CheckCommentElements(ParentsCommentsTable, container, ParentsCommentsTable[container],
								tagArray, codeLanguage, ref micho);
						}
					}
				}
				else if (codeModel.IsTypeSymbol(parentObj))
				{
					object container = TypeTokenProvider.GetContainingSymbolProperty().GetValue(parentObj, null);
					if (container != null)
					{
						if (codeModel.IsTypeSymbol(container))
						{
							if (ParentsCommentsTable.ContainsKey(container))
							{
								int micho = 0;
								return CheckCommentElements(ParentsCommentsTable, container, ParentsCommentsTable[container],
									tagArray, codeLanguage, ref micho);
							}
						}
					}
				}
			}
			return false;
		}

		private static bool CheckTagsExist(string buf, string[] tagArray)
		{
			// Null, empty or whitespace text has no tags.
			if (buf != null && buf.Trim().Length != 0)
			{
				// "&nbsp;" is an HTML entity that XML does not define, and it would make the
				// reader throw.
				buf = buf.Replace("&nbsp;", " ");
				// The wrapper gives the comment a single root, so a comment with several top-level
				// elements, like a summary followed by tags, parses as one document.
				XmlTextReader src = new XmlTextReader(new StringReader("<doc>" + buf.Trim() + "</doc>"));
				// Without a resolver no external resource referenced by the text is fetched.
				src.XmlResolver = null;
				// A match found before malformed text is reached still returns true; a parse error
				// otherwise ends the scan with false.
				try
				{
					while (src.Read())
					{
						// Element names are compared ignoring case, e.g.
						// "<summary>x</summary><Tags>Api; Beta</Tags>" matches a configured list
						// containing "beta".
						if (String.Compare(src.Name, "Tags", StringComparison.InvariantCultureIgnoreCase) == 0)
						{
							// ReadString returns the element's text content, which is split on the
							// same separators as the configured list.
							string tags = src.ReadString();
							if (tags != null)
							{
								if (tags.Trim().Length > 0)
								{
									string[] tagArrayX = tags.Split(new char[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries);
									if (tagArrayX != null)
									{
										if (tagArrayX.Length > 0)
										{
											foreach (string tag in tagArrayX)
											{
												foreach (string tag1 in tagArray)
												{
													if (String.Compare(tag.Trim(), tag1.Trim(), StringComparison.CurrentCultureIgnoreCase) == 0)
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
				catch (Exception)
				{
				}
				finally
				{
					if (src != null)
					{
						// The reader is closed on every path, including the early return from
						// inside the loop.
						src.Close();
					}
				}
			}

			return false;
		}

		/// <summary>Removes the surrounding doc element from a documentation comment.</summary>
		private static string StripDocTags(string docComment)
		{
			// A null comment is returned as null. Otherwise the text is trimmed and an outer <doc>
			// wrapper is removed, e.g. "<doc><summary>x</summary></doc>" gives
			// "<summary>x</summary>". The wrapper is recognised case-insensitively and only at
			// both ends.
			if (docComment != null)
			{
				docComment = docComment.Trim();
				if (docComment.Length > 0)
				{
					if (docComment.StartsWith("<doc>", StringComparison.InvariantCultureIgnoreCase))
					{
						if (docComment.EndsWith("</doc>", StringComparison.InvariantCultureIgnoreCase))
						{
							// E.g. a 40-character input loses 5 characters at the start and 6 at
							// the end, leaving 29.
							docComment = docComment.Substring("<doc>".Length, docComment.Length - "<doc>".Length - "</doc>".Length);
						}
					}
				}
			}
			return docComment;
		}
		#endregion

		#region documentation regenerator methods.
		/// <summary>
		/// Returns the raw comment as written in the file, comment tokens included, when the
		/// comment's region lies inside the loaded buffer; otherwise falls back to the parser's
		/// comment text.
		/// </summary>
		private static string GetCommentText(StringBuilder codeDocument, IComment comment)
		{
			if(codeDocument != null)
			{
				IRegion aRegion = ((IScope)comment).Region;
				if(aRegion != null)
				{
					// E.g. a region from offset 100 to 160 in a 500-character buffer yields the 60
					// characters starting at 100; negative or reversed offsets, or an end not
					// below the buffer length, take the fallback.
					if (aRegion.StartOffset >= 0
						&& aRegion.EndOffset >= aRegion.StartOffset
						&& (aRegion.StartOffset + (aRegion.EndOffset - aRegion.StartOffset)) < codeDocument.Length)
					{
						return codeDocument.ToString(aRegion.StartOffset, (aRegion.EndOffset - aRegion.StartOffset));
					}
				}
			}
			return comment.Text;
		}

		/// <summary>
		/// Removes the comment tokens from the lines of a source comment.
		/// </summary>
		/// <param name="codeDoc">Raw comment text.</param>
		/// <param name="codeLanguage">Language of the comment.</param>
		/// <returns>Comment text without comment tokens.</returns>
		private static string RegenerateXmlComment(string codeDoc, CodeLanguage codeLanguage)
		{
			if (!string.IsNullOrEmpty(codeDoc))
			{
				// C# comments start with three slashes; every other language uses three
				// apostrophes.
				string commentToken = string.Empty;
				if (codeLanguage == CodeLanguage.CSharp)
				{
					commentToken = "///";
				}
				else
				{
					commentToken = "'''";
				}

				List<string> list = new List<string>();
				Stack<string> codeStack = new Stack<string>();
				// Useful when working with <code></code>
				string[] docLines = Regex.Split(codeDoc, Environment.NewLine);
				if (docLines != null)
				{
					for (int j = 0, lineLen = docLines.Length; j < lineLen; j++)
					{
						string docLine = docLines[j];
						if (docLine != null)
						{
							bool containCodeTags = false;

							if (docLine.IndexOf("<code>", StringComparison.CurrentCultureIgnoreCase) >= 0
								|| docLine.IndexOf("<code ", StringComparison.CurrentCultureIgnoreCase) >= 0)
							{
								// Each line opening a code block pushes onto the stack and each
								// line with a closing tag pops, so nested blocks on separate lines
								// are tracked by depth.
								codeStack.Push(docLine);
							}
							// The test runs after the push and before the pop, so the lines
							// holding the opening and closing code tags are treated as code lines
							// too.
							if (codeStack.Count > 0)
							{
								containCodeTags = true;
							}
							if (docLine.IndexOf("</code>") >= 0)
							{
								if (codeStack.Count > 0)
								{
									codeStack.Pop();
								}
							}

							// Blank lines are dropped; a line holding only the token survives as
							// an empty line.
							if (docLine.Trim().Length > 0)
							{
								string commentLine = docLine.Trim();
								// Lines not starting with the token are kept as they are after
								// trimming.
								if (commentLine.Length >= commentToken.Length)
								{
									if (commentLine.StartsWith(commentToken))
									{
										commentLine = commentLine.Substring(commentToken.Length);
									}
								}
								// Outside code the space after the token stays, e.g. "///
								// <summary>" gives " <summary>"; inside code exactly one space is
								// removed, so "///     x = 1;" gives "    x = 1;" with the rest of
								// its indent intact.
								if (containCodeTags)
								{
									if (commentLine.Length > 0)
									{
										if (commentLine.StartsWith(" "))
										{
											commentLine = commentLine.Substring(1);
										}
									}
								}
								list.Add(commentLine);
							}
						}
					}
				}
				// The kept lines are joined with newlines; input without any non-blank line gives
				// an empty string.
				string[] reformattedCommentLines = new string[list.Count];
				list.CopyTo(reformattedCommentLines);
				return string.Join(Environment.NewLine, reformattedCommentLines);
			}
			// Null or empty input gives an empty string.
			return string.Empty;
		}

		#endregion
		
		#region tag conversion methods.
		/// <summary>Converts the inline tags of the specified text.</summary>
		/// <returns>Method returns the converted string value.</returns>
		internal static string ConvertInlineTags(string value)
		{
			if (!string.IsNullOrEmpty(value))
			{
				// Each pattern row holds a regular expression at index 0 and a composite format
				// string at index 1; rows are applied in order, each to the output of the previous
				// one.
				int j = 0;
				while (j < removeWordsStandAlone.GetLength(0))
				{
					string[] patInfo = removeWordsStandAlone[j];
					// The expression is built anew on every call and matched ignoring case.
					Regex decryptor = new Regex(patInfo[0], RegexOptions.IgnoreCase);
					MatchCollection mc = decryptor.Matches(value);
					if (mc != null)
					{
						// Matches are taken from last to first, and each pass replaces one
						// occurrence through Regex.Replace, so '$' sequences in the formatted text
						// act as substitutions.
						int i = mc.Count - 1;
						for (; i >= 0; i--)
						{
							Match mt2 = mc[i];
							int length = mt2.Length;
							// Row 0 fills two placeholders from the "value" and "valueText"
							// groups; every later row fills one from "value".
							if (j == 0)
							{
								string mat1 = mt2.Groups["value"].Value;
								string mat2 = mt2.Groups["valueText"].Value;
								string sMat = string.Format(patInfo[1], mat1, mat2);
								value = decryptor.Replace(value, sMat, 1, length);
								continue;
							}
							string mat = mt2.Groups["value"].Value;
							string sMk = string.Format(patInfo[1], mat);
							value = decryptor.Replace(value, sMk, 1, length);
						}
					}
					j++;
				}
			}
			return value;
		}

		/// <summary>Converts the see and seealso tags of the specified text.</summary>
		/// <returns>Method returns the converted string value.</returns>
		internal static string ConvertSeeTags(string value)
		{
			if (!string.IsNullOrEmpty(value))
			{
				int j = 0;
				while (j < wordsStandAlone.GetLength(0))
				{
					// Row 0 is applied only when the text contains both a closing see tag and a
					// closing seealso tag, found by case-sensitive search; later rows always run.
					if(j != 0
						|| (value.IndexOf("</see>") >= 0
						&& value.IndexOf("</seealso>") >= 0))
					{
						string[] patInfo = wordsStandAlone[j];
						Regex decryptor = new Regex(patInfo[0], RegexOptions.IgnoreCase);
						bool isMatched = decryptor.IsMatch(value);
						MatchCollection mc = decryptor.Matches(value);
						if (mc != null)
						{
							int i = mc.Count - 1;
							for (; i >= 0; i--)
							{
								Match mt2 = mc[i];
								int length = mt2.Length;
								int index = mt2.Index;
								// Rows 0 and 2 fill two placeholders from "value" and "valueText";
								// the others fill one from "value".
								if (j == 0 || j == 2)
								{
									string mat1 = mt2.Groups["value"].Value;
									string mat2 = mt2.Groups["valueText"].Value;
									string sMat = string.Format(patInfo[1], mat1, mat2);
									value = decryptor.Replace(value, sMat, 1, length);
									continue;
								}
								string mat = mt2.Groups["value"].Value;
								string sMk = string.Format(patInfo[1], mat);
								value = decryptor.Replace(value, sMk, 1, length);
							}
						}
					}
					j++;
				}
			}
			return value;
		}

		/// <summary>Removes the member entries without content from the specified XML documentation file.</summary>
		internal static void CleanXmlDocumentFile(string path)
		{
			XmlDocument document = new XmlDocument();
			// With no resolver, loading fetches nothing outside the file.
			document.XmlResolver = null;
			using (FileStream input = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				document.Load(input);
			}
			// The XPath selects member elements with no child elements, so a member holding only
			// text or attributes counts as empty and is removed.
			XmlNodeList emptyMembers = document.SelectNodes("//member[count(child::*) = 0]");
			if (emptyMembers != null)
			{
				foreach (XmlNode member in emptyMembers)
				{
					member.ParentNode.RemoveChild(member);
				}
			}
			// The input stream is closed before this reopen; FileMode.Open needs the file to
			// exist, and SetLength(0) truncates it so a shorter document leaves no old bytes at
			// the end.
			using (FileStream output = new FileStream(path, FileMode.Open, FileAccess.Write, FileShare.None))
			{
				output.SetLength(0L);
				document.Save(output);
			}
		}

	    /// <summary>Collects the namespaces, types and members of the compilation unit that go into the help file, honoring the tag and accessibility settings.</summary>
		private static void CollectHelpFileObjects(IDictionary<object, StringBuilder> commentsForCT,
			IDictionary<IType, ITypeDeclaration> typeForComments, IDictionary<string, object> typeIndex,
			ICompilationUnit ic, CodeLanguage language, bool helpFileWithSpecificTags)
		{
			// Defaults document publics only; helpFileWithSpecificTags later switches all four on.
			SolutionPropertyService ps = (SolutionPropertyService)ServiceManager.Services.GetService(typeof(SolutionPropertyService));
			bool isPublicDocumented = ps.GetProperty("HelpFileDocumentPublics", true);
			bool isInternalDocumented = ps.GetProperty("HelpFileDocumentInternals", false);
			bool isProtectedDocumented = ps.GetProperty("HelpFileDocumentProtected", false);
			bool isPrivateDocumented = ps.GetProperty("HelpFileDocumentPrivates", false);

			// Filled by the tag check with 1 for objects tagged in their own comment and 0 for
			// objects tagged only through a parent; absent objects carry no tag.
			IDictionary<object, int> hasTagList = new Dictionary<object, int>();
			bool tagsAreEnabled = ps.GetProperty("HelpFileTagsEnabled", false);

			if (tagsAreEnabled)
			{
				string tagList = ps.GetProperty("HelpFileTagList", string.Empty);
				if (tagList != null)
				{
					if (tagList.Length > 0)
					{
						// Runs after the shared buffer holds this unit's text, because the check
						// reads comment regions from it.
						CheckCommentElements(ic, hasTagList, tagList, language);
					}
				}
			}
			
			if (helpFileWithSpecificTags)
			{
				bool b = true;
				isPrivateDocumented = b;
				isProtectedDocumented = b;
				isInternalDocumented = b;
				isPublicDocumented = b;
			}
			
			ICodeModelService codeModel = (ICodeModelService)ServiceManager.Services.GetService(typeof(ICodeModelService));
			IParserService parser = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
			// Same condition as the symbol branch in WriteCompilationUnitComments, so both methods
			// take the same path for a unit.
			if (((ICompilationUnitBase)ic).ErrorsDuringCompile
				&& codeModel != null
				&& TalreLio.Core.Constants.VersionAsInt >= 15
				&& CopyLibsHelper.CheckForRoslyn())
			{
				UnhandledExceptionManager.LogHandler("Using Roslyn to build help file:\"" + ic.ProjectFile.FullName + "\".");
				object compilation;
				// The compilation is needed below to find declarations, and its assembly location
				// string is compared with namespace declarations.
				List<object> symbols = codeModel.GetSymbols(ic.ProjectFile, out compilation);
				string assemblyLocation = null;
				if (compilation != null)
				{
					object assembly = CompilationProvider.GetAssemblyProperty().GetValue(compilation, null);
					if (assembly != null)
					{
						object location = AssemblySymbolProvider.GetLocationProperty().GetValue(assembly, null);
						if (location != null)
						{
							assemblyLocation = location.ToString();
						}
					}
				}
				if (symbols == null)
				{
					return;
				}
				// Symbols are processed in the order the service's comparer gives, which fixes the
				// order in which entries are registered.
				symbols.Sort(new ICodeModelService.SymbolComparer());
				foreach (object symbol in symbols)
				{
					Type symbolType = symbol.GetType();
					// Namespace symbols are skipped when their declaration's text equals the
					// assembly location or when the declaration has no children; the loop over
					// children only tests whether one exists.
					if (symbolType == NamespaceSymbolProvider.GetSymbolType()
						|| symbolType == MergedNamespaceSymbolProvider.GetSymbolType())
					{
						object declaration = codeModel.GetDeclaration(symbol, compilation);
						if (declaration != null)
						{
							if (string.Equals(declaration.ToString(), assemblyLocation))
							{
								continue;
							}
							IEnumerable innerTypes = NamespaceDeclarationProvider.GetChildrenProperty().GetValue(declaration, null) as IEnumerable;
							if (innerTypes == null)
							{
								continue;
							}
							bool hasInnerTypes = false;
							foreach (object innerType in innerTypes)
							{
								hasInnerTypes = true;
								break;
							}
							if (!hasInnerTypes)
							{
								continue;
							}
						}
						// Namespaces are recorded with their documentation unless tag filtering is
						// on outside specific-tags mode; then a namespace appears only when a
						// documented type below adds it.
						if (!(!helpFileWithSpecificTags && tagsAreEnabled) && symbol != null && !commentsForCT.ContainsKey(symbol))
						{
							IRegion region;
							string commentText = codeModel.GetDocumentation(symbol, language, false, out region);
							commentsForCT.Add(symbol, new StringBuilder(commentText));
						}
					}
					else if (symbolType == NamedTypeSymbolProvider.GetSymbolType()
						|| symbolType.IsSubclassOf(NamedTypeSymbolProvider.GetSymbolType())
						|| symbolType == TypeSymbolProvider.GetSymbolType()
						|| symbolType.IsSubclassOf(TypeSymbolProvider.GetSymbolType())
						|| symbolType == EnumTypeSymbolProvider.GetSymbolType())
					{
						object declaration = codeModel.GetDeclaration(symbol, compilation);
						if (declaration != null)
						{
							string fullName = codeModel.GetFullName(declaration);
							// typeIndex is shared with the caller, so a type already recorded
							// under its full name, for instance from another file, is not recorded
							// again.
							if (!typeIndex.ContainsKey(fullName))
							{
								bool isDocumented = true;
								if (!helpFileWithSpecificTags)
								{
									// With tag filtering, an untagged type is skipped before
									// access is considered.
									if (tagsAreEnabled && !hasTagList.ContainsKey(symbol))
									{
										continue;
									}
									// Access comes from the declaration and its syntax parents;
									// checks run in order and the first hit wins, and an own tag
									// (value 1) restores a hidden type while an inherited tag (0)
									// does not.
									MemberModifiers modifiers = ResolveDeclarationModifiers(codeModel, declaration);
									if ((modifiers & MemberModifiers.Public) == MemberModifiers.Public && !isPublicDocumented)
									{
										isDocumented = false;
									}
									else if ((modifiers & (MemberModifiers.Internal | MemberModifiers.Protected)) == (MemberModifiers.Internal | MemberModifiers.Protected)
										&& !isInternalDocumented && !isProtectedDocumented)
									{
										isDocumented = false;
									}
									else if ((modifiers & MemberModifiers.Internal) == MemberModifiers.Internal && !isInternalDocumented)
									{
										isDocumented = false;
									}
									else if ((modifiers & MemberModifiers.Protected) == MemberModifiers.Protected && !isProtectedDocumented)
									{
										isDocumented = false;
									}
									else if ((modifiers & MemberModifiers.Private) == MemberModifiers.Private && !isPrivateDocumented)
									{
										isDocumented = false;
									}
									if (!isDocumented && tagsAreEnabled)
									{
										if (hasTagList.ContainsKey(symbol))
										{
											if (hasTagList[symbol] == 1)
											{
												isDocumented = true;
											}
										}
									}
								}
								if (isDocumented)
								{
									// A documented type makes sure its namespace has an entry with
									// documentation; a type without namespace registers its syntax
									// container with an empty builder instead.
									object namespaceSymbol = codeModel.GetContainingNamespace(symbol);
									if (namespaceSymbol != null)
									{
										if (!commentsForCT.ContainsKey(namespaceSymbol))
										{
											IRegion namespaceRegion;
											string namespaceComment = codeModel.GetDocumentation(namespaceSymbol, language, false, out namespaceRegion);
											commentsForCT.Add(namespaceSymbol, new StringBuilder(namespaceComment));
										}
									}
									else
									{
										object container = SyntaxNodeProvider.GetContainerProperty().GetValue(declaration, null);
										if (container != null)
										{
											if (!commentsForCT.ContainsKey(container))
											{
												commentsForCT.Add(container, new StringBuilder(0));
											}
										}
									}
									if (symbol != null && !commentsForCT.ContainsKey(symbol))
									{
										IRegion region;
										string commentText = codeModel.GetDocumentation(symbol, language, false, out region);
										commentsForCT.Add(symbol, new StringBuilder(commentText));
										// The full name is indexed together with the entry, so
										// later symbols with this name are skipped.
										typeIndex.Add(fullName, symbol);
									}
								}
							}
						}
					}
					else if (symbolType == PropertySymbolProvider.GetSymbolType()
						|| symbolType.IsSubclassOf(PropertySymbolProvider.GetSymbolType())
						|| symbolType == FieldSymbolProvider.GetSymbolType()
						|| symbolType == EventSymbolProvider.GetSymbolType()
						|| symbolType == MethodKindMarker.GetSymbolType()
						|| symbolType.IsSubclassOf(MethodKindMarker.GetSymbolType()))
					{
						// Accessor symbols are left out as separate members.
						if (!(symbolType == AccessorSymbolProvider.GetSymbolType()))
						{
							object declaration = codeModel.GetDeclaration(symbol, compilation);
							if (declaration != null)
							{
								// A member whose container is not registered yet is skipped when
								// the container's declaration is a partial type declaration with
								// more than one part; e.g. a Length of 2 skips it, a single part
								// keeps it.
								object container = TypeTokenProvider.GetContainingSymbolProperty().GetValue(symbol, null);
								if (container != null)
								{
									if (!commentsForCT.ContainsKey(container))
									{
										object containerDeclaration = codeModel.GetDeclaration(container);
										if (containerDeclaration != null)
										{
											if (PartialTypeDeclarationProvider.GetSymbolType().IsAssignableFrom(containerDeclaration.GetType()))
											{
												IEnumerable typeDeclarations = SyntaxNodeProvider.GetDeclarationsProperty().GetValue(containerDeclaration, null) as IEnumerable;
												if (typeDeclarations != null && (int)ReflectionUtility.GetProperty("Length", typeDeclarations) > 1)
												{
													continue;
												}
											}
										}
									}
								}
							}
							bool isDocumented = true;
							if (!helpFileWithSpecificTags)
							{
								// The condition reads (tags on and untagged) or no declaration;
								// either one skips the member when specific-tags mode is off.
								if (tagsAreEnabled && !hasTagList.ContainsKey(symbol) || declaration == null)
								{
									continue;
								}
								// Access checks match those for types, nested per level; e.g. a
								// public member with publics documented stops at the first test
								// and is documented.
								MemberModifiers modifiers = ResolveDeclarationModifiers(codeModel, declaration);
								if ((modifiers & MemberModifiers.Public) == MemberModifiers.Public)
								{
									if (!isPublicDocumented)
									{
										isDocumented = false;
									}
								}
								else if ((modifiers & (MemberModifiers.Internal | MemberModifiers.Protected)) == (MemberModifiers.Internal | MemberModifiers.Protected))
								{
									if (!isInternalDocumented && !isProtectedDocumented)
									{
										isDocumented = false;
									}
								}
								else if ((modifiers & MemberModifiers.Internal) == MemberModifiers.Internal)
								{
									if (!isInternalDocumented)
									{
										isDocumented = false;
									}
								}
								else if ((modifiers & MemberModifiers.Protected) == MemberModifiers.Protected)
								{
									if (!isProtectedDocumented)
									{
										isDocumented = false;
									}
								}
								else if ((modifiers & MemberModifiers.Private) == MemberModifiers.Private && !isPrivateDocumented)
								{
									isDocumented = false;
								}
								if (!isDocumented && tagsAreEnabled)
								{
									if (hasTagList.ContainsKey(symbol))
									{
										if (hasTagList[symbol] == 1)
										{
											isDocumented = true;
										}
									}
								}
							}
							// Members are added with their documentation text only if not already
							// present.
							if (isDocumented && symbol != null)
							{
								if (!commentsForCT.ContainsKey(symbol))
								{
									IRegion region;
									string commentText = codeModel.GetDocumentation(symbol, language, false, out region);
									commentsForCT.Add(symbol, new StringBuilder(commentText));
								}
							}
						}
					}
				}
				// The parsed-object steps below are not reached on the symbol path.
				return;
			}

			// Parsed path: namespaces, then types, then members, each stage relying on entries
			// made by the one before.
			NamespaceDeclarationCollection namespaceDeclarations = ic.NamespaceDeclarations;
			if (namespaceDeclarations != null)
			{
				for (int count = namespaceDeclarations.Count, idx = 0; idx < count; idx++)
				{
					INamespaceDeclaration namespaceDeclaration = namespaceDeclarations[idx];
					if (namespaceDeclaration != null)
					{
						INamespace aiNamespace = namespaceDeclaration.GetNamespace(language != CodeLanguage.VisualBasic);
						if (aiNamespace != null)
						{
							string declarationName = ((IClassContent)namespaceDeclaration).FullyQualifiedName;
							// The length test only avoids a string comparison for names of other
							// lengths; declarations named exactly "ASP" are skipped.
							if (declarationName.Length == "ASP".Length)
							{
								if (string.Equals(declarationName, "ASP"))
								{
									continue;
								}
							}
							// A declaration of the global namespace is skipped when the namespace
							// has no inner types; a null type list keeps it.
							if (declarationName.Length == parser.GlobalNamespace.Length)
							{
								if (string.Equals(declarationName, parser.GlobalNamespace))
								{
									if (aiNamespace.InnerTypes != null)
									{
										if (aiNamespace.InnerTypes.Count == 0)
										{
											continue;
										}
									}
								}
							}
						}
						// As on the symbol path, namespaces get empty entries only when tag
						// filtering is off or specific-tags mode is on.
						if (!(!helpFileWithSpecificTags && tagsAreEnabled) && aiNamespace != null)
						{
							if (!commentsForCT.ContainsKey(aiNamespace))
							{
								commentsForCT.Add(aiNamespace, new StringBuilder(0));
							}
						}
					}
				}
			}

			ClassBaseCollection typesTable = ic.TypesTable;
			if (typesTable != null)
			{
				for (int count = typesTable.Count, idx = 0; idx < count; idx++)
				{
					IClassBase classBase = typesTable[idx];
					if (classBase == null)
					{
						continue;
					}
					IType type = (IType)classBase;
					// Types are taken only when they have declarations, the unit has a project
					// file, they are not type parameters and no earlier unit has mapped them in
					// typeForComments, so the first declaring file owns the type.
					if (type.TypeDeclarations != null
						&& type.TypeDeclarations.Count > 0
						&& ic.ProjectFile != null
						&& !(classBase is ITypeParameter)
						&& !typeForComments.ContainsKey(type))
					{
						bool isDocumented = true;
						if (!helpFileWithSpecificTags)
						{
							if (tagsAreEnabled)
							{
								if (!hasTagList.ContainsKey(classBase))
								{
									continue;
								}
							}
							// Effective access folds in each enclosing type's modifiers; the
							// checks then follow the same order as on the symbol path.
							MemberModifiers modifiers = ((IDecoration)classBase).Modifiers;
							IType parent = type.Parent;
							while (parent != null)
							{
								modifiers = AbstractSearchTypeCommand.ResolveModifier(((IDecoration)parent).Modifiers, modifiers);
								parent = parent.Parent;
							}
							if ((modifiers & MemberModifiers.Public) == MemberModifiers.Public && !isPublicDocumented)
							{
								isDocumented = false;
							}
							else if ((modifiers & (MemberModifiers.Internal | MemberModifiers.Protected)) == (MemberModifiers.Internal | MemberModifiers.Protected)
								&& !isInternalDocumented && !isProtectedDocumented)
							{
								isDocumented = false;
							}
							else if ((modifiers & MemberModifiers.Internal) == MemberModifiers.Internal && !isInternalDocumented)
							{
								isDocumented = false;
							}
							else if ((modifiers & MemberModifiers.Protected) == MemberModifiers.Protected && !isProtectedDocumented)
							{
								isDocumented = false;
							}
							else if ((modifiers & MemberModifiers.Private) == MemberModifiers.Private && !isPrivateDocumented)
							{
								isDocumented = false;
							}
							if (!isDocumented && tagsAreEnabled)
							{
								if (hasTagList.ContainsKey(classBase))
								{
									if (hasTagList[classBase] == 1)
									{
										isDocumented = true;
									}
								}
							}
						}
						if (isDocumented)
						{
							INamespace typeNamespace = type.Namespace;
							if (typeNamespace != null)
							{
								if (typeNamespace.FullyQualifiedName != null)
								{
									// Types in a namespace named exactly "ASP" are skipped after
									// passing the access checks, before any entry is made.
									if (typeNamespace.FullyQualifiedName.Length == "ASP".Length)
									{
										if (string.Equals(typeNamespace.FullyQualifiedName, "ASP"))
										{
											continue;
										}
									}
									if (!commentsForCT.ContainsKey(typeNamespace))
									{
										commentsForCT.Add(typeNamespace, new StringBuilder(0));
									}
								}
							}
							// The declaration in this unit's file is registered and mapped in
							// typeForComments, which later redirects comments from the type's
							// other declarations here.
							ITypeDeclaration typeDeclaration = type.TypeDeclarations[ic.ProjectFile.FullName];
							if (typeDeclaration != null)
							{
								if (!commentsForCT.ContainsKey(typeDeclaration))
								{
									commentsForCT.Add(typeDeclaration, new StringBuilder(0));
									typeForComments.Add(type, typeDeclaration);
								}
							}
						}
					}
				}
			}

			MemberCollectionDictionary typeMembersTable = ic.TypeMembersTable;
			if (typeMembersTable != null)
			{
				for (int count = typeMembersTable.Count, idx = 0; idx < count; idx++)
				{
					MemberCollection members = typeMembersTable[idx];
					if (members == null)
					{
						continue;
					}
					for (int memberCount = members.Count, memberIdx = 0; memberIdx < memberCount; memberIdx++)
					{
						IMember member = members[memberIdx];
						// A member is skipped when its type has a declaration in this file that
						// was not registered, the type itself has no entry and the type is not
						// partial; members of types hidden above drop out this way.
						ITypeDeclaration parentDeclaration = member.Parent.TypeDeclarations[ic.ProjectFile.FullName];
						if (parentDeclaration != null
							&& !commentsForCT.ContainsKey(parentDeclaration)
							&& parentDeclaration.Parent != null
							&& !commentsForCT.ContainsKey(parentDeclaration.Parent)
							&& !((IDecoration)parentDeclaration.Parent).IsPartial)
						{
							continue;
						}
						bool isDocumented = true;
						if (!helpFileWithSpecificTags)
						{
							if (tagsAreEnabled)
							{
								// With tag filtering only members present in hasTagList pass; the
								// access checks and own-tag override then apply as for types.
								if (!hasTagList.ContainsKey(member))
								{
									continue;
								}
							}
							MemberModifiers modifiers = ((IDecoration)member).Modifiers;
							IType parent = member.Parent;
							while (parent != null)
							{
								modifiers = AbstractSearchTypeCommand.ResolveModifier(((IDecoration)parent).Modifiers, modifiers);
								parent = parent.Parent;
							}
							if ((modifiers & MemberModifiers.Public) == MemberModifiers.Public)
							{
								if (!isPublicDocumented)
								{
									isDocumented = false;
								}
							}
							else if ((modifiers & (MemberModifiers.Internal | MemberModifiers.Protected)) == (MemberModifiers.Internal | MemberModifiers.Protected))
							{
								if (!isInternalDocumented && !isProtectedDocumented)
								{
									isDocumented = false;
								}
							}
							else if ((modifiers & MemberModifiers.Internal) == MemberModifiers.Internal)
							{
								if (!isInternalDocumented)
								{
									isDocumented = false;
								}
							}
							else if ((modifiers & MemberModifiers.Protected) == MemberModifiers.Protected)
							{
								if (!isProtectedDocumented)
								{
									isDocumented = false;
								}
							}
							else if ((modifiers & MemberModifiers.Private) == MemberModifiers.Private && !isPrivateDocumented)
							{
								isDocumented = false;
							}
							if (!isDocumented && tagsAreEnabled)
							{
								if (hasTagList.ContainsKey(member))
								{
									if (hasTagList[member] == 1)
									{
										isDocumented = true;
									}
								}
							}
						}
						if (isDocumented)
						{
							IField field = member as IField;
							if (field != null)
							{
								string fieldName = ((IClassContent)field).Name;
								// A field whose name equals the literal compared here is left out;
								// the length test runs before the string comparison.
								if (fieldName != null && fieldName.Length == 4 && string.Equals(fieldName, " _%@"))
								{
									continue;
								}
							}
							if (member != null)
							{
								if (!commentsForCT.ContainsKey(member))
								{
									// Members are registered with empty builders that the comment
									// loop in WriteCompilationUnitComments fills.
									commentsForCT.Add(member, new StringBuilder(0));
								}
							}
						}
					}
				}
			}
		}

		/// <summary>Resolves the modifiers of a syntax declaration together with the modifiers of its parents.</summary>
		private static MemberModifiers ResolveDeclarationModifiers(ICodeModelService codeModel, object declaration)
		{
			// The node's modifiers are read using its kind, then each syntax parent up to the root
			// is folded in through ResolveModifier with the parent's modifiers first, so the
			// result depends on every enclosing declaration.
			MemberModifiers modifiers = codeModel.GetModifiers(declaration,
				(int)SyntaxNodeProvider.GetKindProperty().GetValue(declaration, null));
			object parent = SyntaxNodeProvider.GetParentProperty().GetValue(declaration, null);
			while (parent != null)
			{
				modifiers = AbstractSearchTypeCommand.ResolveModifier(codeModel.GetModifiers(parent,
					(int)SyntaxNodeProvider.GetKindProperty().GetValue(parent, null)), modifiers);
				parent = SyntaxNodeProvider.GetParentProperty().GetValue(parent, null);
			}
			return modifiers;
		}
		#endregion		
	}
}
