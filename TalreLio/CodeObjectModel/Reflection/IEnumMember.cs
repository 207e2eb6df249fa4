namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// A member of an enum.
    /// </summary>
    public interface IEnumMember : IMember, IInitExpression
    {
    }
}
