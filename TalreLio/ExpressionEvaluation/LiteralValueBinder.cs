/*
 * Binds a literal's converted value onto an expression. The nearest non-expression ancestor picks
 * the search scope: a member's literal list when it resolves to a member, otherwise the
 * expression's own compilation unit. The first literal holding this expression supplies the value
 * via ConvertToType.
 */
namespace ExpressionEvaluation {
    internal sealed class LiteralValueBinder {
        internal static void BindLiteralValue(TalreLio.CodeObjectModel.Reflection.IExpression expression, bool option) {
            object owner = GetOwner(expression);
            TalreLio.CodeObjectModel.Reflection.IMember member;
            TalreLio.CodeObjectModel.Reflection.ILiteral literal;
            TalreLio.CodeObjectModel.Reflection.LiteralCollection literals;
            int count;
            int index;
            // A null owner and a compilation unit returned for a namespace declaration both fall
            // to the unit branch, which reads expression.Unit rather than the owner.
            member = owner as TalreLio.CodeObjectModel.Reflection.IMember;
            literal = null;
            if (member != null) {
                {
                    literals = member.Literals;
                    count = literals.Count;
                    index = 0;
                    for(; index < count; index++) {
                        // Interface == compares references, so only the literal holding this exact
                        // expression object matches; the first match wins.
                        if (literals[index].Expression == expression) {
                            literal = literals[index];
                            break;
                        }
                    }
                }
            }
            else {
                TalreLio.CodeObjectModel.Reflection.ICompilationUnit unit;
                TalreLio.CodeObjectModel.Reflection.LiteralCollection unitLiterals;
                int unitCount;
                int unitIndex;
                unit = expression.Unit;
                unitLiterals = unit.Literals;
                unitCount = unitLiterals.Count;
                unitIndex = 0;
                for(; unitIndex < unitCount; unitIndex++) {
                    if (unitLiterals[unitIndex].Expression == expression) {
                        literal = unitLiterals[unitIndex];
                        break;
                    }
                }
            }
            // With no matching literal, Value keeps whatever it held before.
            if (literal != null) {
                expression.Value = literal.ConvertToType();
            }
        }

        /// <summary>
        /// Climbs past every enclosing expression to the first non-expression ancestor. For
        /// example, a literal in a call argument inside a statement climbs two levels and yields
        /// statement.Member.
        /// </summary>
        private static object GetOwner(TalreLio.CodeObjectModel.Reflection.IExpression expression) {
            object current;
            object parent;
            TalreLio.CodeObjectModel.Reflection.IStatement statement;
            TalreLio.CodeObjectModel.Reflection.IMemberChild memberChild;
            TalreLio.CodeObjectModel.Reflection.INamespaceDeclaration namespaceDeclaration;
            current = expression.Parent;
            for(; current is TalreLio.CodeObjectModel.Reflection.IExpression; current = parent) {
                parent = (current as TalreLio.CodeObjectModel.Reflection.IExpression).Parent;
            }
            // Checks run in order, so an ancestor that is both statement and member child resolves
            // as a statement; anything else gives null.
            statement = current as TalreLio.CodeObjectModel.Reflection.IStatement;
            if (statement != null) {
                return statement.Member;
            }
            memberChild = current as TalreLio.CodeObjectModel.Reflection.IMemberChild;
            if (memberChild != null) {
                return memberChild.Parent;
            }
            namespaceDeclaration = current as TalreLio.CodeObjectModel.Reflection.INamespaceDeclaration;
            if (namespaceDeclaration != null) {
                return namespaceDeclaration.Unit;
            }
            return null;
        }
    }
}
