namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// A TypeScript enum.
    /// </summary>
    public interface ITypeScriptEnum : ITypeScriptType
    {
    }
}
