namespace TalreLio.Refactoring.Utils
{
    using System;
    using TalreLio.CodeObjectModel.Reflection;
    using TalreLio.Core.Services;

    /// <summary>
    /// Decides whether a namespace is already visible in a file and, if not, prepares a
    /// using/Imports directive and the region to insert it at.
    /// </summary>
    public sealed class UsingHelper
    {
        public UsingHelper()
        {
        }

        /// <summary>
        /// Returns true if the namespace is already reachable; otherwise returns false and leaves
        /// region pointing at the insertion point and import holding the new directive. Both ref
        /// values can be overwritten even when true is returned.
        /// </summary>
        public static bool IsNamespaceExistInProjectFile(INamespaceDeclaration rootNamespaceDeclaration, string searchedNamespaceName,
            ITypeDeclaration typeDeclaration, IProjectFile projectFile,
            ref IRegion region, ref IUsing import)
        {
            bool caseSensitive = projectFile.Project.CaseSensitive;

            // rootNamespaceDeclaration is the unnamed namespace for the given file
            if (string.Compare(rootNamespaceDeclaration.FullyQualifiedName, searchedNamespaceName,
            caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
            {
                return true;
            }

            if (typeDeclaration != null)
            {
                if (string.Compare(typeDeclaration.NamespaceDeclaration.FullyQualifiedName, searchedNamespaceName,
                    caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return true;
                }
            }

            if (typeDeclaration != null)
            {
                // Project-wide imports make a namespace visible in every file, so no directive is
                // needed.
                CustomStringCollection compilationImports = typeDeclaration.Unit.Project.Imports;

                // cc caches the count; the collection is not changed inside the loop.
                for (int ii = 0, cc = compilationImports.Count; ii < cc; ii++)
                {
                    string namespaceName = compilationImports[ii];

                    if (string.Compare(namespaceName, searchedNamespaceName,
                        projectFile.Project.CaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        return true;
                    }
                }
            }

            IRegion originalRegion = null;

            if (CheckNamespaceNameInUsingList(rootNamespaceDeclaration, searchedNamespaceName, typeDeclaration,
                caseSensitive, ref region, ref import))
            {
                return true;
            }

            // Keeps the region chosen at file level so that a failed search inside the type's
            // namespace does not leave the insertion point inside that namespace.
            originalRegion = region;

            if (typeDeclaration != null)
            {
                if (CheckNamespaceNameInUsingList(typeDeclaration.NamespaceDeclaration, searchedNamespaceName,
                    typeDeclaration, caseSensitive, ref region, ref import))
                {
                    return true;
                }
            }

            // Determine the using region to insert the new using statement
            if (originalRegion != null)
            {
                // The file-level placement wins over the namespace-level one whenever the first
                // search produced a region.
                region = originalRegion;
            }

            return false;
        }

        private static bool CheckNamespaceNameInUsingList(INamespaceDeclaration namespaceDeclaration, string searchedNamespaceName, ITypeDeclaration typeDeclaration,
            bool caseSensitive, ref IRegion region, ref IUsing import)
        {
            IUsing usingObject = namespaceDeclaration.Using;
            region = usingObject.Region;

            // Create a using region if none present.
            bool defaultUsingsCreated = region == null;

            if (region == null)
            {
                // The first nested namespace gives the insertion point, so the directive goes
                // above it.
                if (namespaceDeclaration.NamespaceDeclarations.Count > 0)
                {
                    // Check to see if the type declaration and the namespace declaration
                    // are both declared together.  If this is true, we need to make sure
                    // the using statment gets inserted before this type.
                    region = namespaceDeclaration.NamespaceDeclarations[0].Region;
                }

                // If this is still null, then the line above 'should'
                // be a structure of class type.
                if ((region == null) && (typeDeclaration != null))
                {
                    if (typeDeclaration.Region != null)
                    {
                        region = typeDeclaration.Region.Clone();

                        // Need to take into account warnings that are -implied- at compile-
                        // time by the language compilers.  C#.NET is at least this way, VB.NET
                        // does not have an implicit conversion warning.
                        IRegion compilationRegion = namespaceDeclaration.Unit.CompilationOptionsRegion;

                        if (compilationRegion != null)
                        {
                            // Options ending on line 3 give an insertion start of line 4.
                            region.StartLine = compilationRegion.EndLine + 1;
                        }
                        else
                        {
                            region.StartLine = 1;
                        }

                        region.StartColumn = 1;
                    }
                }
            }

            // A new logic has been added for inserting imports to a correct place in a source file.
            // It will support inserting imports inside/outside namespace.
            else
            {
                // Inserts on the line after the last existing using, starting at column 1; the
                // clone keeps the original using region unchanged.
                region = usingObject.Region.Clone();
                region.StartLine = (region.EndLine + 1);
                // EndColumn is set to 1 as well, making the insertion region a single line with
                // both columns at 1.
                region.StartColumn = (region.EndColumn = 1);
                region.EndLine = region.StartLine;
            }

            if (region == null)
            {
                IParserService parserService =
                    (IParserService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(IParserService));
                // Fallback when no using block, nested namespace or type region gives a position:
                // insert at the top of the file.
                region = parserService.CreateRegion(1, 1, 0, 1, 1, 0);
                import = CreateAndAddImport(namespaceDeclaration, searchedNamespaceName, usingObject, defaultUsingsCreated);
                return false;
            }

            // Check to see each using member in the using region...
            UsingMemberCollection usings = usingObject.Usings;

            for (int ii = 0, cc = usings.Count; ii < cc; ii++)
            {
                IUsingMember usingItem = usings[ii];

                if (string.Compare(usingItem.FullyQualifiedName, searchedNamespaceName, caseSensitive
                        ? StringComparison.Ordinal
                        : StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return true;
                }
            }

            // Aliased usings count too, compared by the fully qualified name they point to.
            UsingMemberListDictionary aliases = usingObject.Aliases;

            for (int jj = 0, cc = aliases.Count; jj < cc; jj++)
            {
                IUsingMember usingItem = aliases[jj];

                if (string.Compare(usingItem.FullyQualifiedName, searchedNamespaceName, caseSensitive
                        ? StringComparison.Ordinal
                        : StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return true;
                }
            }

            import = CreateAndAddImport(namespaceDeclaration, searchedNamespaceName, usingObject, defaultUsingsCreated);
            return false;
        }

        private static IUsing CreateAndAddImport(INamespaceDeclaration namespaceDeclaration, string searchedNamespaceName, IUsing usingObject, bool defaultUsingsCreated)
        {
            if (defaultUsingsCreated)
            {
                if (namespaceDeclaration.ProjectFile.Project.Language == ProjectLanguage.CSharp)
                {
                    // With no using block to extend, the text ends its own statement (the ambience
                    // writes the keyword): C# needs the semicolon, VB does not.
                    searchedNamespaceName = searchedNamespaceName + ";" + Environment.NewLine;
                }
                else
                {
                    searchedNamespaceName = searchedNamespaceName + Environment.NewLine;
                }
            }

            // EmptyClone gives a using object that holds only the new member, leaving the file's
            // own using list untouched.
            IUsing usingToInsert = usingObject.EmptyClone();
            usingToInsert.Usings.Add((usingToInsert.GetUsingMember(usingToInsert, searchedNamespaceName)));

            return usingToInsert;
        }
    }
}
