/*
 * Finds references to one named identifier across the solution that contains the source namespace
 * declaration's project. The constructor fixes the search context: the source project, its
 * case-sensitivity, the namespace resolved through the parser service, and the identifier's name
 * and region. Run then collects compilation units and assembly attributes and walks namespace
 * declarations, usings, types and attribute sections. Each Populate method first compares names,
 * ordinally or ignoring case as the source project dictates, then asks a
 * NamespaceIdentifierResolver to confirm the hit. Only confirmed hits reach AddIdentifierMatches,
 * which records the identifier's region under its project file.
 */
namespace ExpressionEvaluatorSupport
{
    using System;
    using System.Collections;

    using TalreLio.CodeObjectModel.Reflection;
    using TalreLio.Core.Services;
    using TalreLio.Refactoring.Commands;

    /// <summary>
    /// Represents a command used for finding references to a symbol across a solution. 
    /// </summary>
    internal sealed class FindReferencesCommand : AbstractSearchTypeCommand
    {
        /// <summary>
        /// Namespace of the source type whose symbol is being searched.
        /// </summary>
        private INamespaceDeclaration _sourceNamespaceDeclaration;

        /// <summary>
        /// Resolved namespace of the source type.
        /// </summary>
        private INamespace _sourceNamespace; 

        /// <summary>
        /// Project of the source namespace declaration.
        /// </summary>
        private IProject _sourceTypeProject;

        /// <summary>
        /// Indicates whether the source project is case-sensitive.
        /// </summary>
        private bool _isSourceProjectCaseSensitive = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="FindReferencesCommand"/> class.
        /// </summary>
        /// <param name="namespaceDeclaration">Namespace declaration of the containing type.</param>
        /// <param name="sourceIdentifier">The identifier to search references for.</param>
        /// <param name="progressMonitor">The <see cref="IProgressMonitor"/> to display search progress and status information.</param>
        public FindReferencesCommand(INamespaceDeclaration namespaceDeclaration, IIdentifier sourceIdentifier, IProgressMonitor progressMonitor)
        {
            // Each assignment here depends on the one before it: the project file comes from the
            // declaration, the project from the file, and the case rule from the project, so
            // namespaceDeclaration must not be null.
            _sourceNamespaceDeclaration = namespaceDeclaration;
            _currentProjectFile = _sourceNamespaceDeclaration.ProjectFile;
            _sourceTypeProject = _currentProjectFile.Project;
            _isSourceProjectCaseSensitive = _sourceTypeProject.CaseSensitive;

            // The namespace is resolved once from the declaration's fully qualified name, and
            // every resolver built later shares it; the cast means the declaration must also
            // implement IClassContent, or an InvalidCastException is thrown.
            IParserService parserService = (IParserService) ServiceManager.Services.GetService(typeof(IParserService));
            _sourceNamespace = parserService.GetNamespace(((IClassContent)namespaceDeclaration).FullyQualifiedName, _sourceTypeProject, _isSourceProjectCaseSensitive);
            _sourceIdentifier = sourceIdentifier;
            // The cached name is what every comparison in this class checks against; while it is
            // null, no identifier can ever match.
            _sourceName = _sourceIdentifier.Name;
            _sourceRegion = _sourceIdentifier.Region;
            _pm = progressMonitor;
        }

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            // Both the base disposal and DisposeClassBaseClasses run only when disposing is true;
            // a call with false does nothing here.
            if (disposing)
            {
                base.Dispose(disposing);
                DisposeClassBaseClasses();
            }
        }

