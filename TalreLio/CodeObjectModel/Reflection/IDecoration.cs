/*
 * The modifiers and attribute sections of a declaration, with Is flags for checking single
 * modifiers such as abstract, static, public, override, partial or extension. Decorations can be
 * compared through IComparable.
 */
using System;

namespace TalreLio.CodeObjectModel.Reflection
{
    public interface IDecoration : IComparable
    {
        MemberModifiers Modifiers { get; set; }

        AttributeSectionCollection Attributes { get; }

        bool IsAbstract { get; }

        bool IsSealed { get; }

        bool IsStatic { get; }

        bool IsVirtual { get; }

        bool IsPublic { get; }

        bool IsProtected { get; }

        bool IsPrivate { get; }

        bool IsInternal { get; }

        bool IsReadonly { get; }

        bool IsProtectedInternal { get; }

        bool IsLiteral { get; }

        bool IsOverride { get; }

        bool IsOverloads { get; }

        bool IsNew { get; }

        bool IsExtern { get; }

        bool IsPartial { get; }

        bool IsExtension { get; }
    }
}
