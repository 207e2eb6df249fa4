namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// A class (or a VB module).
    /// </summary>
    public interface IClass : IClassInterface
    {
    }
}
