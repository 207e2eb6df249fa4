namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// A TypeScript index signature.
    /// </summary>
    public interface ITypeScriptIndexer : ITypeScriptMember
    {
        TypeScriptParameterCollection Parameters { get; }
    }
}