        /// <inheritdoc />
        public override void Run()
        {
            // The table returned by GetAssemblyAttributes is the starting point, and the projects'
            // attributes are merged into it below.
            Hashtable assemblyAttributeTable = GetAssemblyAttributes();
            ISolution solution = _sourceTypeProject.Solution;
            CompilationUnitCollection units = new CompilationUnitCollection();
            // GetProjectFiles fills units, which become the full list of compilation units
            // searched below.
            GetProjectFiles(solution, _sourceTypeProject, units);
            ProjectListDictionary projects = solution.Projects;
            if(projects != null)
            {
                int projectCount = projects.Count;
                for(int i = 0; i < projectCount; i++)
                {
                    // The first value stored for a key wins; for example, if projects 0 and 2 both
                    // carry key K, project 0's value is kept and project 2's is skipped.
                    IDictionaryEnumerator entryEnumerator = projects[i].AssemblyAttributes.GetEnumerator();
                    using(entryEnumerator as IDisposable)
                    {
                        while(entryEnumerator.MoveNext())
                        {
                            DictionaryEntry entry = (DictionaryEntry)entryEnumerator.Current;
                            if(!assemblyAttributeTable.Contains(entry.Key))
                            {
                                assemblyAttributeTable.Add(entry.Key, entry.Value);
                            }
                        }
                    }
                }
            }

            int unitCount = units.Count;
            if(_pm != null)
            {
                // The total is the unit count, and Worked receives the loop index before each
                // unit, so with 4 units it is given 0, 1, 2 and 3, followed by Done.
                _pm.BeginProgress(string.Empty, unitCount);
            }
            for(int i = 0; i < unitCount; i++)
            {
                if(_pm != null)
                {
                    _pm.Worked(i);
                }
                ICompilationUnit unit = units[i];
                NamespaceDeclarationCollection namespaces = unit.NamespaceDeclarations;
                int namespaceCount = namespaces.Count;
                INamespaceDeclaration namespaceDeclaration = null;
                // For each namespace declaration, its own declaration identifiers are searched
                // first and then its usings and aliases, all recorded against that declaration's
                // project file.
                for(int x = 0; x < namespaceCount; x++)
                {
                    namespaceDeclaration = namespaces[x];
                    PopulateIdentifiersFromClassBase(namespaceDeclaration.ProjectFile, namespaceDeclaration, namespaceDeclaration.DeclarationIdentifiers);
                    PopulateIdentifiersFromUsings(namespaceDeclaration.ProjectFile, namespaceDeclaration);
                }
                ClassBaseCollection types = unit.TypesTable;
                int typeCount = types.Count;
                for(int x = 0; x < typeCount; x++)
                {
                    // _currentType holds the type being walked during the call and stays set to
                    // the last type of the last unit once the loop ends.
                    _currentType = types[x];
                    PopulateIdentifiersFromType(_currentType);
                }
            }
            if(assemblyAttributeTable != null)
            { 
                // Assembly attribute sections are searched only after every unit, with null as the
                // first argument; every table value must be an AttributeSectionCollection, or the
                // cast throws.
                IDictionaryEnumerator attributesEnumerator = assemblyAttributeTable.GetEnumerator();
                using(attributesEnumerator as IDisposable)
                {
                    while(attributesEnumerator.MoveNext())
                    {
                        DictionaryEntry attributesEntry = (DictionaryEntry)attributesEnumerator.Current;
                        AttributeSectionCollection assemblyAttributes = (AttributeSectionCollection)attributesEntry.Value;
                        PopulateIdentifiersFromAttributes(null, assemblyAttributes);
                    }
                }
            }
            // Done is reported only when a monitor was supplied, matching the BeginProgress call
            // above.
            if(_pm != null)
            {
                _pm.Done();
            }
        }

        /// <summary>
        /// Searches an <see cref="INamespaceDeclaration"/>'s <see cref="IUsing"/> attribute for the source symbol. 
        /// </summary>
        /// <param name="projectFile">The project file to add symbol ranges to.</param>
        /// <param name="namespaceDeclaration">The namespace to search from.</param>
        protected void PopulateIdentifiersFromUsings(IProjectFile projectFile, INamespaceDeclaration namespaceDeclaration)
        {
            // A null declaration, or one with no using block, yields no matches.
            if(namespaceDeclaration == null)
            {
                return;
            }

            IUsing usingReferences = namespaceDeclaration.Using;
            if((usingReferences == null))
            {
                return;
            }
            UsingMemberCollection usingMemberCollection = usingReferences.Usings;
            int usingMemberCount = usingMemberCollection.Count;
            
            // Plain usings are searched before aliases, and both go through the overload that
            // resolves with the namespace declaration and no type.
            for(int i = 0; i < usingMemberCount; i++)
            {
                PopulateIdentifiersFromClassBase(projectFile, namespaceDeclaration, usingMemberCollection[i].DeclarationIdentifiers);
            }

            UsingMemberListDictionary usingMemberAliases = usingReferences.Aliases;
            int usingMemberAliasesCount = usingMemberAliases.Count;
            for(int i = 0; i < usingMemberAliasesCount; i++)
            {
                PopulateIdentifiersFromClassBase(projectFile, namespaceDeclaration, usingMemberAliases[i].DeclarationIdentifiers);
            }
        }

