/*
 * Collects namespace names into a StringDictionary and writes the missing using directives into a
 * document that is open in the IDE. The PopulateNamespaceDictionary overloads add either a raw
 * name or the namespaces of types resolved through the parser service, and they skip duplicates.
 * InsertUsings finds the project file's open document and type declaration, inserts text for each
 * collected namespace that RuleUtilities reports as not imported, then registers the file for undo
 * and reparses it. For ASP-extension files the inserted text is an Import page directive instead
 * of the ambience's rendering of the using node. The GetFullNamespaceNameFromTypeString overloads
 * resolve a type name and return its namespace, or null.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Text;

using EnvDTE;

using TalreLio.CodeItRight.Sdk.Core;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Utils;

using TalreLio.CodeObjectModel;
using TalreLio.CodeObjectModel.Reflection;

using TalreLio.Core.Services;

namespace TalreLio.CodeItRight.Sdk.Utils
{
    /// <summary>
    /// Contains methods used in Save command.
    /// </summary>
    public sealed class SaveCommandUtilities
    {
        // Prevents a default instance of the SaveCommandUtilities class from being created.
        SaveCommandUtilities() {}

        #region Populate Namespace Dictionary
        /// <summary>
        /// Populates the namespace dictionary.
        /// </summary>
        /// <param name="dic"></param>
        /// <param name="namespaceName"></param>
        internal static void PopulateNamespaceDictionary(StringDictionary dic, string namespaceName)
        {
            // StringDictionary keys are case-insensitive, so "System.Text" and "system.text" count
            // as one entry and the first casing added is kept as the value; the ContainsKey check
            // matters because Add throws on a duplicate key.
            if (!dic.ContainsKey(namespaceName))
            {
                dic.Add(namespaceName, namespaceName);
            }
        }

        /// <summary>
        /// Populates the namespace dictionary.
        /// </summary>
        /// <param name="dic"></param>
        /// <param name="currentType"></param>
        /// <param name="projectFile"></param>
        /// <param name="returnType"></param>
        internal static void PopulateNamespaceDictionary(StringDictionary dic, IType currentType, IProjectFile projectFile, IReturnType returnType)
        {
            // The parser service is looked up on every call; a null returnType makes the call add
            // nothing.
            IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
            if (returnType != null)
            {
                // Resolution is relative to currentType and projectFile, so the same name can map
                // to different types in different files; a name that does not resolve, or a type
                // without a namespace, adds nothing.
                IType resolvedType = parserService.ResolveTypeByName(currentType, projectFile, returnType.FullyQualifiedName);
                if (resolvedType != null && resolvedType.Namespace != null)
                {
                    // Key and value are the same full namespace name, e.g. a resolved type whose
                    // namespace is System.Text contributes the entry System.Text → System.Text.
                    string namespaceName = resolvedType.Namespace.FullyQualifiedName;
                    if (!dic.ContainsKey(namespaceName))
                    {
                        dic.Add(namespaceName, namespaceName);
                    }
                }
            }
        }

        /// <summary>
        /// Populates the namespace dictionary.
        /// </summary>
        /// <param name="dic"></param>
        /// <param name="currentType"></param>
        /// <param name="projectFile"></param>
        /// <param name="parameters"></param>
        internal static void PopulateNamespaceDictionary(StringDictionary dic, IType currentType, IProjectFile projectFile, ParameterCollection parameters)
        {
            IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
            // Applies the single-return-type resolution to each parameter; parameters without a
            // return type are skipped, and several parameters from one namespace add it only once.
            int count = parameters.Count;
            for (int i = 0; i < count; i++)
            {
                IReturnType returnType = parameters[i].ReturnType;
                if (returnType != null)
                {
                    IType resolvedType = parserService.ResolveTypeByName(currentType, projectFile, returnType.FullyQualifiedName);
                    if (resolvedType != null && resolvedType.Namespace != null)
                    {
                        string namespaceName = resolvedType.Namespace.FullyQualifiedName;
                        if (!dic.ContainsKey(namespaceName))
                        {
                            dic.Add(namespaceName, namespaceName);
                        }
                    }
                }
            }
        }
        #endregion Populate Namespace Dictionary

        #region Insert Usings
        /// <summary>
        /// Inserts the usings.
        /// </summary>
        /// <param name="imports"></param>
        /// <param name="typeInfo"></param>
        /// <param name="projectFileInfo"></param>
        public static void InsertUsings(string imports, ITypeInfo typeInfo, IProjectFileInfo projectFileInfo)
        {
            // The whole imports string becomes one dictionary entry; it is not split into several
            // namespaces.
            StringDictionary dic = new StringDictionary();
            PopulateNamespaceDictionary(dic, imports);

            InsertUsings(dic, projectFileInfo);
        }

        /// <summary>
        /// Inserts the usings.
        /// </summary>
        /// <param name="dic"></param>
        /// <param name="projectFileInfo"></param>
        public static void InsertUsings(StringDictionary dic, IProjectFileInfo projectFileInfo)
        {
            // Each lookup below (project file, ambience, opened text document) must succeed, or
            // the method returns without inserting, registering undo or reparsing.
            IProjectFile currentProjectFile = CodeElementFactory.GetProjectFile(projectFileInfo);
            if (currentProjectFile != null)
            {
                IAmbience currentAmbience = AmbienceService.CurrentAmbience(currentProjectFile);
                if (currentAmbience != null)
                {
                    // Only a document already open in the IDE is edited; a file that is not open
                    // is left untouched.
                    TextDocument textDocument = SaveDocumentIDEHelperDecoratorProxy.GetOpenedTextDocument(currentProjectFile);
                    if (textDocument != null)
                    {
                        ITypeDeclaration typeDeclaration = null;

                        // first try to get the type declaration from the open document.
                        IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
                        // Only the first entry of TypesTable is consulted, and its declarations
                        // are looked up by the project file's full path; if any step finds
                        // nothing, typeDeclaration stays null and is passed on as null.
                        ICompilationUnit currentCompilationUnit = parserService.GetCompilationUnitFromProjectFile(currentProjectFile);
                        if (currentCompilationUnit != null && currentCompilationUnit.TypesTable != null &&
                            currentCompilationUnit.TypesTable.Count > 0)
                        {
                            TypeDeclarationListDictionary typeDeclarations = currentCompilationUnit.TypesTable[0].TypeDeclarations;
                            if (typeDeclarations != null && typeDeclarations.Count > 0)
                            {
                                typeDeclaration = typeDeclarations[currentProjectFile.FullName];
                            }
                        }

                        bool documentWasChanged = false;
                        // A CirCorrectException thrown here propagates before the file is
                        // registered for undo; otherwise, undo registration and reparsing run
                        // whether or not anything was inserted.
                        InsertUsings(dic, typeDeclaration, currentAmbience, textDocument, ref documentWasChanged);

                        // register the file for undo and reparse it.
                        try
                        {
                            // Undo registration and reparsing come after the insertion so the new
                            // parse sees the added usings; only ParserException is caught and
                            // logged, and any other exception escapes to the caller.
                            IUndoContextService undoContext = (IUndoContextService)ServiceManager.Services.GetService(typeof(IUndoContextService));
                            undoContext.AddFile(currentProjectFile);

                            IParseInformation parseInformation = parserService.ParseFile(currentProjectFile);
                            if (parseInformation != null && parseInformation.CompilationUnit != null)
                            {
                                parseInformation.CompilationUnit.Deserialize();
                            }
                        }
                        catch (ParserException x)
                        {
                            IHandledExceptionService handledException = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                            handledException.LogExceptionHandler(x);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Inserts the usings.
        /// </summary>
        /// <param name="dic"></param>
        /// <param name="typeDeclaration"></param>
        /// <param name="currentAmbience"></param>
        /// <param name="textDocument"></param>
        /// <param name="documentWasChanged"></param>
        internal static void InsertUsings(StringDictionary dic, ITypeDeclaration typeDeclaration, IAmbience currentAmbience, TextDocument textDocument, ref bool documentWasChanged)
        {
            // An empty dictionary inserts nothing and leaves documentWasChanged as the caller
            // passed it.
            int count = dic.Count;
            if (count > 0)
            {
                string[] namespacesArray = new string[count];
                // StringDictionary enumerates in hash-table order, so the namespaces are not
                // inserted in the order they were added; the copied values keep their original
                // casing, unlike the lowercased keys.
                dic.Values.CopyTo(namespacesArray, 0);
                for (int i = 0; i < count; i++)
                {
                    string namespaceName = namespacesArray[i];
                    IRegion region = null;
                    IUsing usingNode = null;
                    // Through out parameters, IsNamespaceImported supplies the region where a
                    // using belongs and the using node to render; both are used only when it
                    // reports the namespace as missing.
                    if (!RuleUtilities.IsNamespaceImported(typeDeclaration, namespaceName, out region, out usingNode))
                    {
                        // now we should add this using node.
                        if (region == null)
                        {
                            // A missing region ends the whole loop with a CirCorrectException;
                            // namespaces later in the array are not inserted, while earlier
                            // insertions stay in the document.
                            throw new CirCorrectException("Failed during inserting using: the region is null");
                        }
                        else
                        {
                            // The ambience renders the using node in the file's language syntax,
                            // and this text is used as it is for ordinary source files.
                            string txt = currentAmbience.Convert(usingNode);
                            // Files with an ASP extension, judged by the declaration's file path,
                            // get page directives instead; a null typeDeclaration skips this
                            // branch and keeps the ambience text.
                            if (typeDeclaration != null && typeDeclaration.ProjectFile != null &&
                                typeDeclaration.ProjectFile.FullName != null && ReservedKeywords.IsAspExtension(Path.GetExtension(typeDeclaration.ProjectFile.FullName)))
                            {
                                StringBuilder sb = new StringBuilder();
                                UsingMemberCollection members = usingNode.Usings;
                                int usingAndStaticCount = members.Count;
                                // One Import directive is appended per member of the using node,
                                // each naming namespaceName, followed by Environment.NewLine
                                // unless the member's full name already ends with one.
                                for (int j = 0; j < usingAndStaticCount; j++)
                                {
                                    IUsingMember member = members[j];
                                    sb.Append(string.Format(System.Globalization.CultureInfo.InvariantCulture, @"<%@ Import Namespace=""{0}"" %>", namespaceName));
                                    if (!member.FullyQualifiedName.EndsWith(Environment.NewLine))
                                    {
                                        sb.Append(Environment.NewLine);
                                    }
                                }
                                txt = sb.ToString();
                            }
                            // Text goes in at the region's start line and column, and each
                            // insertion passes documentWasChanged through to the proxy.
                            SaveDocumentIDEHelperDecoratorProxy.InsertTextInRegion(textDocument, txt, region.StartLine, region.StartColumn, ref documentWasChanged);
                        }
                    }
                }
            }
        }
        #endregion Insert Usings

        #region Get Namespace
        /// <summary>
        /// Gets the full namespace name from string.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="projectFile">The project file.</param>
        /// <param name="typeFullName">Full name of the type.</param>
        /// <returns></returns>
        public static string GetFullNamespaceNameFromTypeString(IType type, IProjectFile projectFile, string typeFullName)
        {
            // projectFile and its Project are dereferenced first, so neither may be null here.
            bool caseSensitive = projectFile.Project.CaseSensitive;
            
            IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
            // Returns the resolved type's namespace, or null when the name does not resolve or the
            // type has no namespace, so callers must handle null.
            IClassBase resolvedType = parserService.ResolveTypeByName(type, projectFile, typeFullName);
            if (resolvedType != null && resolvedType.Namespace != null)
            {
                return resolvedType.Namespace.FullyQualifiedName;
            }     
            return null;
        }

        /// <summary>
        /// Gets the full namespace name from string.
        /// </summary>
        /// <param name="nd">The namespace declaration.</param>
        /// <param name="typeFullName">Full name of the type.</param>
        /// <returns></returns>
        public static string GetFullNamespaceNameFromTypeString(INamespaceDeclaration nd, string typeFullName)
        {
            IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
            // Resolution here is scoped to a namespace declaration instead of a type and project
            // file; the null result cases are the same as in the other overload.
            IClassBase resolvedType = parserService.ResolveTypeByName(nd, typeFullName);
            if (resolvedType != null && resolvedType.Namespace != null)
            {
                return resolvedType.Namespace.FullyQualifiedName;
            }
            return null;
        }
        #endregion Get Namespace
    }
}
