namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// A TypeScript interface.
    /// </summary>
    public interface ITypeScriptInterface : ITypeScriptType
    {
        TypeScriptTypeCollection TypeParameters { get; }
    }
}
