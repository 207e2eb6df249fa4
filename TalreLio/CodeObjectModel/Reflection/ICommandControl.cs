/*
 * A command control whose only member is a settable Enabled flag.
 */
namespace TalreLio.CodeObjectModel.Reflection
{
    public interface ICommandControl
    {
        bool Enabled { get; set; }
    }
}
