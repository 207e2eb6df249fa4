/*
 * A delegate type with its return type, its Invoke method and a settable event-handler flag.
 */
using TalreLio.CodeObjectModel.Reflection.DeclarationBody.Members;

namespace TalreLio.CodeObjectModel.Reflection
{
    public interface IDelegate : IClassBase
    {
        IReturnType ReturnType { get; }

        IMethod InvokeMethod { get; }

        bool IsEventHandler { get; set; }
    }
}
