/*
 * Models a class member variable as a declaration whose ReadMember adds nothing to the base read,
 * so its name, regions, modifiers, type and JSDoc all come from TypeScriptDeclaration2.
 */
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Parser.TypeScript.TSObjectModel;

namespace Parsing
{
    internal sealed class TypeScriptMemberVariable : TypeScriptDeclaration2, ITypeScriptMemberVariable
    {
        public TypeScriptMemberVariable(ITypeScriptCompilationUnit unit, ITypeScriptNamespace nameSpace,
                                              ITypeScriptType parent)
            : base(unit, nameSpace, parent)
        {
        }

        public override void ReadMember(Member n)
        {
            base.ReadMember(n);
        }
    }
}
