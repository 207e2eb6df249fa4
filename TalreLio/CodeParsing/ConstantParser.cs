/*
 * Reads field and local-constant declarations from the token cursor of a compilation unit, where
 * one statement may hold several declarators. FieldDeclaration2 is built with its first declarator
 * already known. Its Parse then reads that declarator's suffix, builds a further declarator after
 * each SeparatorCode5, shares declared types back to earlier declarators, and registers each one
 * with the parent type and the unit's member table. LocalConstantDeclaration follows the same
 * pattern for constants inside a member, adding them to the routine and to the owning statement.
 * Every method reads through NextToken and Step, so each must be called with the cursor on the
 * token it expects.
 */
#region

using System;
using TalreLio.CodeObjectModel;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

#endregion

namespace CodeParsing
{
    /// <summary>
    /// One instance per field declarator; the first one also drives parsing of the whole statement.
    /// </summary>
    internal sealed class FieldDeclaration2 : FieldMemberBase
    {
        /// <summary>
        /// Used for each extra declarator, so it sets no name or type; ParseDefaultValue fills
        /// those in later.
        /// </summary>
        public FieldDeclaration2(
            ICompilationUnit parserUnit, IRegion bodyRegion, IType parentType, AttributeSectionCollection attribute,
            MemberModifiers modifier, IRegion memberModifierRegion)
        {
            ProjectFileStore = parserUnit.ProjectFile;
            CompilationUnitStore = parserUnit;
            this.parentType = parentType;
            RegionStore = bodyRegion;
            if (parentType != null)
            {
                // Declarators inside an InterfaceDeclaration3 are flagged as interface content.
                if (parentType is InterfaceDeclaration3)
                {
                    interfaceContentFlag = true;
                }
            }
            // Only a non-empty collection is kept. Parse hands the same collection to every
            // following declarator, so SetParent re-parents it each time one is built.
            if (attribute != null)
            {
                if (attribute.Count > 0)
                {
                    this.attributeSections = attribute;
                    if (this.attributeSections != null)
                    {
                        this.attributeSections.SetParent(this);
                    }
                }
            }
            this.modifiers = modifier;
            ModifiersRegionStore = memberModifierRegion;
        }

        /// <summary>
        /// Used for the first declarator, whose type and name were read by the caller. Only the
        /// last identifier of the list becomes the declaration identifier.
        /// </summary>
        public FieldDeclaration2(
            ICompilationUnit parserUnit, IRegion bodyRegion, IType parentType,
            AttributeSectionCollection attribute, MemberModifiers modifier, IRegion memberModifierRegion,
            IReturnType returnType, string name, IdentifierCollection expressionList)
            : this(
                  parserUnit, bodyRegion, parentType, attribute,
                  modifier, memberModifierRegion)
        {
            ReturnTypeStore = returnType;
            FullyQualifiedNameStore = name;
            DeclarationIdentifierStore = expressionList.LastItem;
            DeclarationIdentifierStore.Parent = this;
            DeclarationIdentifierStore.Definition = this;
            DeclarationIdentifierStore.Type = IdentifierType.Method;
            // The declaration region runs from the start of bodyRegion to the end of the name
            // identifier.
            if (DeclarationRegionStore == null)
            {
                DeclarationRegionStore = bodyRegion.Clone();
            }
            DeclarationRegionStore.EndLine = DeclarationIdentifierStore.Region.EndLine;
            DeclarationRegionStore.EndColumn = DeclarationIdentifierStore.Region.EndColumn;
        }

        /// <summary>
        /// Needs the cursor just past the first declarator's name. It ends by matching the
        /// statement terminator, so nothing after the declarators is consumed beyond that.
        /// </summary>
        internal void Parse()
        {
            ParseDefaultValue(this);
            FieldCollection declarationList = new FieldCollection();
            declarationList.Add(this);
            // Each extra declarator gets a clone of this region plus the modifiers as they stand
            // at that point, including any merged by an earlier ParseDefaultValue call.
            while (CompilationUnitStore.NextToken.Equals(Token.SeparatorCode5))
            {
                CompilationUnitStore.Step(Token.SeparatorCode5);
                FieldDeclaration2 statement =
                    new FieldDeclaration2(
                        CompilationUnitStore, RegionStore.Clone(), parentType, this.attributeSections, this.modifiers, ModifiersRegionStore);
                ParseDefaultValue(statement);
                declarationList.Add(statement);
            }
            
            if (declarationList != null)
            {
                int count = declarationList.Count;
                int lastCommaPosition = 0;
                // A declarator whose type has a name passes that type to every earlier untyped
                // declarator since the last typed one. For "a, b As T, c, d As U", at i=1 a gets
                // T, and at i=3 c gets U. A declarator whose type has a null name is overwritten.
                for (int i = 0; i < count; i ++)
                {
                    if (declarationList[i].ReturnType != null)
                    {
                        if (declarationList[i].ReturnType.FullyQualifiedName != null)
                        {
                            for (int j = lastCommaPosition; j < i; j ++)
                            {
                                declarationList[j].ReturnType = declarationList[i].ReturnType;
                            }
                            lastCommaPosition = i + 1;
                        }
                    }
                    
                    // Only IClassInterface parents receive the field in Fields and InnerMembers.
                    // The unit's TypeMembersTable receives every declarator regardless.
                    IClassInterface parentClass = parentType as IClassInterface;
                    if (parentClass != null)
                    {
                        parentClass.Fields.Add(declarationList[i]);
                        parentClass.InnerMembers.Add(declarationList[i]);
                    }
                    CompilationUnitStore.TypeMembersTable.Add(declarationList[i]);
                }
            }
            CompilationUnitStore.MatchStatementTerminator();
        }

