namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// A type parameter of a TypeScript generic declaration.
    /// </summary>
    public interface ITypeScriptTypeParameter : ITypeScriptType
    {
    }
}
