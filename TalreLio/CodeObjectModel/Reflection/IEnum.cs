/*
 * An enum type with its members and the region of its integral type.
 */
using TalreLio.CodeObjectModel.Reflection.CompilationUnit;

namespace TalreLio.CodeObjectModel.Reflection
{
    public interface IEnum : IClassBase
    {
        EnumMemberCollection Members { get; }

        IRegion IntegralTypeRegion { get; }
    }
}
