/*
 * Type content with a name, a settable fully qualified name and a unit-tested flag.
 */
using TalreLio.CodeObjectModel.Reflection.CompilationUnit;
using TalreLio.CodeObjectModel.Reflection.DeclarationBody.NameSpace;

namespace TalreLio.CodeObjectModel.Reflection
{
    public interface IClassContent
    {
        string FullyQualifiedName { get; set; }

        string Name { get; }

        bool IsUnitTested { get; set; }
    }
}
