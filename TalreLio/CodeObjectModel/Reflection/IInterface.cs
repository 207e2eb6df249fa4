namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// An interface type.
    /// </summary>
    public interface IInterface : IClassInterface
    {
    }
}
