/*
 * Serves as the central contract for parsing and type lookup across a solution. It exposes
 * read-only tables of namespaces, classes, system classes, delegates, enums and method generic
 * arguments. It returns IParseInformation and ICompilationUnit for project files, and resolves
 * types, namespaces and code elements by name, cursor position or region. Its Create methods build
 * standalone model objects, and other methods manage system classes, background parsing, and the
 * renaming and removal of files in parse data. Most lookups take an isCaseSensitive flag.
 */
using System;
using System.IO;

namespace TalreLio.CodeObjectModel.Reflection
{
  public interface IParserService
  {
    NamespaceListDictionary Namespaces { get; }
    string GlobalNamespace { get; }
    ClassListDictionary Classes { get; }
    ClassListDictionary SystemClasses { get; }
    DelegateListDictionary Delegates { get; }
    EnumListDictionary Enums { get; }
    GenericArgumentListDictionary MethodGenericArguments { get; }
    OptimizeFor Optimization { get; set; }

    void Clear(bool clearFilesCheckSum);
    /// <summary>
    /// Clear always takes a flag for file checksums; this overload adds a second flag for system
    /// types.
    /// </summary>
    void Clear(bool clearFilesCheckSum, bool clearSystemTypes);

    // File Parsing methods
    IParseInformation ParseFile(IProjectFile projectFile);
    /// <summary>
    /// ParseFile accepts a project file, optionally with a Languages value, or the pair of project
    /// name and file name strings.
    /// </summary>
    IParseInformation ParseFile(IProjectFile projectFile, Languages languages);
    IParseInformation ParseFile(string projectName, string fileName);

    /// <summary>
    /// GetParseInformation takes the same two kinds of arguments as ParseFile and returns the same
    /// IParseInformation type; Parsed returns a bool for a project and file name pair.
    /// </summary>
    IParseInformation GetParseInformation(IProjectFile projectFile, Languages languages);
    IParseInformation GetParseInformation(string projectName, string fileName);

    bool Parsed(string projectName, string fileName);

    // IClassBase methods
    IClassInterface GetClass(string projectName, string typeName, bool isCaseSensitive);
    /// <summary>
    /// Type lookups take a project name, a type name and a case flag; this overload adds
    /// lookIntoReferencedProjects, and GetSystemClass takes no project name.
    /// </summary>
    IClassInterface GetClass(string projectName, string typeName, bool isCaseSensitive, bool lookIntoReferencedProjects);
    IClassInterface GetSystemClass(string typeName, bool isCaseSensitive);
    IClassInterface GetSystemClass(ISystemClass systemClass, bool isCaseSensitive);
    IDelegate GetDelegate(string projectName, string typeName, bool isCaseSensitive);
    IEnum GetEnum(string projectName, string typeName, bool isCaseSensitive);

    ITypeParameter GetTypeParameter(string projectName, string typeName, bool isCaseSensitive);

    // Namespace methods
    bool NamespaceExists(string name, IProject project, bool isCaseSensitive);

    /// <summary>
    /// TryGetNamespace follows the Try pattern: the bool reports success, and C# requires ns to be
    /// assigned through out before any normal return, so callers always get a value.
    /// </summary>
    bool TryGetNamespace(string name, IProject project, bool isCaseSensitive, out INamespace ns);

    INamespace GetNamespace(string name, IProject project, bool isCaseSensitive);

    /// <summary>
    /// ParseSolution returns a bool while ParseProject returns nothing; both take Languages, an
    /// IProgressMonitor and an addToOutput flag.
    /// </summary>
    bool ParseSolution(ISolution solution, Languages languages, IProgressMonitor pm, bool addToOutput);

    void ParseProject(IProject project, Languages languages, IProgressMonitor pm, bool addToOutput);

    /// <summary>
    /// A compilation unit can be reached by project file, with or without Languages, or by project
    /// name and file path strings.
    /// </summary>
    ICompilationUnit GetCompilationUnitFromProjectFile(IProjectFile projectFile, Languages languages);

    ICompilationUnit GetCompilationUnitFromProjectFile(IProjectFile projectFile);

    ICompilationUnit GetCompilationUnitFromProjectFileName(string projectName, string projectFilePath);

    void UpdateBaseClasses(IClassBase currentClass, bool isCaseSensitive);
    /// <summary>
    /// UpdateClassInterfaceBaseTypesAndMembers adds a forceMapMembers flag to the case flag that
    /// UpdateBaseClasses takes.
    /// </summary>
    void UpdateClassInterfaceBaseTypesAndMembers(IClassInterface currentClass, bool isCaseSensitive, bool forceMapMembers);
    /// <summary>
    /// System classes are added as an IClassBase but removed either as an ISystemClass or by data
    /// file name, so removal does not need the object itself.
    /// </summary>
    void AddSystemClassToParsings(IClassBase addedClass);
    void RemoveSystemClassFromParsings(ISystemClass removedClass);
    void RemoveSystemClassFromParsings(string dataFileName);

    CompilationUnitCollection GetAllCompilationUnits();

    IUsing GetUsingFromCursorPosition(IProjectFile projectFile, int curLine, int curColumn);

