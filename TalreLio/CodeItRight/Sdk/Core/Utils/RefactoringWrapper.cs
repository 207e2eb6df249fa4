namespace TalreLio.CodeItRight.Sdk.Core.Utils
{
    #region Using Directives

    using System.Collections;

    using TalreLio.CodeObjectModel.Reflection;

    using TalreLio.Core.Utils;

    using TalreLio.CodeObjectModel;

    using TalreLio.Refactoring.Commands;
    using TalreLio.Refactoring.Resolvers;
    using TalreLio.Refactoring.ExpressionEvaluator;

    #endregion

    /// <summary>
    /// Static-only facade over the refactoring commands and resolvers. Every search method creates
    /// one command, sets its options, runs it once and disposes it in a finally block, so results
    /// must be read before the method returns.
    /// </summary>
    public sealed class RefactoringWrapper
    {
        /// <summary>
        /// Private constructor so the class cannot be instantiated; all members are static.
        /// </summary>
        private RefactoringWrapper() { }

        /// <summary>
        /// Runs the SearchForMemberCommand backend commands.
        /// </summary>
        /// <param name="memberObject">The member instance object that should be searched for.</param>
        /// <param name="pm">A progress monitoring object used for displaying status information.</param>
        /// <param name="isRenameOverloads">Determines whether the overloads for the specified member should be 
        /// searched as well.</param>
        /// <param name="updateLocalReferences">A flag which determines whether the local reference in the same type
        /// as when the member was declared.</param>
        /// <param name="usedInRefOutArguments">Returns a boolean flag indicating whether the member has been used
        /// as an argument for a reference or out parameter. This usually means that the value of the member will 
        /// be returned in some way from the method.</param>
        /// <returns>The found references for the member in the form of a ProjectFileSortedRegionsDictionary.</returns>
        public static ProjectFileSortedRegionsDictionary RunSearchForMemberCommand(IMember memberObject, IProgressMonitor pm, bool isRenameOverloads, bool updateLocalReferences, bool searchForEncapsulateField, out bool usedInRefOutArguments)
        {
            // The progress monitor is passed straight to the command; the other overload passes
            // null, so a null monitor is an accepted input to the constructor.
            SearchForMemberCommand command = new SearchForMemberCommand(memberObject, pm, isRenameOverloads);
            try
            {
                // Options must be set before Run, because Run reads them; setting them afterwards
                // has no effect on the returned regions.
                command.SearchInEnclosingType = updateLocalReferences;
                command.SearchForEncapsulateField = searchForEncapsulateField;
                command.Run();

                // The out value is assigned only after Run succeeds. If Run throws, the exception
                // propagates and no result is returned.
                usedInRefOutArguments = command.UsedInRefOutArguments;

                // The regions object is returned after Dispose has run in the finally block, so
                // callers rely on it staying usable once the command is disposed.
                return command.ProjectFileRegions;
            }
            finally
            {
                // The command was assigned before the try block, so this check only guards against
                // a constructor that returns without throwing.
                if (command != null)
                {
                    command.Dispose();
                }
            }
        }

        /// <summary>
        /// Runs the SearchForMemberCommand backend commands.
        /// </summary>
        /// <param name="memberObject">The member instance object that should be searched for.</param>
        /// <param name="memberIdentifierTable">Outs a Hashtable containing references to all the member identifiers
        /// which should be updated (the keys).</param>        
        /// <returns>The found references for the member in the form of a ProjectFileSortedRegionsDictionary.</returns>
        public static ProjectFileSortedRegionsDictionary RunSearchForMemberCommand(IMember memberObject, out Hashtable memberIdentifierTable)
        {
            // Preview overload: no progress monitor, and both the preview and identifier flags are
            // forced on so that the identifier table gets filled.
            SearchForMemberCommand command = new SearchForMemberCommand(memberObject, null);
            try
            {
                command.SearchForPreview = true;
                command.SearchForIdentifier = true;
                command.Run();

                // Keys of this table are the member identifiers to update; it is read from the
                // command before disposal.
                memberIdentifierTable = command.MemberIdentifierTable;

                return command.ProjectFileRegions;
            }
            finally
            {
                if (command != null)
                {
                    command.Dispose();
                }
            }
        }

        /// <summary>
        /// Runs the search for method command backend commands.
        /// </summary>
        /// <param name="method">The method instance object that should be searched for.</param>
        /// <param name="isOverload">Specifies whether the specified method is overload.</param>
        /// <param name="isCorrect">Determines whether the errors found by the parser should be taken into account.</param>
        /// <returns>The found references for the method in the form of a ProjectFileMemberRegionsListDictionary.</returns>
        public static ProjectFileMemberRegionsListDictionary RunSearchForMethodCommand(IMethod method, bool isOverload, 
            bool isCorrect)
        {
            // The isOverload flag is passed to the constructor, not set as a property, so it must
            // be known when the command is built.
            SearchForMethodCommand command = new SearchForMethodCommand(method, null, isOverload);
            try
            {                
                // When the parser reported errors (isCorrect false), base classes are kept instead
                // of disposed, the same as in the other search methods. When isCorrect is true,
                // the command's default is left unchanged.
                if (!isCorrect)
                {
                    command.DisposeBaseClasses = false;
                }

                command.Run();

                return command.ProjectFileMemberRegions;
            }
            finally
            {
                if (command != null)
                {
                    command.Dispose();
                }
            }
        }


        /// <summary>
        /// Runs the search for identifiers command backend commands.
        /// </summary>
        /// <param name="identifier">The searched identifier instance object.</param>
        /// <param name="projectFile">The file in which the search should be performed.</param>
        /// <param name="codeObject">The searched code object (currently only the type is supported as value for this argument).</param>
        /// <param name="typesToSkip">The types that should be skipped from the search procedure.</param>
        /// <param name="pm">A progress monitoring object used for displaying status information.</param>
        /// <param name="isRenameOverloads">Determines whether the overloads for the identifier should be searched.</param>
        /// <param name="findUsageOnly">This flag is only used when the identifier type is Method or Field. It determines
        /// weather the command should return all the references of the objects or only the references for the instances
        /// of the types.</param>
        /// <param name="isCorrect">Determines whether the errors found by the parser should be taken into account.</param>
        /// <returns>The found references for the identifier in the form of a ProjectFileSortedRegionsDictionary.</returns>
        public static ProjectFileSortedRegionsDictionary RunSearchForIdentifiersCommand(IIdentifier identifier, IProjectFile projectFile, object codeObject, 
            ClassBaseCollection typesToSkip, IProgressMonitor pm, bool isRenameOverloads, bool findUsageOnly, bool isCorrect)
        {
            // typesToSkip is only available through this constructor overload; the members variant
            // below uses the one without it.
            SearchForIdentifiersCommand command = new SearchForIdentifiersCommand(projectFile, codeObject, typesToSkip, pm, isRenameOverloads, findUsageOnly);
            try
            {
                // The identifier has to be assigned before Run, since it is not a constructor
                // argument.
                command.Identifier = identifier;

                if (!isCorrect)
                {
                    command.DisposeBaseClasses = false;
                }

                command.Run();
                return command.ProjectFileSortedRegions;
            }
            finally
            {
                if (command != null)
                {
                    command.Dispose();
                }
            }
        }
        
        /// <summary>
        /// Runs the search for identifiers members command backend commands.
        /// </summary>
        /// <param name="identifier">The searched identifier instance object.</param>
        /// <param name="projectFile">The file in which the search should be performed.</param>
        /// <param name="codeObject">The searched code object (currently only the type is supported as value for this argument).</param>
        /// <param name="pm">A progress monitoring object used for displaying status information.</param>
        /// <param name="isRenameOverloads">Determines whether the overloads for the identifier should be searched.</param>
        /// <param name="findUsageOnly">This flag is only used when the identifier type is Method or Field. It determines
        /// weather the command should return all the references of the objects or only the references for the instances
        /// of the types.</param>
        /// <returns>The found references for the identifier in the form of a Hashtable.</returns>
        public static Hashtable RunSearchForIdentifiersMembersCommand(IIdentifier identifier, IProjectFile projectFile, object codeObject,
            IProgressMonitor pm, bool isRenameOverloads, bool findUsageOnly)
        {
            SearchForIdentifiersCommand command = new SearchForIdentifiersCommand(projectFile, codeObject, pm, isRenameOverloads, findUsageOnly);
            try
            {
                // This variant always keeps base classes and runs in preview mode, whatever the
                // parser state. It returns the member region table rather than sorted regions.
                command.SearchForPreview = true;
                command.Identifier = identifier;
                command.DisposeBaseClasses = false;
                command.Run();

                return command.MemberRegionTable;
            }
            finally
            {
                if (command != null)
                {
                    command.Dispose();
                }
            }
        }
        
        /// <summary>
        /// Runs the find definition command backend commands.
        /// </summary>
        /// <param name="identifier">The searched identifier instance object.</param>
        /// <param name="expression">The expression against which the identifier should be resolved.</param>
        /// <param name="currentType">The class, struct, interface in which an identifier is invoked from the expression.</param>
        /// <returns>If the expression doesn't have any interpretation, it returns null. If the identifier type is 
        /// method or field, the return value is a single IMember (MethodBase or Field). If the identifier type is
        /// type it returns a reference to the found type or an ArrayList of type references. If the identifier 
        /// represents a local variable expression, the return result will contain references to the interpretation
        /// of the expression (an ArrayList of ExpressionResult or IType references).</returns>
        public static object RunFindDefinitionCommand(IIdentifier identifier, IExpression expression, IClassBase currentType)
        {
            // Any missing input, or a type with no declarations, makes the method return null
            // without resolving anything.
            if (expression != null &&
                expression.ProjectFile != null &&
                currentType != null &&
                currentType.TypeDeclarations != null &&
                currentType.TypeDeclarations.Count > 0)
            {
                // The declaration is looked up by the expression file's full name. A type declared
                // only in other files yields null here and so gives a null result.
                ITypeDeclaration typeDeclarationObject = currentType.TypeDeclarations[expression.ProjectFile.FullName] as ITypeDeclaration;
                if (typeDeclarationObject != null)
                {
                    INamespaceDeclaration namespaceDeclaration = typeDeclarationObject.NamespaceDeclaration;

                    MemberIdentifierResolver memberIdentifierResolver = new MemberIdentifierResolver(namespaceDeclaration, 
                        currentType, null);

                    // The resolver stores its answer in identifier.Definition. The boolean result
                    // is not used, so the definition is read whether or not an interpretation was
                    // found.
                    bool hasExpressionInterpretation =
                        memberIdentifierResolver.ResolveIdentifierFromExpression(identifier, expression);

                    // A list definition holds several interpretations. Only ExpressionResult
                    // entries are unwrapped to their Value; entries of any other type are dropped.
                    if (identifier.Definition is ArrayList)
                    {
                        ArrayList definition = (ArrayList)identifier.Definition;
                        int count = definition.Count;

                        // Capacity is the source count, which is an upper bound; the result may
                        // hold fewer items, or none if no entry is an ExpressionResult.
                        ArrayList definitions = new ArrayList(count);
                        for (int i = 0; i < count; i++)
                        {
                            ExpressionResult expressionResult = definition[i] as ExpressionResult;
                            if (expressionResult != null)
                            {
                                definitions.Add(expressionResult.Value);
                            }
                        }

                        return definitions;
                    }
                    else
                    {
                        // A single definition, or null, is returned unchanged.
                        return identifier.Definition;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Runs the search for type command backend commands.
        /// </summary>
        /// <param name="projectFile">The file in which the search will be performed.</param>
        /// <param name="typeObject">The searched type.</param>
        /// <param name="pm">A reference to a progress monitoring instance object (used to display status information about the search process).</param>
        /// <param name="searchForIdentifier">Determines whether the searched type identifiers should be identify and 
        /// marked. This flag is used when the type should be renamed (then it will be true). When the references for the 
        /// type should be found in the method FindAllReferences, this flag is always false.</param>
        /// <param name="typeIdentifierTable">An Hastable containing references to all the type identifiers which should be updated.</param>
        /// <param name="findUsageOnly">This flag determines whether the searched type references should be only real instances or base classes 
        /// as well. If this flag is true, the search will return only references to instances of the specified type.</param>
        /// <returns>The found references for the member in the form of a ProjectFileSortedRegionsDictionary.</returns>
        public static ProjectFileSortedRegionsDictionary RunSearchForTypeCommand(IProjectFile projectFile, IClassBase typeObject, 
            IProgressMonitor pm, bool searchForIdentifier, out Hashtable typeIdentifierTable, bool findUsageOnly)
        {
            // Defaults isCorrect to true, so base classes follow the command's normal disposal.
            return RunSearchForTypeCommand(projectFile, typeObject, pm, searchForIdentifier, out typeIdentifierTable, 
                findUsageOnly, true);
        }
        
        /// <summary>
        /// Runs the search for type command backend commands.
        /// </summary>
        /// <param name="projectFile">The file in which the search will be performed.</param>
        /// <param name="typeObject">The searched type.</param>
        /// <param name="pm">A reference to a progress monitoring instance object (used to display status information about the search process).</param>
        /// <param name="searchForIdentifier">Determines whether the searched type identifiers should be identify and 
        /// marked. This flag is used when the type should be renamed (then it will be true). When the references for the 
        /// type should be found in the method FindAllReferences, this flag is always false.</param>
        /// <param name="typeIdentifierTable">An Hastable containing references to all the type identifiers which should be updated.</param>
        /// <param name="findUsageOnly">This flag determines whether the searched type references should be only real instances or base classes 
        /// as well. If this flag is true, the search will return only references to instances of the specified type.</param>
        /// <param name="isCorrect">Determines whether the errors found by the parser should be taken into account.</param>
        /// <returns>The found references for the member in the form of a ProjectFileSortedRegionsDictionary.</returns>
        public static ProjectFileSortedRegionsDictionary RunSearchForTypeCommand(IProjectFile projectFile, IClassBase typeObject, 
            IProgressMonitor pm, bool searchForIdentifier, out Hashtable typeIdentifierTable, bool findUsageOnly,
            bool isCorrect)
        {
            SearchForTypeCommand command = new SearchForTypeCommand(projectFile, typeObject, pm);
            try
            {
                // Both flags are applied before Run. searchForIdentifier controls whether the
                // identifier table returned below gets filled.
                command.FindUsageOnly = findUsageOnly;
                command.SearchForIdentifier = searchForIdentifier;

                if (!isCorrect)
                {
                    command.DisposeBaseClasses = false;
                }

                command.Run();
                // Read after Run and before Dispose, the same as the regions that follow.
                typeIdentifierTable = command.MemberIdentifierTable;

                return command.ProjectFileRegions;
            }
            finally
            {
                if (command != null)
                {
                    command.Dispose();
                }
            }
        }
        
        /// <summary>
        /// Runs the type identifier resolver backend commands.
        /// </summary>
        /// <param name="identifier">The searched identifier instance object.</param>
        /// <param name="nsDeclaration">The namespace declaration object.</param>
        /// <param name="type">The identifier type.</param>
        /// <param name="interfaceType">If the type is interface type, the type needs to be specified for correct resolution.</param>
        /// <returns>If the type is resolved it returns true otherwise false.</returns> 
        public static bool ResolveTypeIdentifier(IIdentifier identifier, INamespaceDeclaration nsDeclaration, 
            IClassBase type, IClassInterface interfaceType)
        {
            // Declared as the base IdentifierResolver type, so the general ResolveIdentifier path
            // is used rather than the no-validation one.
            IdentifierResolver resolver = new TypeIdentifierResolver(nsDeclaration, type, interfaceType);
            return resolver.ResolveIdentifier(identifier);
        }
        
        /// <summary>
        /// Runs the ResolveTypeIdentifierWithoutValidation backend commands.
        /// </summary>
        /// <param name="identifier">The searched identifier instance object.</param>
        /// <param name="namespaceDeclaration">The namespace declaration object.</param>
        /// <param name="currentType">The identifier type.</param>
        /// <param name="searchedObject">The value for the identifier.</param>
        /// <returns>If the type is resolved it returns true otherwise false.</returns> 
        public static bool ResolveTypeIdentifierWithoutValidation(IIdentifier identifier, INamespaceDeclaration namespaceDeclaration, 
            IClassBase currentType, object searchedObject)
        {
            TypeIdentifierResolver resolver = new TypeIdentifierResolver(namespaceDeclaration, currentType, searchedObject);
            // Skips validation. The searched object is given to the resolver up front instead of
            // being found during resolution.
            return resolver.ResolveTypeIdentifierWithoutValidation(identifier);
        }
        
        /// <summary>
        /// Used to return the main assignment expression from the expression.
        /// </summary>
        /// <param name="identifier">The IIdentifier instnace object.</param>
        /// <returns>The main assignment expression from the identifier expression. This is the expression in the form
        /// of object1.object2.(...).objectN.</returns> 
        public static IExpression GetAssignmentExpressionFromIdentifier(IIdentifier identifier)
        {
            // Purely forwards; a null identifier throws NullReferenceException here.
            return identifier.GetAssignmentExpression();
        }
    }
}
