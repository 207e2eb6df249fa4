using System.Collections.Generic;

namespace TalreLio.Parser.TypeScript.TSObjectModel
{
    /// <summary>
    /// A member of a class, interface or enum.
    /// </summary>
    public class Member : TSNode
    {
        public Identifier name;
        public List<Statement> decorators;
        public List<Modifier> modifiers;
        public Type type;
        public List<JsDoc> jsDoc;
        public List<Parameter> parameters;
    }
}