        /// <inheritdoc />
        protected override void PopulateIdentifiersFromExpression(IExpression expression, IAttribute attribute)
        {
            if(expression == null)
            {
                return;
            }

            // The attribute parameter is not read in this body; matching depends only on the
            // expression and its nested expressions.
            IdentifierCollection identifiers = expression.Identifiers;
            int identifierCount = identifiers.Count;
            IIdentifier identifier = null;

            for(int i = 0; i < identifierCount; i++)
            {
                identifier = identifiers[i];
                if(_sourceName != null)
                {
                    // With a case-insensitive source project, "Foo" matches "foo"; with a
                    // case-sensitive one, only "Foo" matches.
                    if(string.Equals(_sourceName, identifier.Name, _isSourceProjectCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase))
                    {
                        // The resolver's context comes from the expression: the namespace of its
                        // parent type declaration (null when there is none) and its parent type
                        // when that is an IClassBase (null otherwise).
                        ITypeDeclaration typeDeclaration = expression.ParentTypeDeclaration;
                        IClassBase parentClassType = expression.ParentType as IClassBase;
                        INamespaceDeclaration namespaceDeclaration = (typeDeclaration != null ? typeDeclaration.NamespaceDeclaration : null);
                        NamespaceIdentifierResolver resolver = new NamespaceIdentifierResolver(namespaceDeclaration, parentClassType, _sourceNamespace, _isSourceProjectCaseSensitive);
                        // A name match alone is not enough; the identifier is recorded only when
                        // the resolver accepts it in the context of this expression.
                        if(resolver.ResolveIdentifierFromExpression(identifier, expression))
                        {
                            AddIdentifierMatches(identifier, expression.ProjectFile);
                        }
                    }
                }
            }

            // Nested expressions are searched after this level's identifiers, so the walk follows
            // the expression's nesting depth.
            ExpressionCollection innerExpressions = expression.InnerExpressions;
            if(innerExpressions != null)
            {
                if(innerExpressions.Count > 0)
                {
                    PopulateIdentifiersFromExpressions(innerExpressions);
                }
            }
        }

        /// <inheritdoc />
        protected override void PopulateIdentifiersFromExpression(IExpression expression)
        {
            // Forwards to the two-argument overload with no attribute, so both entry points share
            // one matching path.
            PopulateIdentifiersFromExpression(expression, null);
        }

