/*
 * A field member with creation and init expressions and an assigned flag.
 */
namespace TalreLio.CodeObjectModel.Reflection
{
    public interface IField : IMember, ICreationExpression, IInitExpression
    {
        bool IsAssigned { get; set; }
    }
}
