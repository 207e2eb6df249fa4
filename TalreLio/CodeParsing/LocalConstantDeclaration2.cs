/*
 * Declares a local constant from the current token of a compilation unit and parses its
 * initializer expression. The constructor stores the name, registers the constant with an
 * enclosing routine and creates its identifier; ParseInitializer then consumes the name and the
 * Operator10 token and parses the expression that follows.
 */
#pragma warning disable 1591
using TalreLio.Core.Services;
using TalreLio.CodeObjectModel.Reflection;

namespace CodeParsing
{
    internal sealed class LocalConstantDeclaration2 : ConstantDeclarationBase
    {
        public LocalConstantDeclaration2 (ICompilationUnit cu, IMember parent, IReturnType returnType, IStatement statement)
        {
            Unit = cu;
            string strFullyQualifiedName = cu.NextToken.Value.ToString();
            // The name is kept either in a database record or in StoredName, matching where the
            // FullyQualifiedName getter reads it.
            if (SqlService.UseDB) {
                MemberRecordId = SqlService.CreateMemberRecord(strFullyQualifiedName);
            } else {
                StoredName = strFullyQualifiedName;
            }
            Owner = parent;
            TypeReference = returnType;
            if (parent != null) {
                // Only an enclosing IRoutine receives the constant in its Constants list; other
                // parents just become the owner.
                IRoutine routine = parent as IRoutine;
                if (routine != null) {
                    routine.Constants.Add(this);
                }
            }
            StatementBody = statement;
            Identifier = IdentifierFactory.CreateIdentifier(strFullyQualifiedName, cu.NextToken.Region, this, IdentifierType.Constant);
        }

        internal void ParseInitializer ()
        {
            // The source region starts at the name token; after the name and Operator10 are
            // stepped over, both regions end at the token where the expression parse stopped.
            SourceRegion = Unit.NextToken.Region;
            Unit.NextToken.UpdateEndOfRegion(SourceRegion);
            bool result = Unit.Step(1);
            result = Unit.Step(Token2.Operator10);
            Initializer = new ExpressionNode3(Unit, this);
            ((ExpressionNode3)Initializer).ParseBlock();
            Unit.CurrentToken.UpdateEndOfRegion(Initializer.Region);
            Unit.CurrentToken.UpdateEndOfRegion(SourceRegion);
        }
    }
}
