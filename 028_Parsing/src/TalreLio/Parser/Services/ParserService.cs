/*
 * Keeps the in-memory code model for open projects: a parse-information entry for each file, plus
 * shared tables of namespaces, classes, system classes, delegates, enums and type parameters that
 * each parsed compilation unit feeds. ParseFile picks a parser from the file extension and a
 * language mask. It skips the parse when the stored hash of the text still matches; otherwise it
 * empties the old compilation unit, parses under a static lock, stores new ParseInformation and
 * registers the unit's namespaces and types. Cursor, region, selection and comment queries all
 * reach the model through GetCompilationUnitFromProjectFile, which parses on demand when nothing
 * is stored. The removal paths undo that registration, and a partial type loses only the removed
 * file's share. InitializeService has to run before any parse because it builds the parser array,
 * and UnloadService sets every table to null.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Runtime;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Parsing;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.Core.Win32;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Wrappers;

namespace TalreLio.Parser.Services
{
	/// <summary>
	/// Implementation of the <see cref="IParserService"/> interface.
	/// </summary>
	public class ParserService
		: AbstractService, IParserService
	{

		#region Private Fields

			/// <summary>
			/// Returned as-is by GlobalNamespace and used only as a key; nothing in this class
			/// looks inside the string.
			/// </summary>
			private const string GlobalNamespaceKey = "{AC73DC61-9991-4A15-B844-2532DE42AB8D}";

			/// <summary>
			/// Built by InitializeService in a fixed order that GetParserFromFileName relies on by
			/// position: 0 C#, 1 VB, 2 page, 3 XAML, 4 JavaScript, 5 TypeScript. Reordering the
			/// array silently routes files to the wrong parser.
			/// </summary>
			private IParser[] parsers;
			/// <summary>
			/// Set for the whole of a ParseSolution call; a second call arriving meanwhile, for
			/// example through the Application.DoEvents calls inside the loop, returns true at once
			/// without parsing anything.
			/// </summary>
			private bool isParsingSolution;
			/// <summary>
			/// Created lazily by ParseText and set back to null by GetCounterSummary, which reports
			/// the list before dropping it.
			/// </summary>
			private IntCollection counters;
			/// <summary>
			/// Read by the background loop in ParseProjectFileList before each pass.
			/// StopBackgroundParsing and UnloadService set it, and nothing in this class sets it
			/// back to false, so a thread started by RunBackgroundParsing after a stop leaves at
			/// its first check.
			/// </summary>
			private bool isStopped;
			/// <summary>
			/// Read by ParseFile: with OptimizeFor.Memory each new compilation unit gets Cleanup()
			/// before it is stored; any other value keeps the unit as the parser returned it.
			/// </summary>
			private OptimizeFor optimization;

			/// <summary>
			/// Looked up once, when the service object is constructed, not on each call, so the
			/// project service has to be registered with the service manager before this object is
			/// created.
			/// </summary>
			private IProjectService projectService = (IProjectService)
				ServiceManager.Services.GetService(typeof(IProjectService));
			/// <summary>
			/// Namespaces keyed by full name, with case sensitivity chosen per lookup. Each
			/// namespace carries a Projects list that TryGetNamespace and NamespaceExists use to
			/// decide visibility from a given project.
			/// </summary>
			private NamespaceListDictionary namespaces = new NamespaceListDictionary();
			/// <summary>
			/// Project classes and structs. GetClass first tries keys of the form "project:type"
			/// from BuildProjectTypeKey and falls back to the bare type name.
			/// </summary>
			private ClassListDictionary classes = new ClassListDictionary();
			/// <summary>
			/// Holds either fully loaded classes or DatabaseTypeRecord stubs; GetSystemClass
			/// replaces a stub with the class it reads from the stub's database file.
			/// </summary>
			private ClassListDictionary systemClasses = new ClassListDictionary();
			private DelegateListDictionary delegates = new DelegateListDictionary();
			private EnumListDictionary enums = new EnumListDictionary();
			private TypeParameterListDictionary typeParameters = new TypeParameterListDictionary();
			/// <summary>
			/// Emptied at the start of every ParseFile call, so it only holds generic arguments
			/// gathered by the most recent parse.
			/// </summary>
			private GenericArgumentListDictionary genericArguments = new GenericArgumentListDictionary();
			/// <summary>
			/// Parse information for each file, keyed by the project file's Key. Also used as the
			/// lock object for every read or write of the list.
			/// </summary>
			private ParseInformationListDictionary parseInformationList = new ParseInformationListDictionary();

			/// <summary>
			/// Static, so parses are serialized across all instances of the service, not only
			/// within this one.
			/// </summary>
			private static readonly object parseLock = new object();

		#endregion Private Fields

		#region Instance Members

			#region Public Constructors

				/// <summary>
				/// Constructor.
				/// </summary>
				public ParserService()
				{}

			#endregion Public Constructors

			#region Public Properties

				/// <summary>
				/// The optimization type.
				/// </summary>
				public OptimizeFor Optimization
				{
					get
					{
						return optimization;
					}
					set
					{
						// Only a real change does any work, because the setter throws away the
						// parse results gathered under the old setting.
						if (optimization != value)
						{
							optimization = value;
							// Persisting the setting and logging it are best effort; any exception
							// is swallowed and the new value still applies.
							try
							{
								((IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService))).
									SetProperty( "Optimization", Enum.GetName(typeof(OptimizeFor), optimization) );
								((IHandledExceptionService)ServiceManager.Services.GetService(
									typeof(IHandledExceptionService))).LogHandler("Set optimizaton: " +
									Enum.GetName(typeof(OptimizeFor), optimization));
							}
							catch (System.Exception)
							{}
							// The first true resets file checksums so every file is reparsed on
							// next access. false keeps system classes and the namespaces that hold
							// system types, so only project data is lost.
							Clear(true, false);
							// Virtual hook, empty here, called after the wipe so subclasses can
							// react.
							OnParseInformationWasCleaned();
						}
					}
				}

				/// <summary>
				/// Generic arguments of methods.
				/// </summary>
				public GenericArgumentListDictionary MethodGenericArguments
				{
					get
					{
						return genericArguments;
					}
				}

				/// <summary>
				/// The key of the global namespace.
				/// </summary>
				public virtual string GlobalNamespace
				{
					get
					{
						// Virtual, so a subclass can supply a different key; this class itself
						// only returns the constant.
						return GlobalNamespaceKey;
					}
				}

				/// <summary>
				/// All namespaces, case insesitive.
				/// </summary>
				public NamespaceListDictionary Namespaces
				{
					get
					{
						// The live table is returned, not a copy; this class locks on the table
						// object itself whenever it changes it.
						return namespaces;
					}
				}

				/// <summary>
				/// Classes, case sensitive.
				/// </summary>
				public ClassListDictionary Classes
				{
					get
					{
						return classes;
					}
				}

				/// <summary>
				/// System Classes, for performance reasons is handled separately
				/// this is case insesitive.
				/// </summary>
				public ClassListDictionary SystemClasses
				{
					get
					{
						return systemClasses;
					}
				}

				/// <summary>
				/// Delegates, case sensitive.
				/// </summary>
				public DelegateListDictionary Delegates
				{
					get
					{
						return delegates;
					}
				}

				/// <summary>
				/// Enums, case sensitive.
				/// </summary>
				public EnumListDictionary Enums
				{
					get
					{
						return enums;
					}
				}

				/// <summary>
				/// Type parameters, case sensitive.
				/// </summary>
				public TypeParameterListDictionary TypeParameters
				{
					get
					{
						return typeParameters;
					}
				}

			#endregion Public Properties

		#endregion Instance Members

		#region Public Instance Methods

			#region Service Methods

				/// <summary>
				/// Initializes this service.
				/// </summary>
				public override void InitializeService()
				{
					// Index positions in this array are what GetParserFromFileName returns, so any
					// new parser must be appended and the index lookup updated together.
					parsers = new IParser[] { new ProjectFileParser(), new VbCodeBehindParser(), new PageParser(), new XamlParser(),
						new JavaScriptFileParser(), new TypeScriptParser() };
					// Any failure, such as a missing property service or a stored value Enum.Parse
					// cannot map (it throws ArgumentException), is swallowed, leaving optimization
					// at the enum's default value.
					try
					{
						IPropertyService properties = (IPropertyService)
							ServiceManager.Services.GetService(typeof(IPropertyService));
						if (properties != null)
						{
							// "Performance" is used when nothing has been stored yet.
							string optString = properties.GetProperty("Optimization", "Performance");
							optimization = (OptimizeFor)Enum.Parse(typeof(OptimizeFor), optString);
						}
						// Runs even when the property service is missing, in which case it logs
						// the enum's default value.
						UnhandledExceptionManager.LogHandler("Default optimizaton: " +
							Enum.GetName(typeof(OptimizeFor), optimization));
					}
					catch (System.Exception)
					{}
				}

				/// <summary>
				/// Unloads this service AFTER all other services have been unloaded.
				/// </summary>
				public override void UnloadService()
				{
					// Set first so the background loop leaves at its next check instead of parsing
					// into tables that are being emptied.
					isStopped = true;

					// Each table is cleared and then set to null under its own lock. The lock
					// statement holds the object it started with, so setting the field to null
					// inside it does not affect the lock.
					lock (namespaces)
					{
						namespaces.Clear();
						namespaces = null;
					}

					lock (classes)
					{
						classes.Clear();
						classes = null;
					}

					lock(systemClasses)
					{
						systemClasses.Clear();
						systemClasses = null;
					}

					lock (delegates)
					{
						delegates.Clear();
						delegates = null;
					}

					lock (enums)
					{
						enums.Clear();
						enums = null;
					}

					lock(typeParameters)
					{
						typeParameters.Clear();
						typeParameters = null;
					}

					lock (parseInformationList)
					{
						// true also resets the stored file checksums before the list is dropped.
						parseInformationList.Clear(true);
						parseInformationList = null;
					}

					// After this GetParserFromFileName has no parsers to index.
					parsers = null;
				}

			#endregion Service Methods

			#region Parser Service Methods

				#region Parsing Methods

					/// <summary>
					/// Determines if the given word is a language specific keyword.
					/// </summary>
					/// <param name="language">The source code language.</param>
					/// <param name="word">The word to check.</param>
					/// <returns>True if the given word is a language keyword.</returns>
					public bool IsKeyword(ProjectLanguage language, string word)
					{
						// Only C# and VB have keyword checks here; every other language, such as
						// JavaScript or TypeScript, yields false.
						switch (language)
						{
							case ProjectLanguage.CSharp:
								return CSharpCompilationUnitParser.IsReservedWord(word);
							case ProjectLanguage.VisualBasic:
								return VbCodeParser.IsKeyword(word);
						}
						return false;
					}

					/// <summary>
					/// Parses the given text and returns the associated return type.
					/// </summary>
					/// <param name="content">The content to parse.</param>
					/// <param name="language">The source code language.</param>
					/// <returns>The returned <see cref="IReturnType"/>.</returns>
					public IReturnType ParseReturnType(string content, ProjectLanguage language)
					{
						// A fresh project file that belongs to no project gives the parser a
						// context without touching any real project or the stored parse
						// information.
						IProjectFile miscFile = projectService.CreateProjectFile();
						// Only C# and VB are handled; each call builds its own parser instead of
						// using the shared array, and other languages return null.
						if (language == ProjectLanguage.CSharp)
						{
							ProjectFileParser parser = new ProjectFileParser();
							return parser.ParseSource(miscFile, content);
						}

						if (language == ProjectLanguage.VisualBasic)
						{
							VbCodeBehindParser parser = new VbCodeBehindParser();
							return parser.ParseSource(miscFile, content);
						}
						return null;
					}

					/// <summary>
					/// Marks the given project file as new.
					/// </summary>
					/// <param name="projectFile"></param>
					public void MarkProjectFileAsNew(IProjectFile projectFile)
					{
						// The reparse is handed to the thread service by the file's full name;
						// nothing is parsed on the calling thread.
						IThreadService threadService = (IThreadService)ServiceManager.Services.GetService(typeof(IThreadService));
						threadService.RunProjectFileParseThread(projectFile.FullName);
					}

					/// <summary>
					/// Marks the given project file as removed.
					/// </summary>
					/// <param name="projectFile"></param>
					public void MarkProjectFileAsRemoved(IProjectFile projectFile)
					{}

					public void CollectParsingInformation()
					{}

					/// <summary>
					/// Creates a virtual IConstant instance
					/// </summary>
					/// <returns>The created instance.</returns>
					public IConstant CreateVirtualConstant(IProjectFile projectFile,
						MemberModifiers modifiers, string fullQualifiedName, ILiteral literal)
					{
						// A constant is built only when the literal sits directly in a member; the
						// member's own parent becomes the constant's parent. A null literal, or
						// one whose parent is not an IMember, gives null.
						if (literal != null)
						{
							IMember constantParent = literal.Parent as IMember;
							if (constantParent != null)
							{
								// The constant's type comes from the literal itself through
								// ConvertToReturnType.
								return new VirtualConstant(projectFile, constantParent.Parent,
									modifiers, literal.ConvertToReturnType(),
									fullQualifiedName, literal);
							}
						}
						return null;
					}

					/// <summary>
					/// Creates a comment instance.
					/// </summary>
					/// <param name="unit">The compilation unit of the comment.</param>
					/// <param name="parent">The comment owner.</param>
					/// <param name="text">The text of the comment.</param>
					/// <param name="region">The comment region.</param>
					/// <returns>The created comment.</returns>
					public IComment CreateComment(ICompilationUnit unit, object parent,
						string text, IRegion region)
					{
						// Parent is assigned after construction and is typed as object, so any
						// code element, or null, can own the comment.
						Comment2 comment = new Comment2(unit, region);
						comment.Parent = parent;
						comment.Text = text;
						return comment;
					}

					/// <summary>
					/// Creates a region which encapsulates the given interval.
					/// </summary>
					/// <param name="beginLine">The begin of the interval.</param>
					/// <param name="beginColumn">The begin column of the interval.</param>
					/// <param name="startOffset">The start offset of the interval.</param>
					/// <param name="endLine">The end of the interval.</param>
					/// <param name="endColumn">The end column of the interval.</param>
					/// <param name="endOffset">The end offset of the interval.</param>
					/// <returns>The associated region.</returns>
					public IRegion CreateRegion(int beginLine, int beginColumn, int startOffset,
						int endLine, int endColumn, int endOffset)
					{
						// GetCodeElementsFromRegion calls this with -1 for both offsets, since it
						// only has line and column values.
						return RegionFactory.CreateRegion(beginLine, beginColumn, startOffset, endLine,
							endColumn, endOffset);
					}

					/// <summary>
					/// Creates a virtual IParameter instance
					/// </summary>
					/// <returns>The created instance.</returns>
					public IParameter CreateVirtualParameter(IMember parent,
						IReturnType returnType, ParameterModifier modifier,
						string fullyQualifiedName)
					{
						return new VirtualParameter(parent, returnType, modifier, fullyQualifiedName);
					}

					/// <summary>
					/// Creates a virtual IProperty instance
					/// </summary>
					/// <returns>The created instance.</returns>
					public IVirtualProperty CreateVirtualProperty(IProjectFile projectFile,
						IType parent, MemberModifiers modifiers,
						IReturnType returnType, string fullyQualifiedName, int hasGetOrSet)
					{
						return new VirtualProperty(projectFile, parent, modifiers,
							returnType, fullyQualifiedName, hasGetOrSet);
					}

					/// <summary>
					/// Creates an anonymous type property
					/// </summary>
					/// <returns>The created instance.</returns>
					public IVirtualProperty CreateAnonymousTypeProperty(object member)
					{
						// Stays null when member is neither an IVariable nor an IField.
						IVirtualProperty anonymousTypeVariable = null;
						IVariable variable = member as IVariable;
						if (variable != null)
						{
							// For a variable, the project file and declaring type are reached
							// through variable.Parent, one level further up than for a field,
							// whose own ProjectFile and Parent are used.
							anonymousTypeVariable = new VirtualProperty(
								variable.Parent.ProjectFile,
								variable.Parent.Parent,
								MemberModifiers.Public,
								variable.ReturnType,
								variable.FullyQualifiedName,
								4);
							// Owner links the new property back to the variable or field it was
							// made from.
							anonymousTypeVariable.Owner = member;
						}
						else
						{
							IField field = member as IField;
							if (field != null)
							{
								anonymousTypeVariable = new VirtualProperty(
									field.ProjectFile,
									field.Parent,
									MemberModifiers.Public,
									field.ReturnType,
									field.FullyQualifiedName,
									4);
								anonymousTypeVariable.Owner = member;
							}
						}
						return anonymousTypeVariable;
					}

					/// <summary>
					/// Creates a virtual IReturnType instance. Useful for createing method
					/// return types or property types for code that is longer than
					/// one line, for ex: Collection&lt;KeyValuePair&lt;int, string &gt; &gt;
					/// </summary>
					/// <returns>The created instance.</returns>
					public IReturnType CreateVirtualReturnType(string fullyQualifiedName,
						int[] arrayDimensions, int pointerNestingLevel)
					{
						return new ReturnType(fullyQualifiedName, arrayDimensions,
							pointerNestingLevel);
					}

					/// <summary>
					/// Creates a virtual namespace instance.
					/// </summary>
					/// <param name="fullyQualifiedName">
					/// The full name of the namespace.
					/// </param>
					/// <returns>The associated INamespace instance.</returns>
					public INamespace CreateVirtualNamespace(string fullyQualifiedName)
					{
						return new VirtualNamespace(fullyQualifiedName);
					}

					/// <summary>
					/// Creates a virtual class instance.
					/// </summary>
					/// <param name="fullyQualifiedName">The full name of the class.</param>
					/// <returns>The associated IClassBase instance.</returns>
					public IClassBase CreateVirtualType(string fullyQualifiedName)
					{
						return new ExemptTypeB(fullyQualifiedName);
					}

					/// <summary>
					/// Creates a virtual IMethod instance.
					/// </summary>
					public IMethod CreateVirtualMethod(IProjectFile projectFile,
						IRegion region, IType parent, MemberModifiers modifiers,
						IReturnType returnType, string fullyQualifiedName,
						ParameterCollection parameters)
					{
						return new VirtualMethod(region, projectFile, parent, modifiers,
							returnType, fullyQualifiedName, parameters);
					}

					/// <summary>
					/// Creates a virtual IField instance.
					/// </summary>
					public IField CreateVirtualField(IRegion region, IProjectFile projectFile,
						IType parent, MemberModifiers modifiers,
						IReturnType returnType,
						string fullQualifiedName, IExpression initExpression)
					{
						return new VirtualField(region, projectFile, parent, modifiers,
							returnType, fullQualifiedName, initExpression);
					}

					/// <summary>
					/// Creates a system class stub.
					/// </summary>
					/// <param name="classInterface">The class to create the stub for.</param>
					/// <param name="databaseFileName">The file holding class parsing information.</param>
					/// <returns>The resulting stub.</returns>
					public ISystemClassStub CreateSystemClassStub(IClassInterface classInterface, string databaseFileName)
					{
						// The stub records which database file holds the class; GetSystemClass
						// later seeks to the stub's Offset in that file and reads the full class.
						return new DatabaseTypeRecord(classInterface, databaseFileName);
					}

					/// <summary>
					/// Creates a system class stub read from the given reader.
					/// </summary>
					public ISystemClassStub CreateSystemClassStub(System.IO.BinaryReader reader,
						string namespaceName, string databaseFileName)
					{
						// The stub's fields are read from the reader's current position; the
						// reader stays owned and closed by the caller.
						return new DatabaseTypeRecord(reader, namespaceName, databaseFileName);
					}

					/// <summary>
					/// Creates a system class for the given type.
					/// </summary>
					public ISystemClass CreateSystemClass(Type systemType, ClassListDictionary systemClasses)
					{
						// The given dictionary is handed to the reflected class; it need not be
						// this service's own SystemClasses table.
						return new ReflectedClass(systemType, systemClasses);
					}

				#endregion Parsing Methods

				#region Parser Information Methods

					/// <summary>
					/// Removes the namespace information of a renamed namespace.
					/// </summary>
					/// <param name="projectFile"></param>
					/// <param name="codeElement"></param>
					/// <param name="newName"></param>
					public void CleanupParserInformation(IProjectFile projectFile, object codeElement,
						string newName)
					{
						// Only namespace declarations are handled; any other code element, or a
						// null project file, changes nothing.
						if (projectFile != null)
						{
							IProject project = projectFile.Project;
							bool isCaseSensitive = project.CaseSensitive;
							INamespaceDeclaration nsDeclaration = codeElement as INamespaceDeclaration;
							if (nsDeclaration != null)
							{
								// The new full name keeps every segment before the last dot and
								// swaps the last one: "A.B.C" renamed to "D" gives "A.B.D", while
								// a name with no dot, such as "C", simply becomes "D".
								string nsName = nsDeclaration.FullyQualifiedName;
								// set new name
								string newNsName = nsName.LastIndexOf('.') > 0 ?
									nsName.Substring(0, nsName.LastIndexOf('.') + 1) + newName :
									newName;
								// The old entry is removed only when the new name is already
								// registered; otherwise the old namespace stays as it is.
								if (GetNamespace(newNsName, project, isCaseSensitive) != null)
								{
									INamespace @namespace = GetNamespace(nsName, project, isCaseSensitive);
									if (@namespace != null)
									{
										// RemoveNamespace unregisters the old namespace's types
										// and inner namespaces as well as the namespace itself.
										RemoveNamespace(@namespace, project, isCaseSensitive);
									}
								}
							}
						}
					}

					/// <summary>
					/// Removes the parse information associated to the given project file.
					/// </summary>
					/// <param name="projectFile">The <see cref="IProjectFile"/> whose information is removed.</param>
					public void RemoveProjectFileFromParseInformation(IProjectFile projectFile)
					{
						// Errors are logged, not thrown, so a failure while removing one file does
						// not abort the caller.
						try
						{
							if (projectFile != null)
							{
								if (parseInformationList != null)
								{
									if (parseInformationList.Count > 0)
									{
										// GetCompilationUnitFromProjectFile goes through
										// GetParseInformation, which parses the file when no unit
										// is stored, so a file that has no stored unit yet is
										// parsed here before being removed.
										ICompilationUnit compilationUnit = GetCompilationUnitFromProjectFile(projectFile);
										if (compilationUnit != null)
										{
											// Empties the unit, unregisters its types and drops
											// the file's entry from parseInformationList.
											ClearCompilationUnit(compilationUnit, projectFile);
										}
									}
								}
							}
						}
						catch (System.Exception ex1)
						{
							UnhandledExceptionManager.LogExceptionHandler(ex1);
						}
					}

					/// <summary>
					/// Empties every per-file collection of the unit, then unregisters its types
					/// while TypesTable still lists them, and only then empties TypesTable.
					/// RecursiveClean walks TypesTable, so clearing it before that call would leave
					/// every type registered.
					/// </summary>
					private void ClearCompilationUnit(ICompilationUnit compilationUnit, IProjectFile projectFile)
					{
						// Each collection is skipped when null and cleared only when it holds
						// something; the same pattern repeats for every collection below.
						if (compilationUnit.MiscComments != null)
							if (compilationUnit.MiscComments.Count > 0) compilationUnit.MiscComments.Clear();

						if (compilationUnit.XmlComments != null)
							if (compilationUnit.XmlComments.Count > 0) compilationUnit.XmlComments.Clear();

						if (compilationUnit.HtmlComments != null)
							if (compilationUnit.HtmlComments.Count > 0) compilationUnit.HtmlComments.Clear();

						if (compilationUnit.AspNetComments != null)
							if (compilationUnit.AspNetComments.Count > 0) compilationUnit.AspNetComments.Clear();

						if (compilationUnit.Literals != null)
							if (compilationUnit.Literals.Count > 0) compilationUnit.Literals.Clear();

						if (compilationUnit.PPRegions != null)
							if (compilationUnit.PPRegions.Count > 0) compilationUnit.PPRegions.Clear();

						if (compilationUnit.UsingDirectives != null)
							if (compilationUnit.UsingDirectives.Count > 0) compilationUnit.UsingDirectives.Clear();

						if (compilationUnit.DefineConstants != null)
							if (compilationUnit.DefineConstants.Count > 0) compilationUnit.DefineConstants.Clear();

						if (compilationUnit.AssemblyAttributes != null)
							if (compilationUnit.AssemblyAttributes.Count > 0) compilationUnit.AssemblyAttributes.Clear();

						if (compilationUnit.AspNetPageSpecificAttributes != null)
							if (compilationUnit.AspNetPageSpecificAttributes.Count > 0) compilationUnit.AspNetPageSpecificAttributes.Clear();

						if (compilationUnit.Tokens != null)
							if (compilationUnit.Tokens.Count > 0) compilationUnit.Tokens.Clear();

						if (compilationUnit.GlobalAttributes != null)
							if (compilationUnit.GlobalAttributes.Count > 0) compilationUnit.GlobalAttributes.Clear();

						if (compilationUnit.WithExpressions != null)
							if (compilationUnit.WithExpressions.Count > 0) compilationUnit.WithExpressions.Clear();

						compilationUnit.TypeMembersTable.Clear();

						// Besides unregistering types, this removes the file's entry from
						// parseInformationList.
						RecursiveClean(compilationUnit, projectFile);

						compilationUnit.TypesTable.Clear();
					}

					/// <summary>
					/// Types declared in several files only lose this file's declaration; types
					/// declared only here are removed from every table (see RemoveClassIfEmpty).
					/// </summary>
					private void RecursiveClean(ICompilationUnit unit, IProjectFile projectFile)
					{
						try
						{
							if (unit != null)
							{
								// Works on a copy because RemoveTypeFromParsings removes entries
								// from unit.TypesTable while the loop runs, which would shift the
								// positions of the live list.
								ClassBaseCollection typesTable = new ClassBaseCollection(unit.TypesTable.Count);
								typesTable.AddRange(unit.TypesTable);
								int countParse = typesTable.Count;
								for (int k = 0; k < countParse; k++)
								{
									IClassBase currentClass = typesTable[k];
									RemoveClassIfEmpty(projectFile, currentClass);
								}
							}
						}
						finally
						{
							// Runs in finally, so the file's parse entry is dropped even if
							// removing a type throws; projectFile must not be null here or this
							// step throws.
							lock (parseInformationList)
							{
								parseInformationList.Remove(projectFile.Key);
							}
						}
					}

					/// <summary>
					/// Adds to the given usings the namespaces of the types used in the signatures
					/// of the given members.
					/// </summary>
					/// <param name="currentType"></param>
					/// <param name="members"></param>
					/// <param name="usings"></param>
					public void PopulateUsingFromInterfaceMembersSignature(IClassInterface currentType,
						MemberCollection members, UsingMemberListDictionary usings)
					{
						// For each member the return type is resolved in the file that declares
						// the member; only when it resolves are the member's parameter types added
						// too.
						if (currentType != null)
						{
							if (members != null)
							{
								//the namespace the type is declared in
								string currentNsName = currentType.TypeDeclarations.FirstDeclaration.NamespaceDeclaration.FullyQualifiedName;
								int memberCount = members.Count;
								// Case sensitivity follows the project of the type's first
								// declaration.
								bool isCaseSensitive = currentType.TypeDeclarations.FirstDeclaration.Unit.Project.CaseSensitive;

								for (int k = 0; k < memberCount; k++)
								{
									IMember currentMember = members[k];
									// get the declarations associated with this member
									ITypeDeclaration ntd = currentType.TypeDeclarations[currentMember.ProjectFile.FullName];
									IReturnType returnType = currentMember.ReturnType;
									if (returnType != null)
									{
										IClassBase referencedType = returnType.FindType(ntd, currentMember, isCaseSensitive, true);
										if (referencedType != null)
										{
											PopulateUsingFromType(returnType, referencedType, currentNsName, usings, isCaseSensitive);
											IParameters memParameters = currentMember as IParameters;
											if (memParameters != null)
											{
												PopulateTypeFromParameterUsings(referencedType, currentNsName, ntd, memParameters.Parameters,
													usings, isCaseSensitive);
											}
										}
									}
								}
							}
						}
					}

					/// <summary>
					/// Adds a using for referencedType's namespace unless that namespace is empty
					/// or equal to currentNsName. For nested types it also rewrites
					/// returnType.FullyQualifiedName as a side effect.
					/// </summary>
					private static void PopulateUsingFromType(IReturnType returnType, IClassBase referencedType,
						string currentNsName, UsingMemberListDictionary usings, bool isCaseSensitive)
					{
						if (referencedType != null)
						{
							string nsName = referencedType.TypeDeclarations.FirstDeclaration.NamespaceDeclaration.FullyQualifiedName;
							// cater for nested classes
							if (referencedType.Parent != null)
							{
								returnType.FullyQualifiedName = referencedType.Name;
								while (referencedType.Parent != null)
								{
									returnType.FullyQualifiedName = referencedType.Parent.Name + "." + returnType.FullyQualifiedName;
									referencedType = referencedType.Parent as IClassBase;
								}
								nsName = referencedType.TypeDeclarations.FirstDeclaration.NamespaceDeclaration.FullyQualifiedName;
							}

							// In case-insensitive projects the key is lowercased with the
							// invariant culture, so "System.IO" and "system.io" share one entry;
							// the UsingMember itself keeps the original spelling.
							string nsNameCaseInsensitive = nsName.ToLower(System.Globalization.CultureInfo.InvariantCulture);
							// Types in the global namespace have an empty namespace name and
							// produce no using.
							if (nsName.Length > 0)
							{
								if (string.Compare(currentNsName, nsName, isCaseSensitive ?
									StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) != 0)
								{
									// The Contains check keeps one using per namespace however
									// many members refer to it.
									if (!usings.Contains(isCaseSensitive ? nsName : nsNameCaseInsensitive))
									{
										IUsingMember currentUsing = new UsingMember(null, nsName);
										usings.Add(isCaseSensitive ? nsName : nsNameCaseInsensitive, currentUsing);
									}
								}
							}
						}
					}


					/// <summary>
					/// The resultType argument is overwritten for each parameter; the value passed
					/// in is not read.
					/// </summary>
					private static void PopulateTypeFromParameterUsings(IClassBase resultType, string currentNsName,
						ITypeDeclaration currentCu, ParameterCollection parameters,
						UsingMemberListDictionary usings, bool isCaseSensitive)
					{
						int parameterCount = parameters.Count;

						for (int z = 0; z < parameterCount; z++)
						{
							IParameter currentParameter = parameters[z];
							IReturnType returnType = currentParameter.ReturnType;
							// Each parameter's type is resolved in the context of the parameter's
							// owner; parameters whose type does not resolve are skipped.
							resultType = returnType.FindType(currentCu, currentParameter.Parent, isCaseSensitive, true);

							if (resultType != null)
							{
								PopulateUsingFromType(returnType, resultType, currentNsName, usings, isCaseSensitive);
							}
						}
					}

					/// <summary>
					/// Descends through nested types that contain the position and returns the
					/// innermost. For a caret inside Deep nested in Inner nested in Outer, the
					/// calls go Outer, Inner, Deep and return Deep; recursion ends when no inner
					/// type matches.
					/// </summary>
					private IClassBase IterateProjectAndSolution(IProjectFile projectFile, IClassBase newClass, int line, int column)
					{
						IClassBase checkerClass = newClass.InnerTypeMembers.SearchByLineAndColumn(projectFile, line, column);

						if (checkerClass != null)
						{
							return IterateProjectAndSolution(projectFile, checkerClass, line, column);
						}
						return newClass;
					}

					/// <summary>
					/// Gets the comments of the given region of the compilation unit.
					/// </summary>
					/// <param name="projectFile">The <see cref="IProjectFile"/>.</param>
					/// <param name="region">The
					/// <see cref="IRegion"/>
					/// in the file to search.
					/// </param>
					/// <returns>An array of
					/// <see cref="IComment"/> instances.
					/// </returns>
					public IComment[] GetCommentsFromRegion(IProjectFile projectFile, IRegion region)
					{
						// An array is always returned: it is empty for a null file, a missing unit
						// or any exception.
						Collection<IComment> result = new Collection<IComment>();

						if (projectFile != null)
						{
							try
							{
								ICompilationUnit cu = GetCompilationUnitFromProjectFile(projectFile);
								if (cu != null)
								{
									// Ordinary comments take priority; XML doc comments are
									// searched only when none of those were found.
									CommentCollection commentCol = cu.MiscComments.SearchByRegion(region);
									if (commentCol != null)
									{
										int commentColCount = commentCol.Count;
										for (int j = 0; j < commentColCount; j++)
										{
											result.Add(commentCol[j]);
										}
									}
									if (result.Count == 0)
									{
										CommentCollection xcm = cu.XmlComments.SearchByRegion(region);
										if (xcm != null)
										{
											int commentColCount = xcm.Count;
											for (int j = 0; j < commentColCount; j++)
											{
												result.Add(xcm[j]);
											}
										}
									}
								}
							}
							catch (Exception ex1)
							{
								((IHandledExceptionService)ServiceManager.Services.GetService(typeof(
									IHandledExceptionService))).LogExceptionHandler(ex1);
							}
						}

						// Copied to a plain array so callers get an IComment[] rather than the
						// collection.
						IComment[] resultArray = new IComment[result.Count];
						result.CopyTo(resultArray, 0);
						return resultArray;
					}

					/// <summary>
					/// Gets all the code elements from the parse information that are between the two
					/// lines.
					/// </summary>
					/// <param name="projectFile">The <see cref="IProjectFile"/>.</param>
					/// <param name="region">The
					/// <see cref="IRegion"/>
					/// in the file to search.
					/// </param>
					/// <returns>An array of
					/// <see cref="object"/> instances.
					/// </returns>
					public object[] GetCodeElementsFromRegion(IProjectFile projectFile, IRegion region)
					{
						// A null region gives null here, while the other overloads give an empty
						// array.
						if (region != null)
						{
							return GetCodeElementsFromRegion(projectFile, region.StartLine, region.StartColumn,
								region.EndLine, region.EndColumn);
						}
						return null;
					}
					/// <summary>
					/// Gets all the code elements from the parse information that are between the two
					/// lines.
					/// </summary>
					/// <param name="projectFile">The <see cref="IProjectFile"/>.</param>
					/// <param name="startLine">Start line to search.</param>
					/// <param name="startColumn">Start column to search.</param>
					/// <param name="endLine">End line to search.</param>
					/// <param name="endColumn">End column to search.</param>
					/// <returns>An array of
					/// <see cref="object"/> instances.
					/// </returns>
					public object[] GetCodeElementsFromRegion(IProjectFile projectFile,
						int startLine, int startColumn, int endLine, int endColumn)
					{
						// Same search with XML doc comments left out.
						return GetCodeElementsFromRegion(projectFile, startLine, startColumn,
							endLine, endColumn, false);
					}
					/// <summary>
					/// Gets all the code elements from the parse information that are between the two
					/// lines.
					/// </summary>
					/// <param name="projectFile">The <see cref="IProjectFile"/>.</param>
					/// <param name="startLine">Start line to search.</param>
					/// <param name="startColumn">Start column to search.</param>
					/// <param name="endLine">End line to search.</param>
					/// <param name="endColumn">End column to search.</param>
					/// <param name="searchInXmlComments">Search for code elements in xml comments.</param>
					/// <returns>An array of
					/// <see cref="object"/> instances.
					/// </returns>
					public object[] GetCodeElementsFromRegion(IProjectFile projectFile,
						int startLine, int startColumn, int endLine, int endColumn,
						bool searchInXmlComments)
					{
						// Gathers types and members in the region, then, on request, the code
						// elements owned by XML comments. The result is never null.
						ArrayList result = new ArrayList();

						if (projectFile != null)
						{
							try
							{
								ICompilationUnit compilationUnit = GetCompilationUnitFromProjectFile(projectFile);
								if (compilationUnit != null)
								{
									// Offsets are unknown here, so -1 is passed for both.
									IRegion region = CreateRegion(startLine, startColumn, -1, endLine,
										endColumn, -1);
									ClassBaseCollection foundClasses =
										compilationUnit.TypesTable.SearchByRegion(projectFile, region);
									if (foundClasses != null)
									{
										int foundClassesCount = foundClasses.Count;
										for (int i = 0; i < foundClassesCount; i++)
										{
											result.Add(foundClasses[i]);
										}
									}
									MemberCollection foundMembers =
										compilationUnit.TypeMembersTable.SearchByRegion(projectFile.FullName, region);
									if (foundMembers != null)
									{
										int foundMemberCount = foundMembers.Count;
										for (int i = 0; i < foundMemberCount; i++)
										{
											result.Add(foundMembers[i]);
										}
									}
									//search also in comments, usefull for generating xml comments
									if (searchInXmlComments)
									{
										// Up to three tries, in order: comments inside the region,
										// then at its start, then at its end. A later try runs
										// only when the earlier ones found no comments at all; a
										// comment that was found but has no parent still counts as
										// found.
										if (compilationUnit.XmlComments != null)
										{
											bool commentsFound = false;
											CommentCollection xcm = compilationUnit.XmlComments.SearchByRegion(region);
											if (xcm != null && xcm.Count > 0)
											{
												commentsFound = true;
												for (int i = 0; i < xcm.Count; i++)
												{
													IComment xmlComment = xcm[i];
													if (xmlComment.Parent != null)
													{
														result.Add(xmlComment.Parent);
														// Only the first comment that has a parent
														// contributes its owner.
														break;
													}
												}
											}

											if (!commentsFound)
											{
												xcm = compilationUnit.XmlComments.SearchByLineColumn(region.StartLine, region.StartColumn);
												if (xcm != null && xcm.Count > 0)
												{
													commentsFound = true;
													for (int i = 0; i < xcm.Count; i++)
													{
														IComment xmlComment = xcm[i];
														if (xmlComment.Parent != null)
														{
															result.Add(xmlComment.Parent);
															break;
														}
													}
												}
											}

											if (!commentsFound)
											{
												xcm = compilationUnit.XmlComments.SearchByLineColumn(region.EndLine, region.EndColumn);

												if (xcm != null)
												{
													for (int i = 0; i < xcm.Count; i++)
													{
														IComment xmlComment = xcm[i];
														if (xmlComment.Parent != null)
														{
															result.Add(xmlComment.Parent);
															break;
														}
													}
												}
											}
										}
									}
								}
							}
							catch (Exception ex1)
							{
								((IHandledExceptionService)ServiceManager.Services.GetService(
									typeof(IHandledExceptionService))).LogExceptionHandler(ex1);
							}
						}
						object[] returnArray = new object[result.Count];
						result.CopyTo(returnArray);
						return returnArray;
					}

					/// <summary>
					/// Gets the using directive from the given cursor position.
					/// </summary>
					/// <param name="projectFile">The <see cref="IProjectFile"/>.</param>
					/// <param name="curLine">Current line to search</param>
					/// <param name="curColumn">Current column to search</param>
					/// <returns>The associated
					/// <see cref="IUsing"/>
					/// instance.
					/// </returns>
					public IUsing GetUsingFromCursorPosition(IProjectFile projectFile, int curLine, int curColumn)
					{
						// Returns the first using whose region contains the position;
						// IsInsideRegion returns 0 for inside. Errors are swallowed and give null.
						if (projectFile != null)
						{
							try
							{
								ICompilationUnit compilationUnit = GetCompilationUnitFromProjectFile(projectFile);
								if (compilationUnit != null)
								{
									foreach (IUsing currentUsing in compilationUnit.UsingDirectives.Values)
									{
										if (currentUsing.Region != null)
										{
											// IsInsideRegion takes the column before the line.
											if (currentUsing.Region.IsInsideRegion(curColumn, curLine) == 0)
												return currentUsing;
										}
									}
								}
							}
							catch (System.Exception)
							{}
						}
						return null;
					}

					/// <summary>
					/// Gets the code object from the given curosr position.
					/// </summary>
					/// <param name="projectFile">The <see cref="IProjectFile"/>.</param>
					/// <param name="curLine">Current line to search</param>
					/// <param name="curColumn">Current column to search</param>
					/// <returns>The associated object instance.</returns>
					public object GetObjectFromCursorPosition(IProjectFile projectFile, int curLine,
						int curColumn)
					{
						// Searches without an offset and without the XML comment flag.
						return GetObjectFromCursorPosition(projectFile, curLine, curColumn, false);
					}

					/// <summary>
					/// Gets the code object from the given curosr position.
					/// </summary>
					/// <param name="projectFile">The <see cref="IProjectFile"/>.</param>
					/// <param name="curLine">Current line to search</param>
					/// <param name="curColumn">Current column to search</param>
					/// <param name="searchInXmlComments">Search for code elements in xml comments.</param>
					/// <returns>The associated object instance.</returns>
					public object GetObjectFromCursorPosition(IProjectFile projectFile, int curLine, int curColumn,
						bool searchInXmlComments)
					{
						// -1 stands for an unknown character offset.
						return GetObjectFromCursorPosition(projectFile, curLine, curColumn, -1, searchInXmlComments);
					}

					/// <summary>
					/// Gets the code object from the given curosr position.
					/// </summary>
					/// <param name="projectFile">The <see cref="IProjectFile"/>.</param>
					/// <param name="curLine">Current line to search.</param>
					/// <param name="curColumn">Current column to search.</param>
					/// <param name="curOffset">The current char offset in the document.</param>
					/// <param name="searchInXmlComments">Search for code elements in xml comments.</param>
					/// <returns>The associated object instance.</returns>
					public object GetObjectFromCursorPosition(IProjectFile projectFile, int curLine, int curColumn,
						int curOffset, bool searchInXmlComments)
					{
						// First match wins. Script functions (innermost first) and script
						// variables come first, then the compilation unit. For the Unity language
						// value the order is comment owner, variable, function, any member, then
						// type. For other languages it is XML comment owner, member (or an
						// anonymous method or local function inside it), partial method, innermost
						// type, then namespace declaration. Null when nothing matches or on error.
						if (projectFile != null)
						{
							try
							{
								// return the script method if the line and column is inside script function
								if (projectFile.Script != null)
								{
									// The script part of the file is checked before the
									// compilation unit is even fetched.
									IScriptFunction scriptFunction = SearchFunctionScriptFiles(projectFile.Script.Functions,
										curLine, curColumn);
									if (scriptFunction != null)
									{
										return scriptFunction;
									}
									IScriptVariable scriptVar = projectFile.Script.Variables.SearchByLineAndColumn(curLine,
										curColumn);
									if (scriptVar != null)
									{
										return scriptVar;
									}
								}

								// May parse the file on demand through GetParseInformation, and
								// that parse covers only the C# and VB language flags.
								ICompilationUnit cu = GetCompilationUnitFromProjectFile(projectFile);
								if (cu != null)
								{
									if (cu.Language == ProjectLanguage.Unity)
									{
										ITypeScriptCompilationUnit unityCU = cu as ITypeScriptCompilationUnit;
										if (unityCU != null)
										{
											CommentCollection comments = unityCU.Comments;
											if (comments != null)
											{
												comments = comments.SearchByLineColumn(curLine,
													curColumn);
												if (comments != null)
												{
													if (comments.Count > 0)
													{
														// The last entry in the matching comments is taken,
														// and only when it has a parent.
														if (comments[comments.Count - 1].Parent != null)
															return comments[comments.Count - 1].Parent;
													}
												}
											}
											ITypeScriptVariable scriptVariable = unityCU.Variables.SearchByLineAndColumn(curLine, curColumn);
											if (scriptVariable != null)
											{
												return scriptVariable;
											}
											ITypeScriptMember scriptMember = unityCU.Functions.SearchByLineAndColumn(curLine, curColumn);
											if (scriptMember != null)
											{
												return scriptMember;
											}
											scriptMember = SearchFunctionUnityCompilationUnit(unityCU.AllMembers, curLine, curColumn);
											if (scriptMember != null)
											{
												return scriptMember;
											}
											ITypeScriptType scriptType = SearchFunctionUnityCompilationUnit(unityCU.Types, curLine, curColumn);
											if (scriptType != null)
											{
												return scriptType;
											}
										}
									}
									else
									{
										// A position inside an XML doc comment resolves to the
										// element the comment documents, before any member or type
										// lookup.
										CommentCollection comments = cu.XmlComments;
										//eat the xml comments for this code element
										if (comments != null)
										{
											comments = comments.SearchByLineColumn(curLine, curColumn);
											if (comments != null)
											{
												if (comments.Count > 0)
												{
													if (comments[comments.Count - 1].Parent != null)
														return comments[comments.Count - 1].Parent;
												}
											}
										}

										// Members are searched before types, so a caret inside a
										// method body returns the method, not the class around it.
										IMember member = cu.TypeMembersTable.SearchByLineAndColumn(projectFile.FullName, curLine, curColumn);
										if (member != null)
										{
											// Anonymous methods are checked before local
											// functions; both searches recurse into nested ones
											// first, so the deepest match wins.
											IMember childMember = SearchContainedAnonymousMethod(member.AnonymousMethods, projectFile, curLine, curColumn);
											if (childMember != null)
											{
												return childMember;
											}

											childMember = SearchContainedLocalFunction(member.LocalFunctions, projectFile, curLine, curColumn);
											if (childMember != null)
											{
												return childMember;
											}

											return member;
										}

										IClassBase type = cu.TypesTable.SearchByLineAndColumn(projectFile,
											curLine, curColumn);
										if (type != null)
										{
											// A caret on one of the type's partial method
											// declarations in this file returns that declaration
											// instead of the type.
											if (type is IClassInterface)
											{
												IMethod ifaceMethod = SearchContainedMethod(projectFile, (type as IClassInterface).PartialMethodDeclarations,
													curLine, curColumn);
												if (ifaceMethod != null)
												{
													return ifaceMethod;
												}
											}
											// Otherwise the innermost nested type that contains
											// the position is returned.
											return IterateProjectAndSolution(projectFile, type,
												curLine, curColumn);
										}

										// A namespace declaration is the last fallback, for
										// positions outside every type.
										INamespaceDeclaration nd = cu.NamespaceDeclarations.SearchByLineAndColumn(projectFile, curLine, curColumn);
										if (nd != null)
										{
											return nd;
										}
									}
								}
							}
							catch (Exception ex1)
							{
								((IHandledExceptionService)ServiceManager.Services.GetService(
									typeof(IHandledExceptionService))).HandledExceptionHandler(ex1);
							}
						}
						return null;
					}

					/// <summary>
					/// Returns the innermost script function that contains the position by
					/// recursing into InnerFunctions; a caret in g declared inside f returns g.
					/// Null when no function at this level contains it.
					/// </summary>
					private IScriptFunction SearchFunctionScriptFiles(ScriptFunctionCollection col, int curLine,
						int curColumn)
					{
						IScriptFunction scriptFunction = col.SearchByLineAndColumn(curLine, curColumn);
						if (scriptFunction != null)
						{
							if (scriptFunction.InnerFunctions != null)
							{
								if (scriptFunction.InnerFunctions.Count > 0)
								{
									IScriptFunction childFunction = SearchFunctionScriptFiles(
										scriptFunction.InnerFunctions, curLine, curColumn);
									if (childFunction != null)
									{
										return childFunction;
									}
								}
							}
							return scriptFunction;
						}
						return null;
					}

					/// <summary>
					/// Searches a single level only; nested members are not descended into.
					/// </summary>
					private ITypeScriptMember SearchFunctionUnityCompilationUnit(TypeScriptMemberCollection col, int curLine,
						int curColumn)
					{
						ITypeScriptMember member = col.SearchByLineAndColumn(curLine, curColumn);
						if (member != null)
						{
							return member;
						}
						return null;
					}

					/// <summary>
					/// Type counterpart of the overload above, also single level.
					/// </summary>
					private ITypeScriptType SearchFunctionUnityCompilationUnit(TypeScriptTypeCollection col,
						int curLine, int curColumn)
					{
						ITypeScriptType member = col.SearchByLineAndColumn(curLine, curColumn);
						if (member != null)
						{
							return member;
						}
						return null;
					}

					/// <summary>
					/// Gets the objects from the given selection
					/// </summary>
					/// <param name="projectFile"></param>
					/// <param name="region"></param>
					/// <returns></returns>
					public object GetObjectFromSelection(IProjectFile projectFile, IRegion region)
					{
						// Collects every element whose region lies inside the selection and
						// returns them as an object[] sorted by region, even though the declared
						// return type is object.
						ArrayList result = new ArrayList();
						if (projectFile != null)
						{
							try
							{
								ICompilationUnit cu = GetCompilationUnitFromProjectFile(projectFile);
								if (cu != null)
								{
									if (cu.Language == ProjectLanguage.Unity)
									{
										ITypeScriptCompilationUnit unityCU = cu as ITypeScriptCompilationUnit;
										if (unityCU != null)
										{
											TypeScriptMemberCollection allMembers = unityCU.AllMembers;
											if (allMembers != null)
											{
												// The count is read once at loop start; items are
												// only read, never removed, so it stays valid.
												for (int i = allMembers.Count, k = 0; k < i; k++)
												{
													ITypeScriptMember item = allMembers[k];
													if (item != null)
													{
														if (region.IsInsideRegion(item.Region))
														{
															result.Add(item);
														}
													}
												}
											}

											TypeScriptTypeCollection customTypes = unityCU.Types;
											if (customTypes != null)
											{
												for (int i = customTypes.Count, k = 0; k < i; k++)
												{
													ITypeScriptType item = customTypes[k];
													if (item != null)
													{
														if (region.IsInsideRegion(item.Region))
														{
															result.Add(item);
														}
													}
												}
											}

											TypeScriptMemberCollection functions = unityCU.Functions;
											if (functions != null)
											{
												for (int i = functions.Count, k = 0; k < i; k++)
												{
													ITypeScriptMember item = functions[k];
													if (item != null)
													{
														if (region.IsInsideRegion(item.Region))
														{
															result.Add(item);
														}
													}
												}
											}

											TypeScriptVariableCollection variables = unityCU.Variables;
											if (variables != null)
											{
												for (int i = variables.Count, k = 0; k < i; k++)
												{
													ITypeScriptVariable item = variables[k];
													if (item != null)
													{
														if (region.IsInsideRegion(item.Region))
														{
															result.Add(item);
														}
													}
												}
											}
										}
									}
									else
									{
										// Every member of every type in the unit is tested against
										// the selection.
										MemberCollectionDictionary types = cu.TypeMembersTable;
										if (types != null)
										{
											for (int i = types.Count, k = 0; k < i; k++)
											{
												MemberCollection members = types[k];
												if (members != null)
												{
													for (int j = members.Count, l = 0; l < j; l++)
													{
														IMember member = members[l];
														if (member != null)
														{
															if (region.IsInsideRegion(member.Region))
															{
																result.Add(member);
															}
														}
													}
												}
											}
										}

										// For types, the declaration in this file is added rather
										// than the type itself, so a partial type contributes only
										// this file's part.
										ClassBaseCollection types2 = cu.TypesTable;
										if (types2 != null)
										{
											for (int i = types2.Count, k = 0; k < i; k++)
											{
												IClassBase type = types2[k];
												if (type != null)
												{
													if (type.TypeDeclarations != null)
													{
														if (type.TypeDeclarations.Contains(projectFile.FullName))
														{
															ITypeDeclaration td = type.TypeDeclarations[projectFile.FullName];
															if (td != null)
															{
																if (region.IsInsideRegion(td.Region))
																{
																	result.Add(td);
																}
															}
														}
													}
												}
											}
										}
									}
								}
								else if (projectFile.Script != null)
								{
									PopulateVariablesFromRegion(projectFile.Script.Variables, region, result);
									PopulateFunctionsFromRegion(projectFile.Script.Functions, region, result);
								}
							}
							catch (System.Exception ex1)
							{
								((IHandledExceptionService)ServiceManager.Services.GetService(
									typeof(IHandledExceptionService))).HandledExceptionHandler(ex1);
							}
						}
						// RegionSortComparer casts every non-null element to IScope, so every kind
						// of object added to result must implement IScope. The sort runs outside
						// the try block, so a cast failure reaches the caller.
						result.Sort(new RegionSortComparer());
						object[] resultArray = new object[result.Count];
						result.CopyTo(resultArray, 0);
						return resultArray;
					}

					/// <summary>
					/// Gets the list of script variables that are located inside the given text selection.
					/// </summary>
					/// <param name="vars">The list of variables.</param>
					/// <param name="region">The selected section of text.</param>
					/// <param name="list">The resulting list of code objects.</param>
					public void PopulateVariablesFromRegion(ScriptVariableCollection vars, IRegion region,
						ArrayList list)
					{
						// A null collection adds nothing; variables without a region are skipped.
						// region must not be null.
						if (vars != null)
						{
							int limit = vars.Count;
							for (int i = 0; i < limit; i++)
							{
								IScriptVariable variable = vars[i];
								if (variable.Region != null)
								{
									if (region.IsInsideRegion(variable.Region))
									{
										list.Add(variable);
									}
								}
							}
						}
					}


					/// <summary>
					/// Gets the list of functions that are located inside the given text selection.
					/// </summary>
					/// <param name="functions">The list of functions.</param>
					/// <param name="region">The selected section of text.</param>
					/// <param name="list">The resulting list of code objects.</param>
					public void PopulateFunctionsFromRegion(ScriptFunctionCollection functions, IRegion region,
						ArrayList list)
					{
						// Inner functions are visited only when their outer function lies inside
						// the selection, and they are added right after it, so the list is in
						// depth-first order until the caller sorts it.
						if (functions != null)
						{
							int limit = functions.Count;
							for (int i = 0; i < limit; i++)
							{
								IScriptFunction function = functions[i];
								if (function.Region != null)
								{
									if (region.IsInsideRegion(function.Region))
									{
										list.Add(function);

										if (function.InnerFunctions != null)
										{
											if (function.InnerFunctions.Count > 0)
											{
												PopulateFunctionsFromRegion(function.InnerFunctions, region,
													list);
											}
										}
									}
								}
							}
						}
					}

					/// <summary>
					/// Gets all the parsed compilation units.
					/// </summary>
					/// <returns></returns>
					public CompilationUnitCollection GetAllCompilationUnits()
					{
						// A snapshot taken under the list lock; the units themselves are shared,
						// not copied. Entries whose compilation unit is null are left out.
						CompilationUnitCollection units = new CompilationUnitCollection();
						lock (parseInformationList)
						{
							int count = parseInformationList.Count;
							for (int i = 0; i < count; i++)
							{
								ICompilationUnit compilationUnit = parseInformationList[i].CompilationUnit;
								if (compilationUnit != null)
								{
									units.Add(compilationUnit);
								}
							}
						}
						return units;
					}

				#endregion Parser Information Methods

				#region Namespace, Class and File Methods

					/// <summary>
					/// Clears all the parsed information.
					/// </summary>
					public void Clear(bool clearFilesCheckSum)
					{
						// This overload always clears system types too.
						Clear(clearFilesCheckSum, true);
					}

					/// <summary>
					/// Clears all the parsed information.
					/// </summary>
					/// <param name="clearFilesCheckSum">
					/// Indicates if the checksum of each file should be reset (which forces
					/// reparsing).
					/// </param>
					/// <param name="clearSystemTypes">
					/// Indicates if cached system types should be cleared as well.
					/// </param>
					public void Clear(bool clearFilesCheckSum, bool clearSystemTypes)
					{
						// Each table is cleared under its own lock, one at a time and never
						// nested, so another thread can see a partly cleared model between steps.
						lock (namespaces)
						{
							if (namespaces != null)
							{
								if (clearSystemTypes)
								{
									namespaces.Clear();
								}
								else
								{
									// Keeps the namespaces that hold system types when the system
									// class cache is kept.
									namespaces.RemoveNonSystemTypes();
								}
							}
						}

						lock(classes)
						{
							if (classes != null)
							{
								// Project classes are always cleared; system classes below only
								// when clearSystemTypes is true.
								classes.Clear();
							}
						}

						lock(systemClasses)
						{
							if (clearSystemTypes)
							{
								if (systemClasses != null)
								{
									systemClasses.Clear();
								}
							}
						}

						lock(delegates)
						{
							if(delegates != null)
							{
								delegates.Clear();
							}
						}

						lock(enums)
						{
							if (enums != null)
							{
								enums.Clear();
							}
						}

						lock(typeParameters)
						{
							if (typeParameters != null)
							{
								typeParameters.Clear();
							}
						}

						lock(parseInformationList)
						{
							if (parseInformationList != null)
							{
								// The checksum flag is passed on; ParseFile's up-to-date test
								// compares against the hashes kept in these entries.
								parseInformationList.Clear(clearFilesCheckSum);
							}
						}

						lock(genericArguments)
						{
							if (genericArguments != null)
							{
								genericArguments.Clear();
							}
						}
					}

					/// <summary>
					/// Adds a system class of type not stored in memory, only in the database.
					/// </summary>
					/// <param name="addedClass">The class to add.</param>
					public void AddSystemClassToParsings(IClassBase addedClass)
					{
						// Registers a class in a namespace node and in the system class table. The
						// namespace is matched case-sensitively and, when missing, created without
						// a project.
						if (addedClass != null)
						{
							INamespaceDeclaration nsDecl = addedClass.TypeDeclarations.FirstDeclaration.NamespaceDeclaration;
							INamespace currentNS = null;

							lock (namespaces)
							{
								//adding namespaces 1st
								if (namespaces.Contains(nsDecl.FullyQualifiedName, true))
								{
									currentNS = namespaces[nsDecl.FullyQualifiedName, true];
								}
								else
								{
									currentNS = new ParsedNamespace(nsDecl.FullyQualifiedName, null);
									// AddNamespace also creates any missing parent namespaces.
									AddNamespace(currentNS, null,
										true);
								}
							}

							//adding to class 2nd
							AddTypeToNamespaces(currentNS, addedClass);

							// The two-argument AddTypeToNamespaces above only touches the
							// namespace node, not the kind tables. The as cast yields null for a
							// type that is not an IClassInterface, and that null is what gets
							// stored below.
							IClassInterface newSystemClass = addedClass as IClassInterface;

							lock (systemClasses)
							{
								//weak class added from within nsdecl
								if (systemClasses.Contains(addedClass.Key, true))
								{
									systemClasses[addedClass.Key] = newSystemClass; //replace
									return;
								}
								systemClasses.Add(newSystemClass); //else add
							}
						}
					}

					/// <summary>
					/// Removes a system class of type not stored in memory, only in the database.
					/// </summary>
					/// <param name="dataFileName">The key of the class to remove.</param>
					public void RemoveSystemClassFromParsings(string dataFileName)
					{
						lock (systemClasses)
						{
							// The argument is used directly as the table key; namespace nodes keep
							// the type.
							systemClasses.Remove(dataFileName);
						}
					}

					/// <summary>
					/// Removes a system class of type not stored in memory, only in the database.
					/// </summary>
					/// <param name="removedClass">The class to remove.</param>
					public void RemoveSystemClassFromParsings(ISystemClass removedClass)
					{
						if (removedClass != null)
						{
							// Removal is case-sensitive when the class's first declaration has no
							// compilation unit.
							bool isCaseSensitive = true;
							if (removedClass.TypeDeclarations.FirstDeclaration.Unit != null)
							{
								isCaseSensitive = removedClass.TypeDeclarations.FirstDeclaration.Unit.Project.CaseSensitive;
							}

							lock (systemClasses)
							{
								systemClasses.Remove(removedClass.Key, isCaseSensitive);
							}

							// The type is also dropped from its namespace node, unlike in the
							// string overload.
							RemoveClassFromNamespaces(removedClass);
						}
					}


					/// <summary>
					/// Removes a parsed type from the collections.
					/// </summary>
					/// <param name="removedClass">The class to remove.</param>
					public void RemoveTypeFromParsings(IClassBase removedClass)
					{
						// Detaches the type from its unit's TypesTable and its outer type's
						// inner-type list, then from the table for its kind, and finally from its
						// namespace node.
						if (removedClass != null)
						{
							ICompilationUnit cu = null;
							if (removedClass.TypeDeclarations != null)
							{
								if (removedClass.TypeDeclarations.FirstDeclaration != null)
								{
									cu = removedClass.TypeDeclarations.FirstDeclaration.Unit;
								}
							}
							// Case-sensitive removal unless the unit's project says otherwise.
							bool isCaseSensitive = true;
							if (cu != null)
							{
								if (cu.Project != null)
								{
									isCaseSensitive = cu.Project.CaseSensitive;
								}
							}
							IClassInterface outerType = removedClass.Parent as IClassInterface;
							if (cu != null)
							{
								if (cu.TypesTable != null)
								{
									cu.TypesTable.Remove(removedClass);
								}
							}
							if (outerType != null)
							{
								if (outerType.InnerTypeMembers != null)
								{
									outerType.InnerTypeMembers.Remove(removedClass);
								}
							}

							// Kinds are tested in this order: delegate, enum, type parameter, and
							// then everything else as a class or struct. A type matching several
							// interfaces is handled only by the first test that matches.
							if (removedClass is IDelegate)
							{
								lock (delegates)
								{
									delegates.Remove(removedClass.Key, isCaseSensitive);
								}
								if (removedClass.Parent != null)
								{
									outerType = removedClass.Parent as IClassInterface;
									if (outerType != null)
									{
										if (outerType.InnerDelegates != null)
										{
											outerType.InnerDelegates.Remove(removedClass);
										}
									}
								}
							}
							else if (removedClass is IEnum)
							{
								lock (enums)
								{
									enums.Remove(removedClass.Key, isCaseSensitive);
								}
								if (removedClass.Parent != null)
								{
									outerType = removedClass.Parent as IClassInterface;
									if (outerType != null)
									{
										if (outerType.InnerEnums != null)
										{
											outerType.InnerEnums.Remove(removedClass);
										}
									}
								}
							}
							else if (removedClass is ITypeParameter)
							{
								lock (typeParameters)
								{
									typeParameters.Remove(removedClass.Key, isCaseSensitive);
								}
								if (removedClass.Parent != null)
								{
									ITypeParameter typeParameter = removedClass as ITypeParameter;
									if (typeParameter != null)
									{
										// The owner of a type parameter may be a class or a
										// method; the parameter is removed from whichever one owns
										// it. This only runs when the parameter has a Parent.
										IClassInterface parentClass = typeParameter.Owner as IClassInterface;
										if (parentClass != null && parentClass.TypeParameters != null)
										{
											parentClass.TypeParameters.Remove(removedClass);
										}
										else
										{
											IMethod parentMethod = typeParameter.Owner as IMethod;
											if (parentMethod != null)
											{
												if (parentMethod.TypeParameters != null)
												{
													parentMethod.TypeParameters.Remove(removedClass);
												}
											}
										}
									}
								}
							}
							else
							{
								lock (classes)
								{
									classes.Remove(removedClass.Key, isCaseSensitive);
								}
								IClassInterface removedClassIface = removedClass as IClassInterface;
								if (removedClassIface != null)
								{
									if (removedClass.Parent != null)
									{
										outerType = removedClass.Parent as IClassInterface;
										if (outerType != null)
										{
											// The outer type keeps structs and classes in separate
											// inner lists, so the list is chosen by kind.
											if (removedClassIface is IStruct)
												outerType.InnerStructs.Remove(removedClassIface);
											else
												outerType.InnerClasses.Remove(removedClassIface);
										}
									}
								}
							}
							// Runs for every kind, using the type's Namespace node and its full
							// name.
							RemoveClassFromNamespaces(removedClass);
						}
					}

					/// <summary>
					/// Removes a namespace recursively: its types first, then its inner namespaces,
					/// then its link in the parent, and finally its table entry.
					/// </summary>
					private void RemoveNamespace(INamespace removedNs, IProject project, bool isCaseSensitive)
					{
						if (removedNs != null)
						{
							ClassBaseListDictionary types = removedNs.InnerTypes;
							// Each RemoveTypeFromParsings call normally shrinks InnerTypes by one
							// through RemoveClassFromNamespaces. If the count does not change, for
							// instance because the type's Namespace points elsewhere, the loop
							// stops instead of spinning forever.
							while (types.Count > 0)
							{
								int oldCount = types.Count;
								RemoveTypeFromParsings(types[0]);
								if (oldCount == types.Count)
								{
									break;
								}
							}
							NamespaceCollection innerNs = removedNs.InnerNamespaces;
							// Each recursive call unlinks the child from this namespace's
							// InnerNamespaces through its parent step, which is what shrinks this
							// list.
							while (innerNs.Count > 0)
							{
								RemoveNamespace(innerNs[0], project, isCaseSensitive);
							}

							INamespace parentNs = removedNs.ParentNamespace;
							if (parentNs != null)
							{
								if (parentNs.InnerNamespaces != null)
								{
									if (parentNs.InnerNamespaces.Contains(removedNs))
									{
										parentNs.InnerNamespaces.Remove(removedNs);
									}
								}
							}

							lock (namespaces)
							{
								// The table entry is removed only when no types are left, so a
								// namespace whose type loop stopped early stays findable.
								if (types.Count == 0)
								{
									namespaces.Remove(removedNs.FullyQualifiedName, isCaseSensitive);
								}
							}
						}
					}

					/// <summary>
					/// A type declared in this file and in at least one other loses only this
					/// file's part; a type declared only here is removed entirely; a type not
					/// declared here is left alone. For example, a partial class in A.cs and B.cs
					/// keeps A.cs's declaration when B.cs is removed.
					/// </summary>
					private void RemoveClassIfEmpty(IProjectFile projectFile, IClassBase currentClass)
					{
						if (currentClass != null)
						{
							TypeDeclarationListDictionary currentTypes = currentClass.TypeDeclarations;
							int declarations = currentTypes.Count;
							if (currentTypes.Contains(projectFile.FullName))
							{
								if ((declarations > 1) && (projectFile != null))
								{
									RemovePartialTypeDeclPrj(currentClass, projectFile);
								}
								else
								{
									RemoveTypeFromParsings(currentClass);
								}
							}
						}
					}

					/// <summary>
					/// Renames the associated parse information list when a project file is renamed.
					/// </summary>
					/// <param name="projectName">The name of the project.</param>
					/// <param name="oldProjectFileName">The old project file name.</param>
					/// <param name="newProjectFileName">The new project file name.</param>
					public void RenameProjectFileInParseInformation(string projectName,
						string oldProjectFileName, string newProjectFileName)
					{
						lock (parseInformationList)
						{
							// Both keys are built as "project::file", the same form Parsed and
							// GetParseInformation(string, string) use.
							string oldKey = BuildProjectFileKey(projectName, oldProjectFileName);
							string newKey = BuildProjectFileKey(projectName, newProjectFileName);
							parseInformationList.RenameKey(oldKey, newKey);
						}
					}

					/// <summary>
					/// Starts a background thread that periodically parses the active document.
					/// </summary>
					public void RunBackgroundParsing()
					{
						// A background thread does not keep the process alive. Each call starts
						// one more polling thread, and all of them stop on the same isStopped
						// flag.
						Thread t = new Thread( new ThreadStart(ParseProjectFileList) );
						t.IsBackground = true;
						t.Start();
					}
					/// <summary>
					/// Stops the background parsing of the active document.
					/// </summary>
					public void StopBackgroundParsing()
					{
						// The loop notices the flag only after its current pass and its two-second
						// sleep.
						isStopped = true;
					}

					/// <summary>
					/// Gets an instance of
					/// <see cref="INamespace"/>
					/// from the stored IClass instances.
					/// </summary>
					/// <param name="name">The full name of the requested namespace.</param>
					/// <param name="project">The current project.</param>
					/// <param name="isCaseSensitive">
					/// Indicates wether the case of the
					/// project it should be case sensitive or not.
					/// </param>
					/// <returns>The resulting namespace.</returns>
					public INamespace GetNamespace(string name, IProject project, bool isCaseSensitive)
					{
						lock (namespaces)
						{
							if (name != null)
							{
								// A leading "global." is stripped only when the name is longer
								// than the prefix: "global.System.IO" becomes "System.IO", while
								// "global." itself is kept.
								if (name.Length > "global.".Length)
								{
									if (name.StartsWith("global.", StringComparison.Ordinal))
									{
										name = name.Substring("global.".Length);
									}
								}
							}
							INamespace ns;
							// TryGetNamespace takes the namespaces lock again; Monitor locks are
							// re-entrant on the same thread, so this does not block.
							if (TryGetNamespace(name, project, isCaseSensitive, out ns))
							{
								return ns;
							}
							return null;
						}
					}

					/// <summary>
					/// Tries to get the namespace with the given name visible from the given project.
					/// </summary>
					/// <param name="name"></param>
					/// <param name="project"></param>
					/// <param name="isCaseSensitive"></param>
					/// <param name="ns"></param>
					/// <returns></returns>
					public bool TryGetNamespace(string name, IProject project, bool isCaseSensitive, out INamespace ns)
					{
						// A found namespace is visible when project is null, when it lists the
						// project, when it lists any project the project references, or when it
						// lists no project at all. Otherwise the result is false, but ns still
						// holds the namespace that was found.
						ns = null;
						if (name == null)
						{
							return false;
						}
						if (name != null)
						{
							if (name.Length > "global.".Length)
							{
								if (name.StartsWith("global.", StringComparison.Ordinal))
								{
									name = name.Substring("global.".Length);
								}
							}
						}

						lock (namespaces)
						{
							// Case sensitivity is decided by the caller on each lookup.
							ns = namespaces[name, isCaseSensitive];
							if (ns != null)
							{
								if (project != null)
								{
									if (!ns.Projects.Contains(project.Name))
									{
										ProjectReferenceDictionary references = project.ReferencedProjects;
										if (references != null)
										{
											if (references.Count > 0)
											{
												foreach(IProjectReference projRef in references.Values)
												{
													if (ns.Projects.Contains(projRef.Name))
													{
														//Namespace in referenced project
														return true;
													}
												}
											}
										}
										if (ns.Projects.Count == 0)
										{
											return true;
										}
										return false;
									}
								}
								return true;
							}
						}
						return false;
					}

					/// <summary>
					/// Indicates if the namespace with the given name is visible from the given project.
					/// </summary>
					/// <param name="name"></param>
					/// <param name="project"></param>
					/// <param name="isCaseSensitive"></param>
					/// <returns></returns>
					public bool NamespaceExists(string name, IProject project, bool isCaseSensitive)
					{
						// Same visibility rules as TryGetNamespace, returning only the yes/no
						// answer.
						if (name == null)
						{
							return false;
						}
						if (name != null)
						{
							if (name.Length > "global.".Length)
							{
								if (name.StartsWith("global.", StringComparison.Ordinal))
								{
									name = name.Substring("global.".Length);
								}
							}
						}

						lock (namespaces)
						{
							INamespace ns = namespaces[name, isCaseSensitive];
							if (ns != null)
							{
								if (project != null)
								{
									if (!ns.Projects.Contains(project.Name))
									{
										ProjectReferenceDictionary references = project.ReferencedProjects;
										if (references != null)
										{
											if (references.Count > 0)
											{
												foreach(IProjectReference projRef in references.Values)
												{
													if (ns.Projects.Contains(projRef.Name))
													{
														//Namespace in referenced project
														return true;
													}
												}
											}
										}
										if (ns.Projects.Count == 0)
										{
											return true;
										}
										return false;
									}
								}
								return true;
							}
						}
						return false;
					}

					/// <summary>
					/// Parses the content in the given project file and returns the content
					/// as an IParseInformation instance.
					/// </summary>
					/// <param name="projectName">The name of the project.</param>
					/// <param name="fileName">The file name to parse.</param>
					/// <returns>The parsed content.</returns>
					public IParseInformation ParseFile(string projectName, string fileName)
					{
						// The file is looked up by project and file name; an unknown file gives
						// null without parsing.
						IProjectFile pf = projectService.GetProjectFileByFileName(projectName, fileName);
						if (pf == null)
						{
							return null;
						}
						try
						{
							UnhandledExceptionManager.IsLogToOutputWindow = true;
							return ParseFile(pf);
						}
						catch (OutOfMemoryException)
						{
							// Out-of-memory is rethrown, since continuing after it is unsafe;
							// every other exception is logged and null is returned.
							throw;
						}
						catch (Exception exc)
						{
							((IHandledExceptionService)ServiceManager.Services.GetService(
								typeof(IHandledExceptionService))).LogExceptionHandler(exc);
						}
						finally
						{
							pf = null;
						}
						return null;
					}

					/// <summary>
					/// Parses the content in the given project file and returns the content
					/// as an IParseInformation instance.
					/// </summary>
					/// <param name="projectFile">The IProjectFile to parse.</param>
					/// <returns>The parsed content.</returns>
					public virtual IParseInformation ParseFile(IProjectFile projectFile)
					{
						// All languages are allowed, so the parser is chosen purely by extension.
						return ParseFile(projectFile, Languages.All);
					}

					/// <summary>
					/// Parses the content in the given project file for the given languages.
					/// </summary>
					public virtual IParseInformation ParseFile(IProjectFile projectFile, Languages languages)
					{
						UnhandledExceptionManager.IsLogToOutputWindow = true;
						// The table is shared by all files and emptied before each parse, so
						// MethodGenericArguments reflects only the latest parse.
						if (genericArguments != null)
						{
							if (genericArguments.Count > 0)
							{
								genericArguments.Clear();
							}
						}

						IParseInformation pi = null;
						IParseInformation newInfo = null;
						StringBuilder textBuffer = new StringBuilder();

						if (projectFile != null)
						{
							string fileName = projectFile.FullName;
							string fileKey = projectFile.Key;

							// When no parser matches the extension and language mask, null is
							// returned before any text is read.
							IParser parser = GetParserFromFileName(fileName, languages);
							if (parser == null)
							{
								return null;
							}
							lock (parseInformationList)
							{
								// The previous entry is read under the list lock, but that lock is
								// released before parsing, so the stored value may change
								// meanwhile.
								pi = parseInformationList[fileKey]; //read the previous parse information
							}

							// -1 is only a starting value; both branches below replace it with the
							// hash of the current text.
							long hashCode = -1;
							if (pi != null) //check if the current file was already parsed
							{
								// The text is read into this call's own buffer, so threads
								// parsing at once do not overwrite each other's text.
								projectFile.GetText(textBuffer);
								if (textBuffer != null)
								{
									hashCode = GetTextHashCode(textBuffer);
								}
								else
								{
									return null;
								}
								// Up to date means the same text hash and a language set the
								// stored entry covers; the stored entry is then returned without
								// parsing, unless it has no unit, in which case the file is
								// reparsed.
								if (pi.CheckHash(hashCode, languages))
								{
									if (pi.CompilationUnit != null)
									{
										return pi; //the information is up to date
									}
									//else re-parse
								}
							}
							else
							{
								projectFile.GetText(textBuffer);
								if (textBuffer == null)
								{
									return null;
								}
								hashCode = GetTextHashCode(textBuffer);
							}

							// Parsing runs one file at a time under this lock.
							lock (parseLock)
							{
								// The old unit is emptied inside parseLock. That step also removes
								// the file's entry from the list (see RecursiveClean), which is
								// put back below with the new information.
								if (pi != null)
								{
									// remove the old information but do not recreate a new ParseInformation
									if (pi.CompilationUnit != null)
									{
										ClearCompilationUnit(pi.CompilationUnit, projectFile);
									}
								}

								ICompilationUnit cu = null;
								IProject project = projectFile.Project;
								// MemoryFailPoint(10) checks that about 10 MB can be had before
								// parsing and otherwise throws InsufficientMemoryException. That
								// exception derives from OutOfMemoryException, so callers that
								// rethrow OutOfMemoryException pass it on.
								using (MemoryFailPoint mem = new MemoryFailPoint(10)) //setting memory failpoint for OutofMemoryException
								{
									try
									{
										// With the database in use, the parse runs inside a
										// transaction, and finally ends it even when the parser
										// throws.
										if (SqlService.UseDB)
										{
											SqlService.BeginTransaction(projectFile);
										}
										cu = parser.Parse(projectFile, textBuffer.ToString(),
											languages);
									}
									finally
									{
										if (SqlService.UseDB)
										{
											SqlService.EndTransaction();
										}
									}
								}
								parser = null;
								// When the parser returns null and the old unit was emptied above,
								// the file is left with no entry at all.
								if (cu == null)
								{
									return null;
								}

								if (optimization == OptimizeFor.Memory)
								{
									cu.Cleanup();
								}
								// The new entry records the languages and the hash for the next
								// up-to-date check.
								newInfo = new ParseInformation(cu, languages, hashCode);

								lock (parseInformationList)
								{
									parseInformationList[fileKey] = newInfo;
								}

								//lets add all namespaces, classes, delegates, enums
								NamespaceDeclarationCollection nsDecls = cu.NamespaceDeclarations;
								int nsDeclCount = nsDecls.Count;

								// projectFile.Project must not be null from here on.
								bool isCaseSensitive = project.CaseSensitive;

								// For each namespace declaration, the namespace is found or
								// created and this project is added to its Projects. Then every
								// type in the unit whose declaration in this file belongs to that
								// declaration is added, so the cost is declarations times types.
								for (int i = 0; i < nsDeclCount; i++)
								{
									INamespaceDeclaration currentNd = nsDecls[i];
									INamespace currentNS = null;
									lock (namespaces)
									{
										//adding namespaces 1st
										if (namespaces.Contains(currentNd.FullyQualifiedName, isCaseSensitive))
										{
											currentNS = namespaces[currentNd.FullyQualifiedName, isCaseSensitive];
											if (!currentNS.Projects.Contains(project.Name))
											{
												currentNS.Projects.Add(project.Name, project);
											}
										}
										else
										{
											// AddNamespace also creates missing parents, so
											// declaring "A.B.C" registers "A" and "A.B" as well.
											currentNS = new ParsedNamespace(currentNd.FullyQualifiedName, project);
											AddNamespace(currentNS, project, isCaseSensitive);
										}
									}
									//adding to class 2nd
									ClassBaseCollection classList = cu.TypesTable;
									int classCount = classList.Count;
									for (int j = 0; j < classCount; j++)
									{
										IClassBase innerClass = classList[j];
										if (innerClass.TypeDeclarations.Count > 0)
										{
											if (innerClass.TypeDeclarations.Contains(fileName))
											{
												INamespaceDeclaration parentNs =
													innerClass.TypeDeclarations[fileName].NamespaceDeclaration;
												if (parentNs != null)
												{
													if (parentNs.Equals(currentNd))
													{
														// The three-argument overload skips types whose key
														// is already in their kind table, so a type first
														// registered from another file keeps that earlier
														// entry.
														AddTypeToNamespaces(currentNS, innerClass, isCaseSensitive);
													}
												}
											}
										}
									}
								}
							}
						}
						return newInfo;
					}

					/// <summary>
					/// Indicates if the given file was parsed or not.
					/// </summary>
					/// <param name="projectName">The name of the project.</param>
					/// <param name="fileName">The file name of the project file.</param>
					/// <returns>True if the file was parsed, otherwise false.</returns>
					public bool Parsed(string projectName, string fileName)
					{
						// True only when an entry exists and has a compilation unit. The key is
						// built from the names, so it finds ParseFile's entries only when the
						// project file's Key has the same "project::file" form.
						lock (parseInformationList)
						{
							string key = BuildProjectFileKey(projectName, fileName);
							return parseInformationList.Contains(key) && parseInformationList[key] != null &&
								parseInformationList[key].CompilationUnit != null ? true : false;
						}
					}

					/// <summary>
					/// Gets an instance of IParsingInformation from the project file content and the
					/// associated project file.
					/// </summary>
					/// <param name="projectFile">The project file to search for.</param>
					/// <param name="languages">The languages to parse.</param>
					/// <returns>An instance of <see cref="IParseInformation"/>.</returns>
					public IParseInformation GetParseInformation(IProjectFile projectFile, Languages languages)
					{
						// A stored entry that has a unit is returned whatever languages are asked
						// for; otherwise the file is parsed now. A null file or an empty file name
						// gives null.
						if (projectFile == null)
						{
							return null;
						}
						string fileName = projectFile.FullName;
						if (fileName == null || fileName.Length == 0)
						{
							return null;
						}

						IParseInformation pi = null;
						string key;
						lock (parseInformationList)
						{
							key = projectFile.Key;
							pi = parseInformationList[key];
						}
						if (pi == null ||
							pi.CompilationUnit == null)
						{
							// Parser exceptions are swallowed, leaving pi as the stored value,
							// which may be null or have no unit; out-of-memory is rethrown and
							// other exceptions reach the caller.
							try
							{
								UnhandledExceptionManager.IsLogToOutputWindow = true;
								pi = ParseFile(projectFile, languages);
							}
							catch (OutOfMemoryException)
							{
								throw;
							}
							catch (ParserException)
							{}
						}
						return pi;
					}

					/// <summary>
					/// Gets the stored instance of
					/// <see cref="IParseInformation"/>
					/// for the given project file.
					/// </summary>
					/// <param name="projectName">The name of the project.</param>
					/// <param name="fileName">The file name of the project file.</param>
					/// <returns>An instance of
					/// <see cref="IParseInformation"/>.
					/// </returns>
					public IParseInformation GetParseInformation(string projectName, string fileName)
					{
						// Lookup only; this overload never parses.
						if (fileName == null || fileName.Length == 0)
						{
							return null;
						}
						string key = BuildProjectFileKey(projectName, fileName);
						lock (parseInformationList)
						{
							return parseInformationList[key];
						}
					}

					private IParser GetParserFromFileName(string file)
					{
						// Allows every language, so only the extension decides.
						return GetParserFromFileName(file, Languages.All);
					}
					/// <summary>
					/// Gets an instance of
					/// <see cref="IParser"/>
					/// that can parse the given file.
					/// </summary>
					/// <param name="file">The file name of the file.</param>
					/// <param name="languages">The languages to parse.</param>
					/// <returns>The appropriate parser for the given file.</returns>
					private IParser GetParserFromFileName(string file, Languages languages)
					{
						// Tested in order: .cs, .vb, .xaml, page extensions, JavaScript
						// extensions, TypeScript extensions, each only when its language flag is
						// set. Extensions compare without case, so "Form.CS" gets the C# parser.
						string ext = Path.GetExtension(file);
						if ((languages & Languages.CSharp) == Languages.CSharp)
						{
							// Path.GetExtension keeps the dot, so ".cs" and ".vb" are 3 characters
							// long and ".xaml" is 5; the length test is a cheap filter before the
							// string compare.
							if (ext.Length == 3)
							{
								if (String.Compare(ext, ".CS",
									StringComparison.OrdinalIgnoreCase) == 0)
								{
									return parsers[0];
								}
							}
						}
						if ((languages & Languages.VisualBasic) == Languages.VisualBasic)
						{
							if (ext.Length == 3)
							{
								if (String.Compare(ext, ".VB",
									StringComparison.OrdinalIgnoreCase) == 0)
								{
									return parsers[1];
								}
							}
						}
						if ((languages & Languages.Xml) == Languages.Xml)
						{
							if (ext.Length == 5)
							{
								if (String.Compare(ext, ".XAML",
									StringComparison.OrdinalIgnoreCase) == 0)
								{
									return parsers[3];
								}
							}
						}
						// The page parser is used when any of the C#, VB, JavaScript or Unity
						// flags is set.
						if ((languages & Languages.CSharp) == Languages.CSharp ||
							(languages & Languages.VisualBasic) == Languages.VisualBasic ||
							(languages & Languages.JavaScript) == Languages.JavaScript
							|| (languages & Languages.Unity) == Languages.Unity)
						{
							// The extension is looked up with its leading dot included.
							if (projectService.AspNetSupportedExtensions.Contains(ext))
							{
								return parsers[2];
							}
						}
						if ((languages & Languages.JavaScript) == Languages.JavaScript
							|| (languages & Languages.Unity) == Languages.Unity)
						{
							if (projectService.JavascriptSupportedExtensions.Contains(ext))
							{
								return parsers[4];
							}
						}
						if ((languages & Languages.TypeScript) == Languages.TypeScript)
						{
							//.ts support
							if (projectService.TypeScriptSupportedExtensions.Contains(ext))
							{
								return parsers[5];
							}
						}
						// Null means the file cannot be parsed with these languages, and callers
						// skip it.
						return null;
					}

					/// <summary>
					/// Gets an instance of
					/// <see cref="IClassInterface"/>
					/// from the stored classes.
					/// </summary>
					/// <param name="projectName">The name of the project.</param>
					/// <param name="typeName">
					/// The full name of the class to retrieve.
					/// </param>
					/// <param name="isCaseSensitive">
					/// Indicates wether the case of the
					/// project it should be case sensitive or not.
					/// </param>
					/// <returns>The resulting class.</returns>
					public IClassInterface GetClass(string projectName, string typeName, bool isCaseSensitive)
					{
						return GetClass(projectName, typeName, isCaseSensitive, false);
					}

					/// <summary>
					/// Gets an instance of
					/// <see cref="IClassInterface"/>
					/// from the stored classes.
					/// </summary>
					/// <param name="projectName">The name of the project.</param>
					/// <param name="typeName">
					/// The full name of the class to retrieve.
					/// </param>
					/// <param name="isCaseSensitive">
					/// Indicates wether the case of the
					/// project it should be case sensitive or not.
					/// </param>
					/// <param name="lookIntoReferencedProjects">
					/// Indicates wether the referenced projects should
					/// be looked into or not.
					/// </param>
					/// <returns>The resulting class.</returns>
					public IClassInterface GetClass(string projectName, string typeName,
						bool isCaseSensitive, bool lookIntoReferencedProjects)
					{
						// A leading "global." is stripped the same way as in GetNamespace.
						if (typeName != null)
						{
							if (typeName.Length > "global.".Length)
							{
								if (typeName.StartsWith("global.", StringComparison.Ordinal))
								{
									typeName = typeName.Substring("global.".Length);
								}
							}
						}

						IClassInterface result = null;
						if (projectName != null)
						{
							if (projectService.CurrentOpenSolution != null)
							{
								IProject project = projectService.CurrentOpenSolution.GetProjectByProjectName(projectName);
								if (project != null)
								{
									// Tried in order: key "project:type" in the named project,
									// then, when asked, the same key for each referenced project,
									// and finally the bare type name. For project "Core" and type
									// "A.B" the first key is "Core:A.B".
									result = classes[BuildProjectTypeKey(project.Name, typeName), isCaseSensitive];
									if (lookIntoReferencedProjects && result == null)
									{
										ProjectReferenceDictionary references = project.ReferencedProjects;
										if (references != null)
										{
											if (references.Count > 0)
											{
												foreach(IProjectReference projRef in references.Values)
												{
													result = classes[BuildProjectTypeKey(projRef.Name, typeName), isCaseSensitive];
													if (result != null)
													{
														break;
													}
												}
											}
										}
									}
								}
							}
						}

						// The bare-name lookup also runs when no project name was given or no
						// solution is open.
						if (result == null)
						{
							result = classes[typeName, isCaseSensitive];
						}
						return result;
					}

					/// <summary>
					/// Resolves class by name in context of the given type.
					/// </summary>
					/// <param name="currentType"></param>
					/// <param name="projectFile"></param>
					/// <param name="typeName"></param>
					/// <returns></returns>
					public IClassBase ResolveTypeByName(IType currentType,
						IProjectFile projectFile, string typeName)
					{
						IClassBase result = null;
						bool isCaseSensitive = projectFile.Project.CaseSensitive;
						// Types without declarations give null.
						if (currentType.TypeDeclarations != null)
						{
							if (currentType.TypeDeclarations.Count > 0)
							{
								INamespaceDeclaration nd = currentType.TypeDeclarations[
									projectFile.FullName].NamespaceDeclaration;
								if (nd != null)
								{
									// When a namespace declaration exists the method returns here,
									// so the lookup after this block runs only with nd null and
									// searches the project instead.
									return ResolveTypeByName(nd, typeName);
								}

								// Without a namespace declaration, the name is expanded by the
								// first declaration's unit (GetFullTypeName) and searched across
								// the project, including system classes, with case-sensitive
								// matching.
								result = ResolveTypeByName(projectFile.Project.Name,
									currentType.TypeDeclarations.FirstDeclaration.Unit.GetFullTypeName(typeName));
							}
						}
						return result;
					}

					/// <summary>
					/// Resolves class by name in context of the given namespace declaration.
					/// </summary>
					/// <param name="namespaceDeclaration"></param>
					/// <param name="typeName"></param>
					/// <returns></returns>
					public IClassBase ResolveTypeByName(INamespaceDeclaration namespaceDeclaration, string typeName)
					{
						// The name is tried as written, then as expanded by the unit's
						// GetFullTypeName; without a file or project the result is null.
						if (namespaceDeclaration != null)
						{
							if (namespaceDeclaration.ProjectFile != null)
							{
								if (namespaceDeclaration.ProjectFile.Project != null)
								{
									bool isCaseSensitive = namespaceDeclaration.ProjectFile.Project.CaseSensitive;

									IClassBase result = namespaceDeclaration.SearchNamespaceMember(typeName, isCaseSensitive,
										false);
									if (result != null)
									{
										return result;
									}
									return namespaceDeclaration.SearchNamespaceMember(namespaceDeclaration.Unit.GetFullTypeName(typeName),
										isCaseSensitive, false);
								}
							}
						}
						return null;
					}

					/// <summary>
					/// Resolves class by name in context of the given project.
					/// </summary>
					/// <param name="projectName"></param>
					/// <param name="typeName"></param>
					/// <returns></returns>
					public IClassBase ResolveTypeByName(string projectName, string typeName)
					{
						// Tried in order: system classes, project classes (including referenced
						// projects), enums, delegates, type parameters, always case-sensitive. The
						// first non-null result wins, so a system class hides a project class of
						// the same name.
						IClassBase result = GetSystemClass(typeName, true);
						if (result == null)
						{
							result = GetClass(projectName, typeName, true, true);
							if (result == null)
							{
								result = GetEnum(projectName, typeName, true);
								if (result == null)
								{
									result = GetDelegate(projectName, typeName, true);
									if (result == null)
									{
										result = GetTypeParameter(projectName, typeName, true);
									}
								}
							}
						}
						return result;
					}

					/// <summary>
					/// Loads the system class described by the given stub.
					/// </summary>
					/// <param name="systemClass"></param>
					/// <param name="isCaseSensitive"></param>
					/// <returns></returns>
					public IClassInterface GetSystemClass(ISystemClass systemClass,
						bool isCaseSensitive)
					{
						// Only DatabaseTypeRecord stubs can be loaded; anything else gives null.
						DatabaseTypeRecord stub = systemClass as DatabaseTypeRecord;
						if (stub == null)
						{
							return null;
						}

						//read class info from the database file
						BinaryReader reader = null;
						ReflectedClass resultClass = null;
						bool exceptionThrown = false;
						try
						{
							if (stub.DatabaseFileName != null)
							{
								// A missing database file or a null file name gives null without
								// any error.
								if (File.Exists(stub.DatabaseFileName))
								{
									// FileShare.Read lets other readers open the same database
									// file at the same time.
									reader = new BinaryReader(
										File.Open(stub.DatabaseFileName, FileMode.Open,
										FileAccess.Read, FileShare.Read));
									// The stub's Offset is the byte position where this class's
									// record starts.
									reader.BaseStream.Seek(stub.Offset, SeekOrigin.Begin);
									resultClass = new ReflectedClass(null, reader);
								}
							}
						}
						catch (EndOfStreamException ex1)
						{
							// A truncated record marks the database file as bad: it is deleted in
							// finally, after the reader has been closed, because the delete would
							// fail while the file is still open.
							exceptionThrown = true;
							((IHandledExceptionService)ServiceManager.Services.GetService(
								typeof(IHandledExceptionService))).LogExceptionHandler(ex1);
						}
						catch (OutOfMemoryException)
						{
							throw;
						}
						catch (Exception ex2)
						{
							((IHandledExceptionService)ServiceManager.Services.GetService(
								typeof(IHandledExceptionService))).HandledExceptionHandler(ex2);
						}
						finally
						{
							if (reader != null)
							{
								reader.Close();
								reader = null;
							}
							if (exceptionThrown)
							{
								try
								{
									// A failed delete is ignored; the class is simply not loaded
									// this time.
									File.Delete(stub.DatabaseFileName);
								}
								catch
								{}
							}
						}
						if (resultClass != null)
						{
							lock (systemClasses)
							{
								// The loaded class replaces the stub under its key, so later
								// lookups return it without reading the file again.
								systemClasses[resultClass.Key] = resultClass;
							}
						}
						return resultClass;
					}

					/// <summary>
					/// Gets the system class with the given name.
					/// </summary>
					/// <param name="typeName"></param>
					/// <param name="isCaseSensitive"></param>
					/// <returns></returns>
					public IClassInterface GetSystemClass(string typeName, bool isCaseSensitive)
					{
						if (typeName != null)
						{
							if (typeName.Length > "global.".Length)
							{
								if (typeName.StartsWith("global.", StringComparison.Ordinal))
								{
									typeName = typeName.Substring("global.".Length);
								}
							}
						}

						lock (systemClasses)
						{
							// The index position is reused below to read the entry.
							int index = systemClasses.IndexOf(typeName, isCaseSensitive);
							if (index >= 0)
							{
								//if was required to load stub in systemClasses, another check needs to be done
								//one more check on classlist
								bool checkerLoaded = false;
								// Takes the classes lock while holding the systemClasses lock; any
								// code that needs both locks should take them in this same order.
								lock (classes)
								{
									// A system class is returned only when the project classes
									// table has no type of that name, or has one with a different
									// full name; a project class with the same full name hides it
									// and null is returned.
									checkerLoaded = classes[typeName, isCaseSensitive] == null ||
										(!classes[typeName, isCaseSensitive].FullyQualifiedName.Equals(systemClasses[index].FullyQualifiedName));
								}
								if (checkerLoaded)
								{
									// An entry that is already a loaded class is returned as is; a
									// stub is loaded from its database file first.
									DatabaseTypeRecord stub = systemClasses[index] as DatabaseTypeRecord;
									if (stub == null)
									{
										return systemClasses[index];
									}
									return GetSystemClass(stub, isCaseSensitive);
								}
							}
						}
						return null;
					}

					/// <summary>
					/// Gets the delegate with the given name.
					/// </summary>
					/// <param name="projectName"></param>
					/// <param name="typeName"></param>
					/// <param name="isCaseSensitive"></param>
					/// <returns></returns>
					public IDelegate GetDelegate(string projectName, string typeName, bool isCaseSensitive)
					{
						// Tried in order: the named project, its referenced projects, then every
						// project of the open solution, and finally the bare name. The
						// solution-wide step can return a delegate from a project that the named
						// project does not reference.
						IDelegate result = null;
						if (projectName != null)
						{
							if (projectService.CurrentOpenSolution != null)
							{
								IProject project = projectService.CurrentOpenSolution.GetProjectByProjectName(projectName);
								if (project != null)
								{
									result = delegates[BuildProjectTypeKey(project.Name, typeName), isCaseSensitive];
									if (result == null)
									{
										ProjectReferenceDictionary references = project.ReferencedProjects;
										if (references != null)
										{
											if (references.Count > 0)
											{
												foreach(IProjectReference projRef in references.Values)
												{
													result = delegates[BuildProjectTypeKey(projRef.Name, typeName), isCaseSensitive];
													if (result != null)
													{
														break;
													}
												}
											}
										}
									}
								}
							}
						}

						if (result == null)
						{
							if (projectService.CurrentOpenSolution != null)
							{
								ProjectListDictionary projectList = projectService.CurrentOpenSolution.Projects;
								if (projectList != null)
								{
									for (int i = projectList.Count, j = 0; j < i; j++)
									{
										result = delegates[BuildProjectTypeKey(projectList[j].Name, typeName), isCaseSensitive];
										if (result != null)
										{
											break;
										}
									}
								}
							}
						}

						if (result == null)
						{
							result = delegates[typeName, isCaseSensitive];
						}
						return result;
					}

					/// <summary>
					/// Gets the enum with the given name.
					/// </summary>
					/// <param name="projectName"></param>
					/// <param name="typeName"></param>
					/// <param name="isCaseSensitive"></param>
					/// <returns></returns>
					public IEnum GetEnum(string projectName, string typeName, bool isCaseSensitive)
					{
						// Same search order as GetDelegate, applied to the enum table.
						IEnum result = null;
						if (projectName != null)
						{
							if (projectService.CurrentOpenSolution != null)
							{
								IProject project = projectService.CurrentOpenSolution.GetProjectByProjectName(projectName);
								if (project != null)
								{
									result = enums[BuildProjectTypeKey(project.Name, typeName), isCaseSensitive];
									if (result == null)
									{
										ProjectReferenceDictionary references = project.ReferencedProjects;
										if (references != null)
										{
											if (references.Count > 0)
											{
												foreach(IProjectReference projRef in references.Values)
												{
													result = enums[BuildProjectTypeKey(projRef.Name, typeName), isCaseSensitive];
													if (result != null)
													{
														break;
													}
												}
											}
										}
									}
								}
							}
						}

						if (result == null)
						{
							if (projectService.CurrentOpenSolution != null)
							{
								ProjectListDictionary projectList = projectService.CurrentOpenSolution.Projects;
								if (projectList != null)
								{
									for (int i = projectList.Count, j = 0; j < i; j++)
									{
										result = enums[BuildProjectTypeKey(projectList[j].Name, typeName), isCaseSensitive];
										if (result != null)
										{
											break;
										}
									}
								}
							}
						}

						if (result == null)
						{
							result = enums[typeName, isCaseSensitive];
						}
						return result;
					}

					/// <summary>
					/// Gets the type parameter with the given name.
					/// </summary>
					/// <param name="projectName"></param>
					/// <param name="typeName"></param>
					/// <param name="isCaseSensitive"></param>
					/// <returns></returns>
					public ITypeParameter GetTypeParameter(string projectName, string typeName, bool isCaseSensitive)
					{
						// Same search order as GetDelegate, applied to the type parameter table.
						ITypeParameter result = null;
						if (projectName != null)
						{
							if (projectService.CurrentOpenSolution != null)
							{
								IProject project = projectService.CurrentOpenSolution.GetProjectByProjectName(projectName);
								if (project != null)
								{
									result = typeParameters[BuildProjectTypeKey(project.Name, typeName), isCaseSensitive];
									if (result == null)
									{
										ProjectReferenceDictionary references = project.ReferencedProjects;
										if (references != null)
										{
											if (references.Count > 0)
											{
												foreach(IProjectReference projRef in references.Values)
												{
													result = typeParameters[BuildProjectTypeKey(projRef.Name, typeName), isCaseSensitive];
													if (result != null)
													{
														break;
													}
												}
											}
										}
									}
								}
							}
						}

						if (result == null)
						{
							if (projectService.CurrentOpenSolution != null)
							{
								ProjectListDictionary projectList =
									projectService.CurrentOpenSolution.Projects;
								if (projectList != null)
								{
									for (int i = projectList.Count, j = 0; j < i; j++)
									{
										result = typeParameters[BuildProjectTypeKey(projectList[j].Name, typeName), isCaseSensitive];
										if (result != null)
										{
											break;
										}
									}
								}
							}
						}

						if (result == null)
						{
							result = typeParameters[typeName, isCaseSensitive];
						}
						return result;
					}

					/// <summary>
					/// Gets the compilation unit of the given project file.
					/// </summary>
					/// <returns></returns>
					public ICompilationUnit GetCompilationUnitFromProjectFile(IProjectFile projectFile)
					{
						// Parses on demand with only the C# and VB flags when nothing is stored
						// yet.
						return GetCompilationUnitFromProjectFile(projectFile, Languages.CSharp | Languages.VisualBasic);
					}

					/// <summary>
					/// Gets the compilation unit of the given project file.
					/// </summary>
					/// <returns></returns>
					public ICompilationUnit GetCompilationUnitFromProjectFile(IProjectFile projectFile, Languages languages)
					{
						// Null when there is no entry or the entry has no unit.
						IParseInformation pi = GetParseInformation(projectFile, languages);
						if (pi != null)
						{
							if (pi.CompilationUnit != null)
							{
								return pi.CompilationUnit;
							}
						}
						return null;
					}

					/// <summary>
					/// Gets the stored compilation unit of the given project file.
					/// </summary>
					/// <param name="projectName">The name of the project.</param>
					/// <param name="projectFilePath">The file name of the project file.</param>
					/// <returns>
					/// The found <see cref="ICompilationUnit"/> instance, null if
					/// it is not found.
					/// </returns>
					public ICompilationUnit GetCompilationUnitFromProjectFileName(string projectName,
						string projectFilePath)
					{
						// Uses only stored information; nothing is parsed.
						IParseInformation pi = GetParseInformation(projectName, projectFilePath);
						if (pi != null)
						{
							if (pi.CompilationUnit != null)
							{
								return pi.CompilationUnit;
							}
						}
						return null;
					}

					/// <summary>
					/// Resolves all class inheritances.
					/// </summary>
					/// <param name="currentClass"></param>
					/// <param name="isCaseSensitive"></param>
					public void UpdateBaseClasses(IClassBase currentClass, bool isCaseSensitive)
					{
						// Resolves the names in BaseTypes into types in BaseClasses, once. It
						// returns at once when there are no base types or BaseClasses is already
						// filled, which also ends the recursion below, even for classes that
						// inherit from each other.
						if (currentClass != null)
						{
							ClassCollection baseClassesCol = currentClass.BaseClasses;
							int baseClassesColCount = baseClassesCol.Count;
							ReturnTypeCollection basesCol = currentClass.BaseTypes;
							int basesColCount = basesCol.Count;
							if (basesColCount == 0 || baseClassesColCount > 0)
							{
								return;
							}
							for (int j = 0; j < basesColCount; j++)
							{
								IReturnType basetype = basesCol[j];
								INamespaceDeclaration parentNs = null;

								// Finds the partial declaration whose own BaseTypes list names
								// this base and uses that declaration's namespace, so the usings
								// of that file apply. Names are compared with the project's case
								// rules.
								TypeDeclarationListDictionary currentTypes = currentClass.TypeDeclarations;
								int declarations = currentTypes.Count;
								for (int i = 0; i < declarations; i++)
								{
									ITypeDeclaration nstd = currentTypes[i];
									ReturnTypeCollection usedTypesArray = nstd.BaseTypes;
									int usedTypesCount = usedTypesArray.Count;
									for (int k = 0; k < usedTypesCount; k++)
									{
										if (String.Compare(usedTypesArray[k].FullyQualifiedName,
											basetype.FullyQualifiedName, isCaseSensitive ?
											StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
										{
											parentNs = nstd.NamespaceDeclaration;
											break;
										}
									}
									if (parentNs != null)
									{
										break;
									}
								}

								IClassInterface resolvedClass = null;
								if (parentNs != null)
								{
									// Looked up through the namespace declaration first, then as
									// an inner type of the enclosing class; a base that still does
									// not resolve is skipped.
									resolvedClass = parentNs.SearchType(basetype.FullyQualifiedName,
										false, isCaseSensitive, false) as IClassInterface;
									if (resolvedClass == null)
									{
										if (currentClass.Parent != null)
										{
											IClassInterface currentOuterClass = currentClass.Parent as IClassInterface;
											if (currentOuterClass != null)
											{
												resolvedClass = currentOuterClass.SearchInnerType(basetype.FullyQualifiedName,
													isCaseSensitive) as IClassInterface;
											}
										}
										if (resolvedClass == null)
										{
											continue;
										}
									}
								}
								else if (currentClass is ReflectedClass)
								{
									//try to find a system type
									resolvedClass = GetSystemClass(basetype.FullyQualifiedName, isCaseSensitive);
								}

								if (resolvedClass != null)
								{
									// Neither a duplicate nor the class itself is added.
									if (baseClassesCol.IndexOf(resolvedClass) < 0 && resolvedClass != currentClass)
									{
										baseClassesCol.Add(resolvedClass);
									}
								}
							}
							baseClassesColCount = baseClassesCol.Count;
							// If any class or struct base other than System.Object is present,
							// every System.Object entry is removed; otherwise only the last one is
							// kept. For [IDisposable, Object, Object] index 2 stays and index 1
							// goes; for [Base, Object] Object goes. The backward loop keeps
							// removals from shifting entries that are still to be checked.
							if (baseClassesColCount > 1)
							{
								bool needsObject = false;

								for (int i = 0; i < baseClassesColCount; i++)
								{
									IClassBase parent = baseClassesCol[i];
									if (parent.ClassType.Equals(ClassType.Class)
										|| parent.ClassType.Equals(ClassType.Struct))
									{
										if (String.Compare(parent.FullyQualifiedName, "System.Object",
											StringComparison.Ordinal) != 0)
										{
											needsObject = true;
										}
									}
								}
								bool encounteredObject = needsObject;

								//System.Object needs to be the last in the collection
								//otherwise the generator is going get confused
								for (int i = baseClassesColCount - 1; i >= 0; i--)
								{
									if (String.Compare(baseClassesCol[i].FullyQualifiedName, "System.Object",
										StringComparison.Ordinal) == 0)
									{
										if (encounteredObject)
										{
											baseClassesCol.Remove(i);
										}
										else
											encounteredObject = true;
									}
								}
							}
							baseClassesColCount = baseClassesCol.Count;
							// The resolution then recurses into every base class.
							for (int i = 0; i < baseClassesColCount; i++)
							{
								//resolve inheritance hierarchy recursively
								UpdateBaseClasses(baseClassesCol[i], isCaseSensitive);
							}
						}
					}

					/// <summary>
					/// Resolves all interface method implementations.
					/// </summary>
					public void UpdateClassInterfaceBaseTypesAndMembers(IClassInterface currentClass,
						bool isCaseSensitive, bool forceMapMembers)
					{
						// Without forceMapMembers, nothing happens when there are no base types or
						// the bases are already resolved; with it, members are mapped even when
						// the bases were resolved earlier.
						if (currentClass != null)
						{
							// only update the base classes if there are base types specified that could be classes or interfaces.
							if (!forceMapMembers)
							{
								if (currentClass.BaseTypes.Count == 0
									|| currentClass.BaseClasses.Count > 0)
								{
									// There isn't anything to update here.  Exit.
									return;
								}
							}

							if (currentClass.BaseTypes.Count > 0)
							{
								// don't update if the classes have already been set
								if (currentClass.BaseClasses.Count == 0)
								{
									//update my own bases
									UpdateBaseClasses(currentClass, isCaseSensitive);
								}
							}

							// IsMembersMapped is set before Resolve runs, so mapping runs at most
							// once per class, even if Resolve throws.
							if (!currentClass.IsMembersMapped)
							{
								currentClass.IsMembersMapped = true;
								ClassCollection baseClasses = currentClass.BaseClasses;
								if (baseClasses.Count > 0)
								{
									// Matches the class's methods, properties, indexers and events
									// against its bases.
									InterfaceExplicitMemberCollection.Resolve(currentClass, baseClasses,
										currentClass.Methods, currentClass.Properties, currentClass.Indexers,
										currentClass.Events);
								}
							}
						}
					}

					/// <summary>
					/// Disposes the base classes of all stored classes.
					/// </summary>
					public void DisposeClassBaseClasses()
					{
						// Only the project classes table is visited; system classes are not
						// touched, and no lock is taken.
						ClassListDictionary classesList = Classes;
						if (classesList != null)
						{
							int count = classesList.Count;
							for (int i = 0; i < count; i++)
							{
								IClassInterface currentClass = classesList[i];
								if (currentClass != null)
								{
									currentClass.DisposeBaseClasses();
								}
							}
						}
					}

					/// <summary>
					/// Called after the parse information was cleared.
					/// </summary>
					protected virtual void OnParseInformationWasCleaned()
					{}

				#endregion Namespace, Class and File Methods

				/// <summary>
				/// Empty text hashes to 0, which ParseFile stores and compares like any other hash.
				/// </summary>
				private static long GetTextHashCode(StringBuilder content)
				{
					if (content.Length > 0)
					{
						return GetTextHashCode(content.ToString());
					}
					return 0;
				}

				/// <summary>
				/// The int from string.GetHashCode is widened to long.
				/// </summary>
				private static long GetTextHashCode(string content)
				{
					if (content != null)
					{
						return content.GetHashCode();
					}
					return 0;
				}

				/// <summary>
				/// Returns the entry already registered under the type's key in the table for its
				/// kind, or null. The kind tests run in the same order as in
				/// RemoveTypeFromParsings.
				/// </summary>
				private IClassBase IterateNamespace(IClassBase type, bool isCaseSensitive)
				{
					if (type is IDelegate)
					{
						lock (delegates)
						{
							if (delegates.Contains(type.Key, isCaseSensitive))
							{
								return delegates[type.Key, isCaseSensitive];
							}
						}
					}
					else if (type is IEnum)
					{
						lock (enums)
						{
							if (enums.Contains(type.Key, isCaseSensitive))
							{
								return enums[type.Key, isCaseSensitive];
							}
						}
					}
					else if (type is ITypeParameter)
					{
						lock (typeParameters)
						{
							if (typeParameters.Contains(type.Key, isCaseSensitive))
							{
								return typeParameters[type.Key, isCaseSensitive];
							}
						}
					}
					else
					{
						lock (classes)
						{
							if (classes.Contains(type.Key, isCaseSensitive))
							{
								return classes[type.Key, isCaseSensitive];
							}
						}
					}

					return null;
				}

				/// <summary>
				/// Kinds are tested as delegate, enum, class interface, then type parameter; a type
				/// that is none of these is not added to any table.
				/// </summary>
				private void AddTypeToNSList(IClassBase type)
				{
					IDelegate delegateType = type as IDelegate;
					if (delegateType != null)
					{
						lock (delegates)
						{
							delegates.Add(delegateType);
						}
					}
					else
					{
						IEnum enumType = type as IEnum;
						if (enumType != null)
						{
							lock (enums)
							{
								enums.Add(enumType);
							}
						}
						else
						{
							IClassInterface classType = type as IClassInterface;
							if (classType != null)
							{
								lock (classes)
								{
									classes.Add(classType);
								}
							}
							else
							{
								ITypeParameter typeParameter = type as ITypeParameter;
								if (typeParameter != null)
								{
									lock (typeParameters)
									{
										typeParameters.Add(typeParameter);
									}
								}
							}
						}
					}
				}

				/// <summary>
				/// Types whose key is already registered are skipped, so the first registration
				/// wins in both the kind table and the namespace node.
				/// </summary>
				private void AddTypeToNamespaces(INamespace currentNS, IClassBase type, bool isCaseSensitive)
				{
					IClassBase checker = IterateNamespace(type, isCaseSensitive);
					if (checker == null)
					{
						AddTypeToNSList(type);
						AddTypeToNamespaces(currentNS, type);
					}
				}

				/// <summary>
				/// Adds the type to the namespace's InnerTypes by full name. On a name clash the
				/// new type replaces the old one, except that a system class never replaces a type
				/// that is not a system class. Errors are logged, not thrown.
				/// </summary>
				private static void AddTypeToNamespaces(INamespace currentNS, IClassBase type)
				{
					try
					{
						ClassBaseListDictionary innerTypes = currentNS.InnerTypes;
						string fullyQualifiedName = type.FullyQualifiedName;
						IClassInterface classType = type as IClassInterface;
						if (classType != null)
						{
							// HasExtensionMethods is only ever switched on here, never back off.
							if (!currentNS.HasExtensionMethods)
							{
								if (((IDecoration)classType).IsExtension)
								{
									currentNS.HasExtensionMethods = true;
								}
							}
						}
						if (!innerTypes.Contains(fullyQualifiedName))
						{
							innerTypes.Add(type);
						}
						else
						{
							IClassBase existingType = innerTypes[fullyQualifiedName];
							if (type is ISystemClass && !(existingType is ISystemClass))
							{
								return;
							}
							innerTypes[fullyQualifiedName] = type;
						}
					}
					catch (Exception ex)
					{
						UnhandledExceptionManager.LogExceptionHandler("AddTypeToNamespaces: ", ex);
					}
				}

				/// <summary>
				/// Removes one file's partial declaration from a type declared in several files and
				/// takes back what that declaration added: modifiers, attributes, base types,
				/// members and nested types from that file.
				/// </summary>
				private void RemovePartialTypeDeclPrj(IClassBase ntw, IProjectFile projFile)
				{
					if (projFile == null)
						return;
					// Anything that is not an IClassInterface returns here with nothing changed.
					IClassInterface iface = ntw as IClassInterface;
					if (iface == null)
						return;

					TypeDeclarationListDictionary declarations = ntw.TypeDeclarations;
					if (declarations == null)
						return;

					int declarationsCount = declarations.Count;

					if (declarations.Contains(projFile.FullName))
					{
						ITypeDeclaration ntd = declarations[projFile.FullName];
						if (ntd == null)
						{
							return;
						}
						// The type's access level is taken from the first flag that matches,
						// starting with public.
						MemberModifiers trackedModifier = MemberModifiers.None;
						if ((ntw as IDecoration).IsPublic)
						{
							trackedModifier = MemberModifiers.Public;
						}
						else if ((ntw as IDecoration).IsInternal)
						{
							trackedModifier = MemberModifiers.Internal;
						}
						else if ((ntw as IDecoration).IsProtectedInternal)
						{
							trackedModifier = MemberModifiers.ProtectedInternal;
						}
						else if ((ntw as IDecoration).IsProtected)
						{
							trackedModifier = MemberModifiers.Protected;
						}
						else if ((ntw as IDecoration).IsPrivate)
						{
							trackedModifier = MemberModifiers.Private;
						}

						bool removeAbstract = true;
						bool removeSealed = true;
						bool removeAccessModifier = true;

						// A modifier is kept when any other declaration still carries it. For a
						// partial class marked abstract only in the removed file, Abstract is
						// dropped; if B.cs also says abstract, it stays.
						int tdCount;
						for (tdCount = 0; tdCount < declarationsCount; tdCount++)
						{
							ITypeDeclaration currentTD = declarations[tdCount];
							if (currentTD != null)
							{
								if (!(currentTD.Equals(ntd)))
								{
									if (removeAbstract)
									{
										if (((currentTD.Modifiers & MemberModifiers.Abstract) == MemberModifiers.Abstract))
										{
											removeAbstract = false;
										}
									}
									if (removeSealed)
									{
										if ((currentTD.Modifiers & MemberModifiers.Sealed) == MemberModifiers.Sealed)
										{
											removeSealed = false;
										}
									}
									if (removeAccessModifier)
									{
										// When trackedModifier is None, (x & None) == None always
										// holds, so the first other declaration keeps the access
										// flags unchanged.
										if ((currentTD.Modifiers & trackedModifier) == trackedModifier)
										{
											removeAccessModifier = false;
										}
									}
								}
							}
						}

						if (removeAbstract)
						{
							// The XOR runs only when the flag is set, so it clears the flag and
							// never sets it.
							if ((ntw as IDecoration).IsAbstract)
							{
								(ntw as IDecoration).Modifiers
									^= MemberModifiers.Abstract;
							}
						}
						if (removeSealed)
						{
							if ((ntw as IDecoration).IsSealed)
							{
								(ntw as IDecoration).Modifiers
									^= MemberModifiers.Sealed;
							}
						}
						if (removeAccessModifier)
						{
							if (((ntw as IDecoration).Modifiers & trackedModifier) == trackedModifier)
							{
								(ntw as IDecoration).Modifiers &= ~trackedModifier;
							}
						}

						// Attributes that came from this file are dropped.
						if ((ntw as IDecoration).Attributes != null)
							(ntw as IDecoration).Attributes.RemoveByProjectFile(projFile);

						if (iface != null)
						{
							// BaseClasses is emptied so that UpdateBaseClasses, which returns
							// early only when BaseClasses is filled, resolves the bases again next
							// time.
							if (iface.BaseClasses != null)
								iface.BaseClasses.Clear();

							if (iface.BaseTypes != null)
								iface.BaseTypes.Clear();

							// StringDictionary stores keys in lower case, so base names that
							// differ only in case are added once.
							StringDictionary addedBases = new StringDictionary();

							//adding base types on remaining partial type declarations
							for (tdCount = 0; tdCount < declarationsCount; tdCount++)
							{
								ITypeDeclaration currentTD = declarations[tdCount];
								if (currentTD != null)
								{
									if (!currentTD.Equals(ntd))
									{
										ReturnTypeCollection bases = currentTD.BaseTypes;
										if (bases != null)
										{
											int baseCount = bases.Count;
											for (int bCount = 0; bCount < baseCount; bCount++)
											{
												IReturnType baseType = bases[bCount];
												if (baseType != null)
												{
													if (!addedBases.ContainsKey(baseType.FullyQualifiedName))
													{
														addedBases.Add(baseType.FullyQualifiedName, String.Empty);
														if (iface.BaseTypes != null)
															iface.BaseTypes.Add(baseType);
													}
												}
											}
										}
									}
								}
							}
							addedBases.Clear();
						}

						// From here on the type no longer lists this file among its declarations.
						if (ntw.TypeDeclarations != null)
							ntw.TypeDeclarations.Remove(projFile.FullName);

						if (iface != null)
						{
							//remove the members of this partial decl
							if (iface.InnerMembers != null)
								iface.InnerMembers.RemoveByProjectFile(projFile);

							if (iface.Constants != null)
								iface.Constants.RemoveByProjectFile(projFile);

							if (iface.Fields != null)
								iface.Fields.RemoveByProjectFile(projFile);

							if (iface.Methods != null)
								iface.Methods.RemoveByProjectFile(projFile);

							if (iface.Indexers != null)
								iface.Indexers.RemoveByProjectFile(projFile);

							if (iface.Properties != null)
								iface.Properties.RemoveByProjectFile(projFile);

							if (iface.Events != null)
								iface.Events.RemoveByProjectFile(projFile);

							if (iface.Operators != null)
								iface.Operators.RemoveByProjectFile(projFile);

							if (iface.PartialMethodDeclarations != null)
								iface.PartialMethodDeclarations.RemoveByProjectFile(projFile);

							// remove the type parameters here too
							RemoveTypeParameterListDictionary(projFile, iface.TypeParameters);

							// remove type parameters for methods
							MethodCollection methods = iface.Methods;
							if (methods != null)
							{
								for (int i = methods.Count, j = 0; j < i; j++)
								{
									IMethod method = methods[j];
									if (method != null)
									{
										if (method.TypeParameters != null)
										{
											if (method.TypeParameters.Count > 0)
											{
												// remove them
												RemoveTypeParameterListDictionary(projFile, method.TypeParameters);
											}
										}
									}
								}
							}

							// Nested types also go through RemoveClassIfEmpty, so a nested partial
							// type loses only this file's part, recursively.
							RemoveClassListDictionary(projFile, iface.InnerClasses);

							// same here for inner delegates, types and enums
							DelegateCollection innerDelegates = iface.InnerDelegates;
							if (innerDelegates != null)
							{
								for (int i = innerDelegates.Count, j = 0; j < i; j++)
								{
									IDelegate del = innerDelegates[j];
									if (del != null)
									{
										// Type parameters of each nested delegate's invoke method
										// are removed before the delegates themselves.
										IMethod invoke = del.InvokeMethod;
										if (invoke != null)
										{
											if (invoke.TypeParameters != null)
											{
												if (invoke.TypeParameters.Count > 0)
												{
													// remove it
													RemoveTypeParameterListDictionary(projFile, invoke.TypeParameters);
												}
											}
										}
									}
								}
							}

							RemoveDelegateListDictionary(projFile, iface.InnerDelegates);
							RemoveStructListDictionary(projFile, iface.InnerStructs);
							RemoveEnumListDictionary(projFile, iface.InnerEnums);
						}
						else
						{
							IEnum enumInterface = ntw as IEnum;
							if (enumInterface != null)
							{
								if (enumInterface.Members != null)
									enumInterface.Members.RemoveByProjectFile(projFile);
							}
						}
					}
				}

				/// <summary>
				/// Polls the active editor document through EnvDTE about every two seconds, maps it
				/// to a project (solution project by name, else the misc-files project) and to a
				/// project file by full name, and calls ParseFile. ParseFile returns the stored
				/// entry while the text hash is unchanged. Every exception except out-of-memory is
				/// swallowed so the loop keeps running.
				/// </summary>
				private void ParseProjectFileList()
				{
					while (!isStopped)
					{
						EnvDTE.Document document = null;
						EnvDTE.ProjectItem projectItem = null;
						EnvDTE.TextDocument textDocument = null;
						EnvDTE.Project dteProject = null;
						try
						{
							EnvDTE80.DTE2 applicationObject = ((AmbienceAddInService)ServiceManager.Services.GetService(
								typeof(AmbienceAddInService))).ApplicationObject;
							try
							{
								document = DTEWrapper.GetActiveDocument(applicationObject);
							}
							catch
							{}
							if (document != null)
							{
								// Only documents that expose a text document are parsed.
								textDocument = (EnvDTE.TextDocument)document.Object("TextDocument");
								if (textDocument != null)
								{
									try
									{
										// An ArgumentException from ProjectItem leaves projectItem
										// null, and the pass then does nothing.
										projectItem = document.ProjectItem;
									}
									catch (ArgumentException)
									{}
									if (projectItem != null)
									{
										dteProject = projectItem.ContainingProject;
										if (dteProject != null)
										{
											IProject project = null;
											if (projectService.CurrentOpenSolution != null)
											{
												project = projectService.CurrentOpenSolution.Projects[dteProject.Name];
											}
											if (project == null)
											{
												project = projectService.GetMiscFilesProject(document);
											}
											if (project != null)
											{
												if (project.ProjectFiles.Count > 0)
												{
													IProjectFile projectFile = project.ProjectFiles[document.FullName];
													if (projectFile != null)
													{
														ParseFile(projectFile);
													}
												}
											}
										}
									}
								}
							}
						}
						catch (OutOfMemoryException)
						{
							// Out-of-memory leaves the loop and ends the thread.
							throw;
						}
						catch (Exception)
						{}
						finally
						{
							// The COM references are released every pass, in reverse order of
							// acquisition, whether or not the pass succeeded.
							MemoryUtil.ReleaseComObject<EnvDTE.Project>(ref dteProject);
							MemoryUtil.ReleaseComObject<EnvDTE.ProjectItem>(ref projectItem);
							MemoryUtil.ReleaseComObject<EnvDTE.TextDocument>(ref textDocument);
							MemoryUtil.ReleaseComObject<EnvDTE.Document>(ref document);
						}
						// Pause of 2000 ms between passes.
						Thread.Sleep(2000);
					}
				}

				/// <summary>
				/// Works on a copy because RemoveClassIfEmpty can remove entries from the live
				/// collection, for example through RemoveTypeFromParsings dropping a struct from
				/// its outer type's InnerStructs.
				/// </summary>
				private void RemoveStructListDictionary(IProjectFile projFile, StructCollection structCollection)
				{
					int projCol = structCollection.Count;
					if (projCol > 0)
					{
						StructCollection projColCopy = new StructCollection(projCol);
						projColCopy.AddRange(structCollection);
						for (int j = 0; j < projCol; j++)
						{
							RemoveClassIfEmpty(projFile, projColCopy[j]);
						}
						projColCopy.Clear();
						projColCopy = null;
					}
				}

				/// <summary>
				/// Same copy-then-remove pattern as for structs, applied to enums.
				/// </summary>
				private void RemoveEnumListDictionary(IProjectFile projFile, EnumCollection enumCollection)
				{
					int projCol = enumCollection.Count;
					if (projCol > 0)
					{
						EnumCollection projColCopy = new EnumCollection(projCol);
						projColCopy.AddRange(enumCollection);
						for (int j = 0; j < projCol; j++)
						{
							RemoveClassIfEmpty(projFile, projColCopy[j]);
						}
						projColCopy.Clear();
						projColCopy = null;
					}
				}

				/// <summary>
				/// Same pattern for delegates.
				/// </summary>
				private void RemoveDelegateListDictionary(IProjectFile projFile, DelegateCollection delegateCollection)
				{
					int projCol = delegateCollection.Count;
					if (projCol > 0)
					{
						DelegateCollection projColCopy = new DelegateCollection(projCol);
						projColCopy.AddRange(delegateCollection);
						for (int j = 0; j < projCol; j++)
						{
							RemoveClassIfEmpty(projFile, projColCopy[j]);
						}
						projColCopy.Clear();
						projColCopy = null;
					}
				}

				/// <summary>
				/// Same pattern for classes.
				/// </summary>
				private void RemoveClassListDictionary(IProjectFile projFile, ClassCollection classCollection)
				{
					int projCol = classCollection.Count;
					if (projCol > 0)
					{
						ClassCollection projColCopy = new ClassCollection(projCol);
						projColCopy.AddRange(classCollection);
						for (int j = 0; j < projCol; j++)
						{
							RemoveClassIfEmpty(projFile, projColCopy[j]);
						}
						projColCopy.Clear();
						projColCopy = null;
					}
				}

				/// <summary>
				/// Same pattern for type parameters.
				/// </summary>
				private void RemoveTypeParameterListDictionary(IProjectFile projFile, ClassBaseCollection typeParameters)
				{
					int projCol = typeParameters.Count;
					if (projCol > 0)
					{
						ClassBaseCollection projColCopy = new ClassBaseCollection(projCol);
						projColCopy.AddRange(typeParameters);
						for (int j = 0; j < projCol; j++)
						{
							RemoveClassIfEmpty(projFile, projColCopy[j]);
						}
						projColCopy.Clear();
						projColCopy = null;
					}
				}

				/// <summary>
				/// Parses all the files of the supported projects of the given solution.
				/// </summary>
				/// <param name="solution">The solution to parse.</param>
				/// <param name="languages">The languages to parse.</param>
				/// <param name="pm">The progress monitor, may be null.</param>
				/// <param name="addToOutput">Indicates if the progress is written to the output view.</param>
				/// <returns>True if no project failed to parse.</returns>
				public bool ParseSolution(ISolution solution, Languages languages, IProgressMonitor pm, bool addToOutput)
				{
					// A call made while another is running returns true at once.
					if (isParsingSolution)
					{
						return true;
					}
					// Reset in finally, so an exception does not block later calls.
					isParsingSolution = true;
					int errorCount = 0;
					int failedProjectCount = 0;
					try
					{
						OutputViewService output = (OutputViewService)
							ServiceManager.Services.GetService(typeof(OutputViewService));
						if (solution != null)
						{
							ProjectListDictionary projects = solution.Projects;
							for (int projectCount = projects.Count, i = 0; i < projectCount; i++)
							{
								IProject project = projects[i];
								// Unsupported projects are skipped entirely.
								if (!project.Unsupported)
								{
									ProjectFileListDictionary projectFiles = project.ProjectFiles;
									int fileCount = projectFiles.Count;
									if (pm != null && fileCount > 0)
									{
										// DoEvents lets the UI process messages during parsing,
										// which is how another call can reach the
										// isParsingSolution check above.
										Application.DoEvents();
										pm.BeginProgress(String.Format(CultureInfo.CurrentCulture,
											"Parsing {0} project...", project.Name), fileCount);
									}
									if (addToOutput)
									{
										output.AddRow(String.Format(CultureInfo.CurrentCulture,
											"  ------ Parsing started: Project: {0} ------\n", project.Name));
									}
									// errorCount restarts for each project.
									errorCount = 0;
									if (addToOutput)
									{
										output.AddRow("  Parsing...");
									}
									for (int k = 0; k < fileCount; k++)
									{
										IProjectFile projectFile = projectFiles[k];
										if (pm != null)
										{
											// The progress text shortens the path with
											// PathCompactPathEx to fit in 50 characters.
											pm.Worked("Processing \"" + CompactPath(projectFile.FullName + "\"", 50), k + 1);
											if (pm is IDoubleProgressMonitor)
											{
												((IDoubleProgressMonitor)pm).TotalWorked();
											}
											Application.DoEvents();
										}
										// The file is filtered with all languages allowed, but
										// ParseFile below parses it with the requested languages.
										if (GetParserFromFileName(projectFile.Name) != null)
										{
											// Files that already have a unit are skipped.
											if (!Parsed(project.Name, projectFile.FullName))
											{
												if (File.Exists(projectFile.FullName))
												{
													try
													{
														// The parse result is not used here; only failures
														// matter, and each one raises errorCount.
														ParseFile(projectFile, languages);
													}
													catch (ParserException parserException)
													{
														errorCount++;
														if (addToOutput)
														{
															output.AddRow(String.Format(CultureInfo.CurrentCulture,
																"  Parsing file - {0}", projectFile.FullName));
															output.AddRow(String.Format(CultureInfo.CurrentCulture,
																"\n  error: {0} (line: {1}, col: {2}) : {3}",
																projectFile.FullName,
																parserException.Line.ToString(CultureInfo.CurrentCulture),
																parserException.Column.ToString(CultureInfo.CurrentCulture),
																parserException.Message));
														}
													}
													catch (OutOfMemoryException)
													{
														throw;
													}
													catch (Exception ex)
													{
														errorCount++;
														if (addToOutput)
														{
															output.AddRow(String.Format(CultureInfo.CurrentCulture,
																"\n  error: {0} : {1}", projectFile.FullName, ex.Message));
														}
													}
												}
											}
										}
									}
									// WasParsed is set even when files of the project failed.
									if (!project.WasParsed)
									{
										project.WasParsed = true;
									}
									if (pm != null && fileCount > 0)
									{
										pm.Done();
										Application.DoEvents();
									}
									if (addToOutput)
									{
										output.AddRow("\n\n");
									}
									// A project counts as failed only when it had errors and
									// addToOutput is false, so with addToOutput true the method
									// always returns true.
									if (errorCount > 0 && !addToOutput)
									{
										failedProjectCount++;
										errorCount = 0;
									}
								}
							}
							if (addToOutput)
							{
								output.AddRow(String.Format(CultureInfo.CurrentCulture,
									"  ---------------------- Done ----------------------\n\n  Parsing complete -- {0} errors\n\n",
									errorCount.ToString(CultureInfo.CurrentCulture)));
							}
						}
					}
					finally
					{
						isParsingSolution = false;
					}
					return failedProjectCount == 0;
				}

				/// <summary>
				/// Parses all the files of the given project.
				/// </summary>
				/// <param name="project">The project to parse.</param>
				/// <param name="languages">The languages to parse.</param>
				/// <param name="pm">The progress monitor, may be null.</param>
				/// <param name="addToOutput">Indicates if the progress is written to the output view.</param>
				public void ParseProject(IProject project, Languages languages, IProgressMonitor pm, bool addToOutput)
				{
					// project must not be null.
					if (project.Unsupported)
					{
						return;
					}
					ProjectFileListDictionary projectFiles = project.ProjectFiles;
					int fileCount = projectFiles.Count;
					if (pm != null && fileCount > 0)
					{
						Application.DoEvents();
						pm.BeginProgress(String.Format(CultureInfo.CurrentCulture,
							"Parsing {0} project...", project.Name), fileCount);
					}
					for (int i = 0; i < fileCount; i++)
					{
						IProjectFile projectFile = projectFiles[i];
						if (pm != null)
						{
							pm.Worked(i + 1);
						}
						// Unlike ParseSolution, files are filtered by the requested languages
						// here.
						if (GetParserFromFileName(projectFile.Name, languages) != null)
						{
							if (!Parsed(project.Name, projectFile.FullName))
							{
								if (File.Exists(projectFile.FullName))
								{
									try
									{
										// GetParseInformation parses here since Parsed reported no
										// unit; every exception except out-of-memory is swallowed.
										GetParseInformation(projectFile, languages);
									}
									catch (ParserException)
									{}
									catch (OutOfMemoryException)
									{
										throw;
									}
									catch (Exception)
									{}
								}
							}
							// The double monitor's total advances once per parseable file.
							if (pm is IDoubleProgressMonitor)
							{
								((IDoubleProgressMonitor)pm).TotalWorked();
							}
							Application.DoEvents();
						}
					}
					if (!project.WasParsed)
					{
						project.WasParsed = true;
					}
					if (pm != null && fileCount > 0)
					{
						pm.Done();
					}
					Application.DoEvents();
				}

				/// <summary>
				/// Adds the namespace, then walks its name prefixes: for "A.B.C" it checks "A" and
				/// then "A.B". Existing prefixes get this project added; missing ones are created
				/// and linked to their own parent. The added namespace itself is not linked to
				/// "A.B" here.
				/// </summary>
				private void AddNamespace(INamespace addedNs, IProject project, bool isCaseSensitive)
				{
					if (namespaces != null)
					{
						if (addedNs.FullyQualifiedName != null)
						{
							lock (namespaces)
							{
								// Add expects the key to be absent; the callers check Contains
								// first.
								namespaces.Add(addedNs.FullyQualifiedName, addedNs);
							}
							// try to add all parent namespaces as well
							string[] fullNsParts = addedNs.FullyQualifiedName.Split('.');
							int length = fullNsParts.Length;
							for (int i = 1; i < length; i++)
							{
								string parentNsKey = String.Join(".", fullNsParts, 0, i);
								lock (namespaces)
								{
									if (namespaces.Contains(parentNsKey, isCaseSensitive))
									{
										INamespace existingNs = namespaces[parentNsKey, isCaseSensitive];
										if (project != null && existingNs.Projects != null &&
											!existingNs.Projects.Contains(project.Name))
										{
											existingNs.Projects.Add(project.Name, project);
										}
									}
									else
									{
										INamespace parentNs = new ParsedNamespace(parentNsKey, project);
										namespaces.Add(parentNsKey, parentNs);
										// A top-level prefix such as "A" has no parent to link to.
										string parentParentKey = i > 1 ? String.Join(".", fullNsParts, 0, i - 1) : null;
										if (parentParentKey != null)
										{
											// The parent exists because the previous step of the
											// loop either found it or created it.
											parentNs.ParentNamespace = namespaces[parentParentKey, isCaseSensitive];
											namespaces[parentParentKey, isCaseSensitive].InnerNamespaces.Add(parentNs);
										}
									}
								}
							}
						}
					}
				}

				/// <summary>
				/// A type without a namespace node is left alone, and an emptied namespace keeps
				/// its table entry.
				/// </summary>
				private static void RemoveClassFromNamespaces(IClassBase removedClass)
				{
					INamespace namespaceNode = removedClass.Namespace;
					if (namespaceNode != null)
					{
						ClassBaseListDictionary classes = namespaceNode.InnerTypes;
						if (classes.Contains(removedClass.FullyQualifiedName))
						{
							classes.Remove(removedClass.FullyQualifiedName);
						}
					}
				}

				/// <summary>
				/// Returns the parse information list key given the project name and project
				/// file name.
				/// </summary>
				/// <param name="projectName"></param>
				/// <param name="fileName"></param>
				/// <returns></returns>
				private static string BuildProjectFileKey(string projectName, string fileName)
				{
					// Builds "Core::A.cs" from "Core" and "A.cs"; without a project name the key
					// is the file name alone.
					StringBuilder result = new StringBuilder();

					if (projectName != null)
					{
						result.Append(projectName);
						result.Append("::");
					}
					result.Append(fileName);

					return result.ToString();
				}

				/// <summary>
				/// Returns the type list key given the project name and full type name.
				/// </summary>
				/// <param name="projectName"></param>
				/// <param name="fullTypeName"></param>
				/// <returns></returns>
				private static string BuildProjectTypeKey(string projectName, string fullTypeName)
				{
					// Uses a single colon: "Core" and "A.B" give "Core:A.B", and a null project
					// gives ":A.B" because Concat treats null as empty.
					return string.Concat(projectName, ":", fullTypeName);
				}

				#region Diagnostics

				/// <summary>
				/// Parses the given text as the content of the given file.
				/// </summary>
				/// <param name="fileName">The file name, its extension selects the parser.</param>
				/// <param name="content">The text to parse.</param>
				/// <param name="lines">The number of lines of the parsed file.</param>
				/// <returns>The resulting compilation unit.</returns>
				public ICompilationUnit ParseText(string fileName, string content, out int lines)
				{
					// Parses text for diagnostics with a throwaway project file and a throwaway
					// project of the matching language. Each call creates its own parser, and
					// nothing is stored in the parse tables.
					lines = 0;
					IParser parser = null;

					// A counter list is started when none exists; GetCounterSummary reports it and
					// discards it.
					if (counters == null)
					{
						counters = new IntCollection();
					}

					IProjectFile miscFile = projectService.CreateProjectFile();
					// The file name set here is what the extension is read from below.
					miscFile.FullName = fileName;

					string ext = Path.GetExtension(fileName);
					if (String.Compare(ext, ".CS",
									StringComparison.OrdinalIgnoreCase) == 0)
					{
						parser = new ProjectFileParser();
						miscFile.Project = projectService.CreateCSharpProject();
					}
					else if (String.Compare(ext, ".VB",
						StringComparison.OrdinalIgnoreCase) == 0)
					{
						parser = new VbCodeBehindParser();
						miscFile.Project = projectService.CreateVBProject();
					}
					else if (String.Compare(ext, ".XAML",
						StringComparison.OrdinalIgnoreCase) == 0)
					{
						parser = new XamlParser();
						miscFile.Project = projectService.CreateCSharpProject();
					}
					else if (projectService.AspNetSupportedExtensions.Contains(ext))
					{
						parser = new PageParser();
						miscFile.Project = projectService.CreateCSharpProject();
					}
					else if (projectService.JavascriptSupportedExtensions.Contains(ext))
					{
						parser = new JavaScriptFileParser();
						miscFile.Project = projectService.CreateCSharpProject();
					}
					// .ts
					else if (projectService.TypeScriptSupportedExtensions.Contains(ext))
					{
						parser = new TypeScriptParser();
						miscFile.Project = projectService.CreateCSharpProject();
					}

					// Uses the two-argument Parse overload, without a language mask.
					ICompilationUnit r = parser.Parse(miscFile, content);
					// The line count is read from the project file after the parse.
					lines = miscFile.Lines;
					return r;
				}

				/// <summary>
				/// Returns the collected counters and resets them.
				/// </summary>
				/// <returns></returns>
				public string GetCounterSummary()
				{
					// "{0:####}" prints zero as an empty string, so index 0 shows blank while 12
					// shows "12"; the list is dropped afterwards, so a second call reports that
					// nothing was counted.
					if (counters == null)
						return "Counters not counted";
					int Count = counters.Count;
					StringBuilder s = new StringBuilder();
					for (int i = 0; i < Count; i++)
						s.AppendFormat("{0:####} - {1:####}\n", i, counters[i]);
					counters = null;
					return s.ToString();
				}
				#endregion

				/// <summary>
				/// cchMax counts the terminating null, so a length of 50 leaves at most 49 visible
				/// characters; the 260-character buffer is large enough for that. The call's return
				/// value is ignored.
				/// </summary>
				private static string CompactPath(string path, int length)
				{
					StringBuilder sb = new StringBuilder(260);
					PathCompactPathEx(sb, path, length, 0);
					return sb.ToString();
				}

				#region Methods
				/// <summary>
				/// Depth-first: each method's nested anonymous methods are checked before the
				/// method itself, so the innermost one containing the position wins. Only methods
				/// of this same project file object count.
				/// </summary>
				private IMember SearchContainedAnonymousMethod(MethodCollection col, IProjectFile projectFile,
					int curLine, int curColumn)
				{
					if (col != null)
					{
						for (int i = col.Count, k = 0; k < i; k++)
						{
							IMethod member = col[k];
							if (member.AnonymousMethods != null)
							{
								IMember childMember = SearchContainedAnonymousMethod(member.AnonymousMethods,
									projectFile, curLine, curColumn);
								if (childMember != null)
								{
									return childMember;
								}
							}
							if (member.ProjectFile == projectFile)
							{
								if (member.Region != null)
								{
									if (member.Region.IsInsideRegion(curColumn, curLine) == 0)
									{
										return member;
									}
								}
							}
						}
					}
					return null;
				}
				/// <summary>
				/// Same depth-first search as for anonymous methods, over local functions.
				/// </summary>
				private IMember SearchContainedLocalFunction(MethodCollection col, IProjectFile projectFile,
					int curLine, int curColumn)
				{
					if (col != null)
					{
						for (int i = col.Count, k = 0; k < i; k++)
						{
							IMethod member = col[k];
							if (member.LocalFunctions != null)
							{
								IMember childMember = SearchContainedLocalFunction(member.LocalFunctions,
									projectFile, curLine, curColumn);
								if (childMember != null)
								{
									return childMember;
								}
							}
							if (member.ProjectFile == projectFile)
							{
								if (member.Region != null)
								{
									if (member.Region.IsInsideRegion(curColumn, curLine) == 0)
									{
										return member;
									}
								}
							}
						}
					}
					return null;
				}

				/// <summary>
				/// If referred class is iface, this function checks for it's methods for forward declaration methods
				/// </summary>
				/// <param name="projectFile"></param>
				/// <param name="col"></param>
				/// <param name="curLine"></param>
				/// <param name="curColumn"></param>
				/// <returns></returns>
				private IMethod SearchContainedMethod(IProjectFile projectFile, MethodCollection col,
					int curLine, int curColumn)
				{
					// Searches a single level, matching only methods of this project file whose
					// region contains the position.
					if (col != null)
					{
						for (int i = col.Count, k = 0; k < i; k++)
						{
							IMethod member = col[k];
							if (member.ProjectFile == projectFile)
							{
								if (member.Region != null)
								{
									if (member.Region.IsInsideRegion(curColumn, curLine) == 0)
									{
										return member;
									}
								}
							}
						}
					}
					return null;
				}
				#endregion
			#endregion Parser Service Methods
		#endregion Public Instance Methods

		#region Private Instance Methods

				#region DLL import
				/// <summary>
				/// CharSet.Auto selects the Unicode entry point on current Windows versions,
				/// matching the StringBuilder and string marshalling.
				/// </summary>
				[DllImport("shlwapi.dll", EntryPoint = "PathCompactPathEx", CharSet = CharSet.Auto, SetLastError = true)]
				private static extern bool PathCompactPathEx(StringBuilder pszOut, string szPath, int cchMax, int dwFlags);
				#endregion DLL import

				#region RegionSortComparer
				/// <summary>
				/// Nulls sort before everything else; other elements are cast to IScope and ordered
				/// by IRegion.CompareTo, so any element that is not an IScope throws
				/// InvalidCastException.
				/// </summary>
				private sealed class RegionSortComparer
					: IComparer
				{
					int IComparer.Compare(object x, object y)
					{
						if (x == null)
						{
							return -1;
						}
						if (y == null)
						{
							return 1;
						}
						IRegion xRegion = ((IScope)x).Region;
						IRegion yRegion = ((IScope)y).Region;
						return xRegion.CompareTo(yRegion);
					}
				}

				#endregion RegionSortComparer
		#endregion Private Instance Methods

	}
}
