using System.Collections.Generic;

namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// A type reference written in TypeScript source.
    /// </summary>
    public interface ITypeScriptReturnType
    {
        string Name { get; }

        string FullName { get; }

        List<ITypeScriptReturnType> TypeArguments { get; }
    }
}
