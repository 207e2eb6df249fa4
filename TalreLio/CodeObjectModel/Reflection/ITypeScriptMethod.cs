namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// A TypeScript method or function.
    /// </summary>
    public interface ITypeScriptMethod : ITypeScriptMember
    {
        TypeScriptParameterCollection Parameters { get; }
    }
}
