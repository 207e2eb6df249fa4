namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// A TypeScript property (get/set accessors).
    /// </summary>
    public interface ITypeScriptProperty : ITypeScriptMember
    {
        bool CanGet { get; }

        bool CanSet { get; }
    }
}
