using System.Xml;
using TalreLio.CodeObjectModel.Reflection.DeclarationBody;
using TalreLio.CodeObjectModel.Reflection.DeclarationBody.Members;

namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// Common base for classes, interfaces, structs, enums and delegates.
    /// </summary>
    public interface IClassBase : IType, IDecoration
    {
        /// <summary>
        /// Base types as written in the declaration.
        /// </summary>
        ReturnTypeCollection BaseTypes { get; }

        /// <summary>
        /// Base types resolved to classes; this can be set once resolution runs.
        /// </summary>
        ClassCollection BaseClasses { get; set; }

        ClassType ClassType { get; }

        ITypeDeclaration CurrentTypeDeclaration { get; }

        /// <summary>
        /// True when the type is declared inside another type.
        /// </summary>
        bool IsNestedType { get; }

        ClassBaseCollection InnerTypeMembers { get; }

        /// <summary>
        /// Name in reflection form, used for documentation output.
        /// </summary>
        string ReflectionName { get; }

        /// <summary>
        /// Writes the reflection info.
        /// </summary>
        /// <param name="method">The method.</param>
        /// <param name="writer">The writer.</param>
        /// <param name="documentInheritedMembers">If set to <c>true</c> [document inherited members].</param>
        void WriteReflectionInfo(HelpFileNamingMethod method, XmlWriter writer, bool documentInheritedMembers);

        /// <summary>
        /// Writes the members reflection info.
        /// </summary>
        /// <param name="method">The method.</param>
        /// <param name="writer">The writer.</param>
        /// <param name="prefix">The prefix.</param>
        /// <param name="subgroup">The subgroup.</param>
        /// <param name="members">The members.</param>
        /// <param name="inheritedMembers">The inherited members.</param>
        /// <param name="documentInheritedMembers">If set to <c>true</c> [document inherited members].</param>
        void WriteMembersReflectionInfo(HelpFileNamingMethod method, XmlWriter writer, string prefix, string subgroup, MemberCollection members, MemberCollection inheritedMembers, bool documentInheritedMembers);

        /// <summary>
        /// Writes the overload members reflection info.
        /// </summary>
        /// <param name="method">The method.</param>
        /// <param name="writer">The writer.</param>
        /// <param name="members">The members.</param>
        void WriteOverloadMembersReflectionInfo(HelpFileNamingMethod method, XmlWriter writer, MemberCollection members);
    }
}
