namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// A Visual Basic module: a type whose members are shared and visible in its namespace.
    /// </summary>
    public interface IModule : IClassInterface
    {
    }
}
