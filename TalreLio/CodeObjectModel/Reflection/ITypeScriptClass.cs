namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// A TypeScript class.
    /// </summary>
    public interface ITypeScriptClass : ITypeScriptType
    {
        TypeScriptTypeCollection TypeParameters { get; }
    }
}
