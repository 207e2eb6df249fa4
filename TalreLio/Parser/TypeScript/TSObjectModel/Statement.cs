using System.Collections.Generic;

namespace TalreLio.Parser.TypeScript.TSObjectModel
{
    /// <summary>
    /// A statement or declaration of the tree (module, interface, class, enum, variable statement, function) and, in decorator lists, a decorator.
    /// </summary>
    public class Statement : TSNode
    {
        public Identifier name;
        public Body body;
        public DeclarationList declarationList;
        public List<JsDoc> jsDoc;
        public List<TypeParameter> typeparameters;
        public List<Statement> decorators;
        public Expression expression;
        public List<HeritageClause> heritageClauses;
        public List<Member> members;
        public List<Modifier> modifiers;
        public Type type;
        public List<Parameter> parameters;
    }
}
