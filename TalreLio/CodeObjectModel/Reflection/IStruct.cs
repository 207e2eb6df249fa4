namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// A struct (value type).
    /// </summary>
    public interface IStruct : IClassInterface
    {
    }
}
