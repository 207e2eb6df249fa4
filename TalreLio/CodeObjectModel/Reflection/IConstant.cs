namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// A constant member of a type.
    /// </summary>
    public interface IConstant : IMember, IInitExpression
    {
    }
}
