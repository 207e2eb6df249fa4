/*
 * A type declaration that groups its members by kind: fields, constants, properties, indexers,
 * methods, operators, events and nested types. It adds lookups for delegates, inner types, members
 * and extension methods. Built on IClassBase and ITypeParameters, it also answers inheritance
 * queries such as inherited members, depth of inheritance and HasBaseType.
 */
using TalreLio.CodeObjectModel.Reflection.DeclarationBody;
using TalreLio.CodeObjectModel.Reflection.DeclarationBody.Members;
using TalreLio.CodeObjectModel.Reflection.DeclarationBody.TypeParameters;

namespace TalreLio.CodeObjectModel.Reflection
{
    public interface IClassInterface : IClassBase, ITypeParameters
    {
        MemberCollection InnerMembers { get; }

        ClassCollection InnerClasses { get; }

        StructCollection InnerStructs { get; }

        DelegateCollection InnerDelegates { get; }

        EnumCollection InnerEnums { get; }

        ConstantCollection Constants { get; }

        FieldCollection Fields { get; }

        OperatorCollection Operators { get; }

        PropertyCollection Properties { get; }

        bool HasDefaultProperties { get; }

        PropertyCollection DefaultProperties { get; }

        IndexerCollection Indexers { get; }

        MethodCollection Methods { get; }

        EventCollection Events { get; }

        MethodCollection PartialMethodDeclarations { get; }

        bool IsMembersMapped { get; set; }

        // Methods
        int Accessors(IPropertyBase member);

        int Accessors(IPropertyBase member, bool parseOnly);

        /// <summary>
        /// SearchDelegate and SearchInnerType both take a full name and a case-sensitivity flag.
        /// </summary>
        IDelegate SearchDelegate(string fullName, bool isCaseSensitive);

        IClassBase SearchInnerType(string fullName, bool isCaseSensitive);

        /// <summary>
        /// SearchMember returns a single IMember, while SearchMembers returns a MemberCollection
        /// for the same name.
        /// </summary>
        IMember SearchMember(string memberName);

        MemberCollection SearchMembers(string memberName);

        MethodCollection SearchExtensionMethods(string memberName);

        MemberCollection GetInheritedMembers(bool documentInheritedMembers, bool documentInheritedFromReferencesMembers);

        void DisposeBaseClasses();

        int CalculateDepthOfInheritance(bool onlyWithingAssembly);

        bool HasBaseType(IClassInterface type);
    }
}
