using System.Collections.Generic;

namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// The namespace declarations of a file or of an enclosing namespace declaration.
    /// </summary>
    public sealed class NamespaceDeclarationCollection
    {
        private readonly List<INamespaceDeclaration> items = new List<INamespaceDeclaration>();

        public int Count
        {
            get { return items.Count; }
        }

        public INamespaceDeclaration this[int index]
        {
            get { return items[index]; }
        }

        /// <summary>
        /// Null values are ignored.
        /// </summary>
        public void Add(INamespaceDeclaration value)
        {
            if (value != null)
            {
                items.Add(value);
            }
        }

        public INamespaceDeclaration[] GetArray()
        {
            return items.ToArray();
        }

        /// <summary>
        /// Returns the innermost declaration of the file whose region holds the position, or null.
        /// </summary>
        public INamespaceDeclaration SearchByLineAndColumn(IProjectFile projectFile, int line, int column)
        {
            foreach (INamespaceDeclaration declaration in items)
            {
                if (declaration == null || declaration.Region == null || !Equals(declaration.ProjectFile, projectFile))
                {
                    continue;
                }

                // IsInsideRegion gives 0 for a position inside the region.
                if (declaration.Region.IsInsideRegion(column, line) == 0)
                {
                    INamespaceDeclaration inner = declaration.NamespaceDeclarations == null ? null :
                        declaration.NamespaceDeclarations.SearchByLineAndColumn(projectFile, line, column);
                    return inner ?? declaration;
                }
            }

            return null;
        }
    }
}
