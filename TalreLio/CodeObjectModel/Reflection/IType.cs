using System;

namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// A type of the code model: one type however many partial declarations it has.
    /// </summary>
    public interface IType : IClassContent
    {
        IProject Project { get; }

        string ShortName { get; }

        string Key { get; }

        string DisplayName { get; }

        INamespace Namespace { get; }

        /// <summary>
        /// The declarations of this type, one per file that declares a part of it.
        /// </summary>
        TypeDeclarationListDictionary TypeDeclarations { get; }

        /// <summary>
        /// The enclosing type of a nested type; null otherwise.
        /// </summary>
        IType Parent { get; set; }

        void Cleanup();

        void Deserialize();
    }
}
