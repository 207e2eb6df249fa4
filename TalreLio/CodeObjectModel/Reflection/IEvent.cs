/*
 * An event member with blocks and regions for its add, remove and raise accessors, plus a
 * comparison against an interface event.
 */
using TalreLio.CodeObjectModel.Reflection.CompilationUnit.ExpressionBody;

namespace TalreLio.CodeObjectModel.Reflection
{
    public interface IEvent : IMember, IRoutine, IParameters, ISelectAdapter, IImplementsIdentifiers
    {
        IBlock AddBlock { get; set; }

        IBlock RemoveBlock { get; set; }

        IBlock RaiseEventBlock { get; set; }

        IRegion AddRegion { get; set; }

        IRegion RemoveRegion { get; set; }

        IRegion RaiseEventRegion { get; set; }

        int CompareToInterfaceMember(IEvent ev);
    }
}
