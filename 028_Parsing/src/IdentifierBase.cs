/*
 * Common base for identifiers in the parsed code model. It stores the source region, the resolved
 * definition and the parent node, and leaves type, name, cleanup and serialization to subclasses.
 * Its helpers walk up the chain of parent expressions. One finds the nearest enclosing invocation.
 * Another finds the object-creation expression whose member initializer assigns through this
 * identifier, with an extra statement check for Visual Basic projects. Identifiers are ordered by
 * region through IComparable, and Clone copies through SingletonHolder104.
 */
using System;
using System.IO;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.CodeObjectModel.Serialization;

namespace Parsing
{
    internal abstract class IdentifierBase : IIdentifier, IComparable, IScope, ICloneable
    {
        protected IRegion region = null;
        protected object definition = null;
        protected object parent = null;
        #region IIdentifier Members
        public abstract IdentifierType Type
        {
            get;
            set;
        }
        public abstract string Name
        {
            get;
            set;
        }
        public abstract void PartialCleanup();
        public abstract void Cleanup();
        public abstract void Serialize(BinaryWriter writer);
        #endregion
        protected IdentifierBase()
        {
        }
        #region IScope members
        public virtual IRegion Region
        {
            get
            {
                return this.region;
            }
            set
            {
                this.region = value;
            }
        }
        public virtual object Definition
        {
            get
            {
                return this.definition;
            }
            set
            {
                this.definition = value;
            }
        }
        public virtual object Parent
        {
            get
            {
                return parent;
            }
            set
            {
                parent = value;
            }
        }
        #endregion
        #region IExpression members
        /// <summary>
        /// Climbs from the parent through successive IExpression parents and stops at the first
        /// Invocation. If any parent on the way is not an expression, the walk ends and returns
        /// null.
        /// </summary>
        public IExpression GetInvocationExpression()
        {
            IExpression obj = this.parent as IExpression;

            for (; (obj != null) && !obj.ExpressionType.Equals(ExpressionType.Invocation); obj = obj.Parent as IExpression)
            {
            }
            return obj;
        }
        public IExpression GetAssignmentExpression()
        {
            // Only a direct parent that is an expression is considered; anything else becomes
            // null, and GetObjectCreateExpression then returns null.
            IExpression rightSide = this.Parent as IExpression;

            // Compound assignments (AssignAdd, AssignSubtract) are accepted unless the definition
            // is an IMemberChild, in which case only a plain Assignment qualifies. An unresolved
            // definition takes the permissive path.
            if (this.definition != null)
            {
                if (this.definition is IMemberChild)
                {
                    rightSide = GetObjectCreateExpression(rightSide, false);
                }
                else
                {
                    rightSide = GetObjectCreateExpression(rightSide, true);
                }
            }
            else
            {
                rightSide = GetObjectCreateExpression(rightSide, true);
            }
            // For a Visual Basic project, a match is dropped unless the creation expression sits
            // inside one of the statement kinds IsInPlainStatement accepts. Other languages keep
            // the match as found.
            if ((rightSide != null) 
                && (rightSide.ParentMember != null) 
                && rightSide.ParentMember.ProjectFile.Project.Language.Equals(ProjectLanguage.VisualBasic) 
                && !IsInPlainStatement(rightSide))
            {
                return null;
            }
            return rightSide;
        }
        #endregion
        /// <summary>
        /// Matches the shape Assignment, Argument, MemberInitializer, optional
        /// CollectionInitializer, Creation, and returns the Creation node. It does so only if the
        /// initializer node reached is in the Creation's first inner expression list, as checked by
        /// ObjectModelUtility.ExpressionListContains. Any other shape gives null.
        /// </summary>
        private IExpression GetObjectCreateExpression(IExpression rightSide, bool allowCompoundAssignment)
        {
            bool isAssignment = (rightSide != null) && rightSide.ExpressionType.Equals(ExpressionType.Assignment);

            if (!isAssignment && allowCompoundAssignment && (rightSide != null))
            {
                isAssignment = rightSide.ExpressionType.Equals(ExpressionType.AssignAdd) || rightSide.ExpressionType.Equals(ExpressionType.AssignSubtract);
            }
            if (!isAssignment)
            {
                return null;
            }
            IExpression obj = rightSide.Parent as IExpression;

            if ((obj != null) && obj.ExpressionType.Equals(ExpressionType.Argument))
            {
                obj = obj.Parent as IExpression;
                if ((obj != null) && obj.ExpressionType.Equals(ExpressionType.MemberInitializer))
                {
                    IExpression expression2 = obj.Parent as IExpression;

                    // Inside a collection initializer the member initializer sits one level
                    // deeper, so obj moves up to the collection initializer before the Creation
                    // check.
                    if ((expression2 != null) && expression2.ExpressionType.Equals(ExpressionType.CollectionInitializer))
                    {
                        obj = obj.Parent as IExpression;
                    }
                    IExpression expression3 = obj.Parent as IExpression;

                    if ((expression3 != null) && expression3.ExpressionType.Equals(ExpressionType.Creation) && ObjectModelUtility.ExpressionListContains(expression3.InnerExpressions[0], obj))
                    {
                        return expression3;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Walks up through expression parents to the first statement. It returns true only for
        /// expression, for, if, local field, variable declaration and return statements. Any other
        /// statement, or a parent that is neither a statement nor an expression, gives false.
        /// </summary>
        private static bool IsInPlainStatement(IExpression expression)
        {
            object next;
            for (object current = expression.Parent; current != null; current = next)
            {
                IStatement statement = current as IStatement;
                if (statement != null)
                {
                    if (statement.StatementType.Equals(StatementType.Expression) || statement.StatementType.Equals(StatementType.For) || statement.StatementType.Equals(StatementType.If)
                        || statement.StatementType.Equals(StatementType.LocalField) || statement.StatementType.Equals(StatementType.VariableDeclaration) || statement.StatementType.Equals(StatementType.Return))
                    {
                        return true;
                    }
                    return false;
                }
                IExpression expression2 = current as IExpression;
                if (expression2 == null)
                {
                    break;
                }
                next = expression2.Parent;
            }
            return false;
        }
        #region IComparable and IIdentifier Members
        /// <summary>
        /// The order depends only on the two regions, which are handed to SingletonHolder1282; a
        /// null value sorts as -1.
        /// </summary>
        public virtual int CompareByRegion(IIdentifier value)
        {
            if (value != null)
            {
                return SingletonHolder1282.Invoke(this.region, value.Region);
            }
            return -1;
        }
        int IComparable.CompareTo(object value)
        {
            // The as-cast turns any non-identifier argument into null, which CompareByRegion
            // answers with -1 instead of throwing.
            return this.CompareByRegion(value as IIdentifier);
        }
        #endregion
        #region ICloneable Members
        public virtual object Clone()
        {
            return SingletonHolder104.Call(this);
        }
        #endregion
        /// <summary>
        /// Collapses the region onto its start line, so start 12 and end 15 become 12 to 12. A null
        /// region is left untouched.
        /// </summary>
        protected void SetSingleLineRegion()
        {
            if (this.region != null)
            {
                this.region.EndLine = this.region.StartLine;
            }
        }
    }
}