    /// <summary>
    /// Cursor lookups take a line and column; the longer overloads add searchInXmlComments, and the
    /// region forms accept either an IRegion or four explicit bounds, returning an object array.
    /// </summary>
    object GetObjectFromCursorPosition(IProjectFile projectFile, int curLine, int curColumn, bool searchInXmlComments);
    object GetObjectFromCursorPosition(IProjectFile projectFile, int curLine, int curColumn);
    object GetObjectFromSelection(IProjectFile projectFile, IRegion region);
    object[] GetCodeElementsFromRegion(IProjectFile projectFile, IRegion region);
    object[] GetCodeElementsFromRegion(IProjectFile projectFile, int startLine, int startColumn, int endLine, int endColumn);
    object[] GetCodeElementsFromRegion(IProjectFile projectFile, int startLine, int startColumn, int endLine, int endColumn, bool searchInXmlComments);

    IComment[] GetCommentsFromRegion(IProjectFile projectFile, IRegion region);

    /// <summary>
    /// Renaming and removing project files here act on parse data, keyed by project name and file
    /// names or by the IProjectFile itself.
    /// </summary>
    void RenameProjectFileInParseInformation(string projectName, string oldProjectFileName, string newProjectFileName);

    // IInterface methods
    void PopulateUsingFromInterfaceMembersSignature(IClassInterface currentType, MemberCollection members, UsingMemberListDictionary usings);

    void RemoveProjectFileFromParseInformation(IProjectFile projectFile);

    /// <summary>
    /// Background parsing is controlled by this start method and the matching stop method below.
    /// </summary>
    void RunBackgroundParsing();
    void StopBackgroundParsing();

    /// <summary>
    /// CleanupParserInformation takes a project file, an untyped code element and a new name.
    /// </summary>
    void CleanupParserInformation(IProjectFile projectFile, object codeElement, string newName);

    /// <summary>
    /// CreateSystemClass works from a System.Type and a target dictionary; the stub overloads build
    /// either from a BinaryReader with a namespace name or from an existing IClassInterface, each
    /// with a database file name.
    /// </summary>
    ISystemClass CreateSystemClass(Type systemType, ClassListDictionary systemClasses);
    ISystemClassStub CreateSystemClassStub(BinaryReader reader, string namespaceName, string databaseFileName);
    ISystemClassStub CreateSystemClassStub(IClassInterface classInterface, string databaseFileName);

    /// <summary>
    /// The virtual factories below build model objects from a fully qualified name plus pieces such
    /// as region, parent, modifiers, return type and parameters.
    /// </summary>
    INamespace CreateVirtualNamespace(string fullyQualifiedName);

    IClassBase CreateVirtualType(string fullyQualifiedName);

    IField CreateVirtualField(IRegion region, IProjectFile projectFile, IType parent,
      MemberModifiers modifiers, IReturnType returnType, string fullQualifiedName,
      IExpression initExpression);

    IMethod CreateVirtualMethod(IProjectFile projectFile, IRegion region,
      IType parent, MemberModifiers modifiers, IReturnType returnType, string fullyQualifiedName,
      ParameterCollection parameters);

    /// <summary>
    /// Array dimensions arrive as an int array and pointer depth as an int, matching IReturnType's
    /// SetArrayDimensions and PointerNestingLevel.
    /// </summary>
    IReturnType CreateVirtualReturnType(string fullyQualifiedName, int[] arrayDimensions, int pointerNestingLevel);

    /// <summary>
    /// Accessor presence is passed as the integer hasGetOrSet, while CreateAnonymousTypeProperty
    /// needs only an untyped member object.
    /// </summary>
    IVirtualProperty CreateVirtualProperty(IProjectFile projectFile, IType parent,
      MemberModifiers modifiers, IReturnType returnType, string fullyQualifiedName, int hasGetOrSet);

    IVirtualProperty CreateAnonymousTypeProperty(object member);

    IParameter CreateVirtualParameter(IMember parent, IReturnType returnType, ParameterModifier modifier, string fullyQualifiedName);

    /// <summary>
    /// CreateRegion takes line, column and offset for both ends; IRegion also carries Length, which
    /// this factory does not take.
    /// </summary>
    IRegion CreateRegion(int beginLine, int beginColumn, int startOffset, int endLine, int endColumn, int endOffset);

    IConstant CreateVirtualConstant(IProjectFile projectFile, MemberModifiers modifiers, string fullQualifiedName, ILiteral literal);

    /// <summary>
    /// Project files are marked as new or removed through these two separate calls.
    /// </summary>
    void MarkProjectFileAsNew(IProjectFile projectFile);
    void MarkProjectFileAsRemoved(IProjectFile projectFile);

    void CollectParsingInformation();

    /// <summary>
    /// ResolveTypeByName accepts three contexts: a current type with its project file, a project
    /// name alone, or a namespace declaration.
    /// </summary>
    IClassBase ResolveTypeByName(IType currentType, IProjectFile projectFile, string typeName);
    IClassBase ResolveTypeByName(string projectName, string typeName);
    IClassBase ResolveTypeByName(INamespaceDeclaration namespaceDeclaration, string typeName);

    void DisposeClassBaseClasses();

    /// <summary>
    /// ParseReturnType and IsKeyword both depend on a ProjectLanguage, so the same text can give
    /// different results per language.
    /// </summary>
    IReturnType ParseReturnType(string content, ProjectLanguage language);

    bool IsKeyword(ProjectLanguage language, string word);
  }
}
