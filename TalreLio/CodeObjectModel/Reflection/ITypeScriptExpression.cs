namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// An expression of a TypeScript statement.
    /// </summary>
    public interface ITypeScriptExpression : IScope
    {
    }
}
