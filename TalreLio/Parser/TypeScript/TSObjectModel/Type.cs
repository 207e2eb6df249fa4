using System.Collections.Generic;

namespace TalreLio.Parser.TypeScript.TSObjectModel
{
    /// <summary>
    /// A type node: a reference with its name and type arguments, a union, an array or a function type.
    /// </summary>
    public class Type : TSNode
    {
        public Identifier typeName;
        public List<Type> typeArguments;
        public List<Type> types;
        public Type elementType;
        public List<Parameter> parameters;
    }
}
