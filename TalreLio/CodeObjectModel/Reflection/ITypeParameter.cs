using System.Xml;

namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// A type parameter of a generic type or method.
    /// </summary>
    public interface ITypeParameter : IClassBase, IType, IDecoration
    {
        /// <summary>
        /// The generic type or method that declares the parameter.
        /// </summary>
        ITypeParameters Owner { get; set; }

        /// <summary>
        /// The constraints of the parameter (where clause).
        /// </summary>
        ReturnTypeCollection Constraints { get; }

        void WriteReflectionInfo(HelpFileNamingMethod method, XmlWriter writer, bool includeParent);
    }
}
