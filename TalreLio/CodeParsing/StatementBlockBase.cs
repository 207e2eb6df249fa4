/*
 * Base for statement blocks: it holds the statement list, region, owning member, parent and
 * statement kind, and computes metrics over them. CalculateCC walks the list and recurses into
 * nested statements. CalculateCCInAnonymousMethods adds the complexity of the owner's anonymous
 * methods that lie within this block's region, and CalculateLinesOfCode counts the region's lines.
 * Cleanup and Serialize both drop the list, member, parent and region, so take metrics before
 * calling either; afterwards CalculateCC and CalculateLinesOfCode return 0.
 */
using System;
using System.IO;

using TalreLio.CodeObjectModel.Reflection;

namespace CodeParsing
{
    internal abstract class StatementBlockBase : IBlock, IBlockContent, IScope
    {
        // Methods

        protected StatementBlockBase()
        {
        }

        public virtual void Cleanup()
        {
            if (statementList != null)
            {
                statementList.Cleanup();
                statementList = null;
            }

            sourceRegion = null;
            ownerMember = null;
            parentStatement = null;
        }

        /// <summary>
        /// Writes the statements through the list's own Serialize, then releases the same
        /// references as Cleanup, but without calling Cleanup on the list.
        /// </summary>
        public virtual void Serialize(BinaryWriter writer)
        {
            if (statementList != null)
            {
                statementList.Serialize(writer);
                statementList = null;
            }
            ownerMember = null;
            parentStatement = null;
            sourceRegion = null;
        }
        // IBlock

        int IBlock.CalculateCC()
        {
            // If, Switch, Catch and Embedded add 1 plus the complexity of their first expression.
            // For, ForEach and While add 1, and Return adds one per expression. For a list holding
            // an If whose first expression reports 2 and a While, the value is 1 + 2 + 1 = 4.
            int value = 0;

            if (statementList != null)
            {
                for (int i = statementList.Count, j = 0; j < i; j++)
                {
                    IStatement statement = statementList[j];

                    switch (statement.StatementType)
                    {
                        case StatementType.If:
                        case StatementType.Switch:
                        case StatementType.Catch:
                        case StatementType.Embedded:
                            value++;

                            if (statement.Expressions != null)
                            {
                                if (statement.Expressions.Count > 0)
                                {
                                    value += statement.Expressions[0].CalculateCC();
                                }
                            }

                            break;

                        case StatementType.For:
                        case StatementType.ForEach:
                        case StatementType.While:
                            value++;

                            break;

                        case StatementType.Return:
                            if (statement.Expressions != null)
                            {
                                value += statement.Expressions.Count;
                            }
                            break;
                    }

                    // This runs for every statement kind, including kinds the switch ignores, so
                    // blocks nested in plain statements still count through the statement's own
                    // CalculateCC.
                    if (statement.Statements != null)
                    {
                        if (statement.Statements.Count > 0)
                        {
                            value += statement.CalculateCC();
                        }
                    }
                }
            }

            return value;
        }
        
        int IBlock.CalculateCCInAnonymousMethods()
        {
            int cc = 0;

            // Reads ownerMember directly, so this needs a member and cannot run after Cleanup or
            // Serialize has cleared it.
            MethodCollection l_anonymousmethods = ownerMember.AnonymousMethods;
            if (l_anonymousmethods != null)
            {
                // Without a region nothing can match, and the result is 0. Methods whose block or
                // block region is null are skipped.
                if (sourceRegion!=null)
                {
                    for (int i = l_anonymousmethods.Count, j = 0; j < i; j++)
                    {
                        IMethod method = l_anonymousmethods[j];

                        if (method.Block!=null)
                        {
                            if (method.Block.Region!=null)
                            {
                                if (sourceRegion.IsInsideRegion(method.Block.Region))
                                {
                                    cc += method.Block.CalculateCC();
                                }
                            }
                        }
                    }
                }
            }

            return cc;
        }

        int IBlock.CalculateLinesOfCode()
        {
            int result = 0;

            if (sourceRegion!=null)
			{
                // Inclusive count: StartLine 10 and EndLine 14 give 5.
                result = sourceRegion.EndLine - sourceRegion.StartLine + 1;
			}

            return result;
        }

        /// <summary>
        /// Each instance starts with an empty collection, which becomes null after Cleanup or
        /// Serialize; the setter can replace the list or set it to null.
        /// </summary>
        public virtual StatementCollection Statements
        {
            get
            {
                return statementList;
            }
            set
            {
                statementList = value;
            }
        }

        public virtual StatementType StatementType
        {
            get
            {
                return statementKind;
            }
            set
            {
                statementKind = value;
            }
        }

        public virtual IRegion Region
        {
            get
            {
                return sourceRegion;
            }
            set
            {
                sourceRegion = value;
            }
        }

        public virtual IMember Member
        {
            get
            {
                return ownerMember;
            }
        }

        public virtual IStatement Parent
        {
            get
            {
                return parentStatement;
            }
        }

        // Fields

        protected StatementCollection statementList = new StatementCollection();
        protected IRegion sourceRegion;
        protected IMember ownerMember;
        protected IStatement parentStatement;
        protected StatementType statementKind;
    }
}