        /// <summary>
        /// Searches for type an identifier references in a <see cref="INamespaceDeclaration"/>.
        /// </summary>
        /// <param name="namespaceDeclaration">Namespace declaration to resolve the identifier location to.</param>
        /// <param name="projectFile">Project file to add references to.</param>
        /// <param name="type">The type to search references in.</param>
        /// <param name="identifiers">The <see cref="IdentifierCollection"/> to search from.</param>
        private void PopulateIdentifiersFromClassBase(INamespaceDeclaration namespaceDeclaration, IProjectFile projectFile, IClassBase type, IdentifierCollection identifiers)
        {
            // This overload gives the resolver both the namespace declaration and the type;
            // identifiers must not be null, because its Count is read without a check.
            int identifierCount = identifiers.Count;
            IIdentifier identifier = null;

            for(int i = 0; i < identifierCount; i++)
            {
                identifier = identifiers[i];
                if(_sourceName != null)
                {
                    if(string.Equals(_sourceName, identifier.Name, _isSourceProjectCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase))
                    {
                        NamespaceIdentifierResolver resolver = new NamespaceIdentifierResolver(namespaceDeclaration, type, _sourceNamespace, _isSourceProjectCaseSensitive);
                        if(resolver.ResolveIdentifier(identifier))
                        {
                            AddIdentifierMatches(identifier, projectFile);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Searches the given identifiers of a <see cref="INamespaceDeclaration"/> for the source symbol.
        /// </summary>
        /// <param name="projectFile">Project file to add references to.</param>
        /// <param name="namespaceDeclaration">Namespace declaration to resolve the identifier location to.</param>
        /// <param name="identifiers">The <see cref="IdentifierCollection"/> to search from.</param>
        private void PopulateIdentifiersFromClassBase(IProjectFile projectFile, INamespaceDeclaration namespaceDeclaration, IdentifierCollection identifiers)
        {
            int identifierCount = identifiers.Count;
            IIdentifier identifier = null;

            for(int i = 0; i < identifierCount; i++)
            {
                identifier = identifiers[i];
                if(_sourceName != null)
                {
                    if(string.Equals(_sourceName, identifier.Name, _isSourceProjectCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase))
                    {
                        // Unlike the four-parameter overload, no type is passed, so resolution
                        // depends only on the namespace declaration.
                        NamespaceIdentifierResolver resolver = new NamespaceIdentifierResolver(namespaceDeclaration, null, _sourceNamespace, _isSourceProjectCaseSensitive);
                        if(resolver.ResolveIdentifier(identifier))
                        {
                            AddIdentifierMatches(identifier, projectFile);
                        }
                    }
                }
            }
        }

        /// <inheritdoc />
        protected override void PopulateIdentifiers(IProjectFile projectFile, IClassBase type, IdentifierCollection identifiers)
        {
            int identifierCount = identifiers.Count;
            IIdentifier identifier = null;

            for(int i = 0; i < identifierCount; i++)
            {
                // When a type is given, the loop returns on reaching the last index, so that
                // identifier is never compared: with 3 identifiers only indices 0 and 1 are
                // checked, and with 1 identifier none is. When type is null, all of them are
                // checked.
                if(type != null && i == (identifierCount - 1))
                {
                    return;
                }

                identifier = identifiers[i];
                if(_sourceName != null)
                {
                    if(string.Equals(_sourceName, identifier.Name, _isSourceProjectCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase))
                    {
                        INamespaceDeclaration namespaceDeclaration = null;
                        if(type != null)
                        {
                            // The namespace is looked up from the type's declaration in this
                            // project file by FullName; it stays null when there is no type, no
                            // declaration table, or no entry for this file.
                            if(type.TypeDeclarations != null)
                            {
                                ITypeDeclaration declaration = type.TypeDeclarations[projectFile.FullName];
                                if(declaration != null)
                                {
                                    namespaceDeclaration = declaration.NamespaceDeclaration;
                                }
                            }
                        }

                        // namespaceDeclaration may be null here, and the type may be null too,
                        // when the identifiers are not tied to a type.
                        NamespaceIdentifierResolver resolver = new NamespaceIdentifierResolver(namespaceDeclaration, type, _sourceNamespace, _isSourceProjectCaseSensitive);
                        if(resolver.ResolveIdentifier(identifier))
                        {
                            AddIdentifierMatches(identifier, projectFile);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Add the given identifier to the project file's symbol ranges.
        /// </summary>
        /// <param name="identifier">The identifier to check.</param>
        /// <param name="projectFile">The project file to check the identifier in.</param>
        private void AddIdentifierMatches(IIdentifier identifier, IProjectFile projectFile)
        {
            // Each match gets its own one-element region collection, so every call adds a separate
            // entry.
            RegionCollection regions = new RegionCollection(1);
            IRegion identifierRegion = identifier.Region;

            regions.Add(identifierRegion);

            // In preview mode, the region is also mapped to the identifier's parent when that
            // parent is a namespace declaration, and to null otherwise; a region already in the
            // table is not added again.
            if(_isSearchForPreview)
            {
                try
                {
                    if(!_memberRegionTable.Contains(identifierRegion))
                    {
                        _memberRegionTable.Add(identifierRegion, identifier.Parent as INamespaceDeclaration);
                    }
                }
                catch(Exception exception)
                {
                    // Any exception from the preview bookkeeping is logged through the
                    // handled-exception service and does not stop the match from being recorded
                    // below.
                    IHandledExceptionService logger = (IHandledExceptionService) ServiceManager.Services.GetService(typeof(IHandledExceptionService));
                    logger.LogExceptionHandler(exception);
                }
            }

            // The entry is keyed by the project file's full name, so every match in the same file
            // is added under the same key.
            ProjectFileSortedRegions projectFileSymbols = new ProjectFileSortedRegions(projectFile, regions);
            _projectFileRegions.Add(projectFile.FullName, projectFileSymbols);
        }
    }
}