        /// <summary>
        /// Reads everything after a declarator's name: modifiers, name resolution, a nullable
        /// marker, array bounds, a type clause and an initializer, in that order.
        /// </summary>
        private void ParseDefaultValue(IField memberVariable)
        {
            // Modifiers found here are OR-ed into this instance, not into memberVariable, and the
            // modifier region moves to the newest one.
            if (CompilationUnitStore.NextToken.Equals(Token.KeywordCode34))
            {
                CompilationUnitStore.Step(Token.KeywordCode34);
                
                IRegion region = CompilationUnitStore.NextToken.Region;
                MemberModifiers modifier = CompilationUnitStore.ParseModifier(region);
                if (modifier != 0)
                {
                    this.modifiers |= modifier;
                    ModifiersRegionStore = region;
                }
            }
            
            ResolveMemberFullName(memberVariable);
            
            // The marker comes before the type, but it can only be applied once ReturnType is
            // final, so it is held until the end.
            bool nullable = false;
            if (CompilationUnitStore.NextToken.Equals(Token.SeparatorCode12))
            {
                nullable = true;
                CompilationUnitStore.Step(Token.SeparatorCode12);
            }
            
            // Array bounds written after the name are parsed into a scratch type so they can be
            // moved onto whichever type the clause produces.
            IReturnType tempReturnType = new TypeReference();
            ((TypeReference)tempReturnType).ParseArrayDimensions(CompilationUnitStore);
            
            if (CompilationUnitStore.NextToken.Equals(Token.KeywordCode5))
            {
                CompilationUnitStore.Step(Token.KeywordCode5);
                
                bool allocateArrayDimensions = false;
                // A KeywordCode79 clause is parsed as object creation, and the constructor
                // expression is kept as the type's argument list.
                if (CompilationUnitStore.NextToken.Equals(Token.KeywordCode79))
                {
                    ExpressionNode2 constructorExpression = new ExpressionNode2(CompilationUnitStore, memberVariable);
                    memberVariable.ReturnType =
                        constructorExpression.ParseObjectCreation();
                    memberVariable.ReturnType.ArgumentListExpression =
                        constructorExpression;
                    allocateArrayDimensions = true;
                }
                else
                {
                    IReturnType inlineReturnType = new TypeReference();
                    ((TypeReference)inlineReturnType).Parse(CompilationUnitStore);
                    memberVariable.ReturnType = inlineReturnType;
                }
                
                if (memberVariable.ReturnType != null)
                {
                    // Bounds from the name take priority. Otherwise an object-creation type has
                    // its dimensions reset with null.
                    int[] arrayDimensions = tempReturnType.GetArrayDimensions();
                    if (arrayDimensions != null)
                    {
                        memberVariable.ReturnType.SetArrayDimensions(arrayDimensions);
                    }
                    else if (allocateArrayDimensions)
                    {
                        memberVariable.ReturnType.SetArrayDimensions(null);
                    }
                    // The creation expression is copied from the type, so it is set only when the
                    // type carries an argument list.
                    memberVariable.CreationExpression = memberVariable.ReturnType.ArgumentListExpression;
                    if (memberVariable.CreationExpression != null)
                    {
                        memberVariable.CreationExpression.Parent = memberVariable;
                    }
                }
            }
            
            // Skipping end-of-line tokens lets the initializer begin on the next line.
            if (CompilationUnitStore.NextToken.Equals(Token.OperatorCode7))
            {
                CompilationUnitStore.Step(Token.OperatorCode7);
                
                ((VisualBasicParser) CompilationUnitStore).SkipEndOfLines();
                
                // Both branches parse the expression the same way. This branch also passes the
                // name's array bounds to the initializer's type when the declared type has no
                // name.
                if (CompilationUnitStore.NextToken.Equals(Token.SeparatorCode0))
                {
                    memberVariable.InitExpression =
                        new ExpressionNode2(CompilationUnitStore, memberVariable);
                    ((ExpressionNode2)memberVariable.InitExpression).ParseExpression();
                    
                    if (memberVariable.ReturnType != null)
                    {
                        if (memberVariable.ReturnType.FullyQualifiedName == null)
                        {
                            if (tempReturnType != null)
                            {
                                if (tempReturnType.ArrayCount > 0)
                                {
                                    if (memberVariable.InitExpression.ReturnType != null)
                                    {
                                        memberVariable.InitExpression.
                                            ReturnType.SetArrayDimensions(tempReturnType.GetArrayDimensions());
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    memberVariable.InitExpression =
                        new ExpressionNode2(CompilationUnitStore, memberVariable);
                    ((ExpressionNode2)memberVariable.InitExpression).ParseExpression();
                }
            }
            
            if (nullable)
            {
                if (memberVariable.ReturnType != null)
                {
                    memberVariable.ReturnType.IsNullable = true;
                }
            }
            
            // Widens the declarator's region to the current token, which covers the initializer.
            CompilationUnitStore.CurrentToken.UpdateEndOfRegion(memberVariable.Region);
        }
    }

    /// <summary>
    /// One instance per local constant; the first one parses the whole statement.
    /// </summary>
    internal sealed class LocalConstantDeclaration : ConstantDeclarationBase
    {
        public LocalConstantDeclaration(ICompilationUnit parserUnit, IMember declaringMember, IStatement statementOwner)
        {
            Unit = parserUnit;
            Owner = declaringMember;
            StatementBody = statementOwner;
            SourceRegion = Unit.NextToken.Region;
            // When the database service is on, a member record is created with an empty name and
            // its id is kept. Otherwise an empty stored name is set.
            if (SqlService.UseDB)
            {
                MemberRecordId = SqlService.CreateMemberRecord(String.Empty);
            }
            else
            {
                StoredName = String.Empty;
            }
        }

        /// <summary>
        /// Needs the cursor on the KeywordCode24 token; the statement region starts there.
        /// </summary>
        internal void Parse()
        {
            StatementBody.Region = Unit.NextToken.Region;
            bool ret = Unit.Step(Token.KeywordCode24);
            // Moves the source region from the keyword to the first constant's name.
            SourceRegion = Unit.NextToken.Region;
            ParseLocalConstant(this);
            LocalConstantCollection constList = new LocalConstantCollection();
            constList.Add(this);
            while (Unit.NextToken.Equals(Token.SeparatorCode5))
            {
                Unit.Step(Token.SeparatorCode5);
                // Extra constants share the same owner and statement, and their source region
                // starts at their own name.
                LocalConstantDeclaration statement =
                    new LocalConstantDeclaration(Unit, Owner, StatementBody);
                ParseLocalConstant(statement);
                constList.Add(statement);
            }
            if (constList != null)
            {
                IRoutine routineOwner = Owner as IRoutine;
                // count is the index of the last constant. Every earlier constant with no type
                // takes the last one's type, not the nearest following one's. For "x, y As T, z As
                // U", x gets U.
                int count = constList.Count - 1;
                for (int index = 0; index <= count; index++)
                {
                    if (index < count)
                    {
                        if (constList[index].ReturnType == null)
                        {
                            constList[index].ReturnType = constList[count].ReturnType;
                        }
                    }
                    // Constants go into the routine's Constants only when the owner is an
                    // IRoutine, and always into the statement's Constants.
                    if (routineOwner != null)
                    {
                        routineOwner.Constants.Add(constList[index]);
                    }
                    StatementBody.Constants.Add(constList[index]);
                }
            }
            Unit.CurrentToken.UpdateEndOfRegion(StatementBody.Region);
        }

        /// <summary>
        /// Reads a name token, an optional nullable marker, an optional KeywordCode5 type clause
        /// and a required initializer.
        /// </summary>
        internal void ParseLocalConstant(ILocalConstant constant)
        {
            constant.FullyQualifiedName = (string)Unit.NextToken.Value;
            constant.DeclarationIdentifier =
                IdentifierFactory.CreateIdentifier(
                    constant.FullyQualifiedName, Unit.NextToken.Region, constant, IdentifierType.Method);
            constant.DeclarationIdentifier.Definition = constant;
            bool result = Unit.Step(1);
            
            bool nullable = false;
            if (Unit.NextToken.Equals(Token.SeparatorCode12))
            {
                nullable = true;
                Unit.Step(Token.SeparatorCode12);
            }
            
            if (Unit.NextToken.Equals(Token.KeywordCode5))
            {
                Unit.Step(Token.KeywordCode5);
                constant.ReturnType = new TypeReference();
                ((TypeReference)constant.ReturnType)
                    .Parse(Unit);
            }
            
            // Unlike fields, OperatorCode7 is stepped unconditionally, so a constant is always
            // parsed with an initializer.
            Unit.Step(Token.OperatorCode7);
            ((VisualBasicParser)Unit).SkipEndOfLines();
            constant.InitExpression =
                new ExpressionNode2(Unit, constant);
            ((ExpressionNode2)constant.InitExpression).ParseExpression();
            
            // The end is pushed first to the initializer's region and then to the constant's own
            // region, so both cover the parsed expression.
            Unit.CurrentToken.UpdateEndOfRegion(constant.InitExpression.Region);
            if (nullable)
            {
                if (constant.ReturnType != null)
                {
                    constant.ReturnType.IsNullable = true;
                }
            }
            Unit.CurrentToken.UpdateEndOfRegion(constant.Region);
        }
    }
}
