namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// A parameter of a script (JavaScript) function.
    /// </summary>
    public interface IScriptParameter : IScope
    {
        string Name { get; }

        IScriptFunction ParentFunction { get; }

        IScript GetProjectFileScript();
    }
}
