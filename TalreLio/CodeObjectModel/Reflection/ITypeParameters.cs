namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// A generic declaration: it has type parameters.
    /// </summary>
    public interface ITypeParameters
    {
        ClassBaseCollection TypeParameters { get; }
    }
}
