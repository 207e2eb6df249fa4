/*
 * An anonymous method is a method that also has an index and links to its enclosing anonymous
 * method, member and expression.
 */
using TalreLio.CodeObjectModel.Reflection.CompilationUnit.ExpressionBody;
using TalreLio.CodeObjectModel.Reflection.DeclarationBody.Members;

namespace TalreLio.CodeObjectModel.Reflection
{
    public interface IAnonymousMethod : IMethod
    {
        int Index { get; set; }

        IAnonymousMethod ParentAnonymousMethod { get; }

        IMember ParentMember { get; }

        IExpression ParentExpression { get; }
    }
}
