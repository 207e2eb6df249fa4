namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// Marks a member that can be selected as a whole in the editor (methods, properties, events).
    /// </summary>
    public interface ISelectAdapter
    {
    }
}
