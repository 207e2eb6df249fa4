namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// A type loaded from a referenced assembly rather than parsed from source.
    /// </summary>
    public interface ISystemClass : IClassInterface
    {
    }
}
