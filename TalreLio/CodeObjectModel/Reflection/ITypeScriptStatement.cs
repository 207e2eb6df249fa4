namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// A statement of a TypeScript member body.
    /// </summary>
    public interface ITypeScriptStatement : IScope
    {
    }
}
