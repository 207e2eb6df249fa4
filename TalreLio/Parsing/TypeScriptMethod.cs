/*
 * Models a TypeScript method as a declaration plus a list of parameters. Each read first turns
 * every parameter node, in source order, into a TypeScriptParameter owned by this method, then
 * runs the base read for the name, regions, modifiers, type and JSDoc.
 */
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Parser.TypeScript.TSObjectModel;

namespace Parsing
{
    internal class TypeScriptMethod : TypeScriptDeclaration2, ITypeScriptMethod
    {

        private TypeScriptParameterCollection parameters;



        public TypeScriptMethod(ITypeScriptCompilationUnit unit, ITypeScriptNamespace nameSpace, ITypeScriptType parent)
            : base(unit, nameSpace, parent)
        {
            // The list is created once and only appended to, so reading a node twice duplicates
            // its parameters.
            parameters = new TypeScriptParameterCollection();
        }


        public TypeScriptParameterCollection Parameters
        {
            get { return parameters; }
        }

        /// <summary>
        /// Initializes the specified parser node.
        /// </summary>
        /// <param name="n">The parser node.</param>
        public override void ReadStatement(Statement n)
        {
            if (n.parameters != null)
            {
                foreach (var node in n.parameters)
                {
                    // The Unit passed here comes from the constructor, because the base read does
                    // not change it.
                    var para = new TypeScriptParameter(Unit, this);
                    para.ReadParameter(node);
                    parameters.Add(para);
                }
            }
            base.ReadStatement(n);
        }

        public override void ReadMember(Member n)
        {
            if (n.parameters != null)
            {
                foreach (var node in n.parameters)
                {
                    var para = new TypeScriptParameter(Unit, this);
                    para.ReadParameter(node);
                    parameters.Add(para);
                }
            }
            base.ReadMember(n);
        }
    }
}
