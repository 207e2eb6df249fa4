using System;
using System.Collections.Generic;
using System.Xml;

namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// One declaration of a type in one file (a partial type has several).
    /// </summary>
    public interface ITypeDeclaration : IScope, IDeclarationIdentifier, IComparable
    {
        ICompilationUnit Unit { get; }

        IProjectFile ProjectFile { get; }

        INamespaceDeclaration NamespaceDeclaration { get; set; }

        IType Parent { get; set; }

        MemberModifiers Modifiers { get; set; }

        IRegion ModifiersRegion { get; set; }

        IRegion BaseTypesDeclarationRegion { get; set; }

        IRegion TypeBodyStartRegion { get; set; }

        IdentifierCollectionList BaseIdentifiers { get; set; }

        ReturnTypeCollection BaseTypes { get; set; }

        ReturnTypeCollection BaseInterfaces { get; }

        /// <summary>
        /// Resolved full names of return types, keyed by the name as written.
        /// </summary>
        Dictionary<string, string> ReturnTypesCache { get; }

        bool IsPartial { get; }

        void WriteReflectionInfo(HelpFileNamingMethod method, XmlWriter writer, bool documentInheritedMembers);
    }
}
