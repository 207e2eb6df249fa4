namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// A TypeScript field of a class.
    /// </summary>
    public interface ITypeScriptMemberVariable : ITypeScriptMember
    {
    }
}
