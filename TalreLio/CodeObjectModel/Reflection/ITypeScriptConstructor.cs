namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// A TypeScript constructor.
    /// </summary>
    public interface ITypeScriptConstructor : ITypeScriptMethod
    {
    }
}
