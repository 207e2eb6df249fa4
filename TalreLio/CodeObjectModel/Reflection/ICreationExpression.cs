/*
 * Holder of a settable creation expression; IField is one implementer.
 */
namespace TalreLio.CodeObjectModel.Reflection
{
    public interface ICreationExpression
    {
        IExpression CreationExpression { get; set; }
    }
}
