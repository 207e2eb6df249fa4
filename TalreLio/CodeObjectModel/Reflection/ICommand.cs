/*
 * A runnable command with a Run method and a settable, untyped Owner object.
 */
namespace TalreLio.CodeObjectModel.Reflection
{
    public interface ICommand
    {
        object Owner { get; set; }

        void Run();
    }
}
