using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Parser.TypeScript;
using TalreLio.Parser.TypeScript.TSObjectModel;

namespace Parsing
{
    /// <summary>
    /// Property declaration that also records whether it can be read or written.
    /// </summary>
    internal class TypeScriptProperty : TypeScriptDeclaration2, ITypeScriptProperty
    {
        private bool canGet;
        private bool canSet;

        public TypeScriptProperty(ITypeScriptCompilationUnit unit, ITypeScriptNamespace nameSpace, ITypeScriptType parent) : base(unit, nameSpace, parent)
        {
            
        }

        public bool CanGet
        {
            get { return canGet; }
        }

        public bool CanSet
        {
            get { return canSet; }
        }

        public override void ReadMember(Member n)
        {
            
            // Shared data is read first; the kind checks only set the accessor flags.
            base.ReadMember(n);
            // A type literal or get accessor marks the property readable. A type literal or set
            // accessor marks it writable, so a type literal sets both flags in one read.
            if (n.kind == SyntaxKind.TypeLiteral|| n.kind == SyntaxKind.GetAccessor)
            {
                canGet = true;
            }
            if (n.kind == SyntaxKind.TypeLiteral || n.kind == SyntaxKind.SetAccessor)
            {
                canSet = true;
            }
        }
    }
}
