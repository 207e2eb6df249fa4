namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// A constant declared in a statement.
    /// </summary>
    public interface ILocalConstant : ILocalVariable
    {
    }
}
