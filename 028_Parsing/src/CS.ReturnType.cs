/*
 * Parses a type reference from the unit's token stream and fills in this object's fully qualified
 * name, generic arguments, identifier list, nullability and array ranks. Parse looks at the first
 * token and takes one of three paths: a bracketed tuple, a built-in type keyword, or a dotted name
 * handled by ParseQualifiedIdentifierAndGenericArguments. That method calls the Sup helper once
 * per dotted segment and shares the currentOuterType, identifiers and GenericArguments fields with
 * it. After the name, Parse reads an optional '?' and then calls ParseArrayDimensions for trailing
 * bracket groups.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Text;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

namespace Parsing
{
    internal sealed class TypeReference2 : ReturnTypeBase
    {
        /// <summary>
        /// Codes compared against IToken.Type to tell identifiers, keywords and end of input apart.
        /// </summary>
        private const int IdentifierTokenType = 1;
        private const int KeywordTokenType = 2;
        private const int EndOfFileTokenType = 13;

        /// <summary>
        /// With the database mode on, the name lives in a record created here, not in the
        /// fullyQualifiedName field.
        /// </summary>
        public TypeReference2()
        {
            if (SqlService.UseDB)
            {
                record = SqlService.CreateRecord(string.Empty);
            }
        }

        /// <summary>
        /// In database mode fqn goes into the new record and the method returns early, so
        /// fullyQualifiedName stays unset; otherwise fqn is stored directly.
        /// </summary>
        public TypeReference2(string fqn)
        {
            if (SqlService.UseDB)
            {
                record = SqlService.CreateRecord(fqn);
                return;
            }

            fullyQualifiedName = fqn;
        }

        /// <summary>
        /// The shorter overloads pass true for every flag they omit, so array brackets, a trailing
        /// '?' and generic arguments are all parsed by default.
        /// </summary>
        internal void Parse(ICompilationUnit unit)
        {
            Parse(unit, true, true);
        }

        internal void Parse(ICompilationUnit unit, bool parseArrayDimension, bool parseNullable)
        {
            Parse(unit, parseArrayDimension, parseNullable, true);
        }

        internal void Parse(ICompilationUnit unit, bool parseArrayDimension, bool parseNullable, bool analyzeType)
        {
            // The start region is captured before any token is consumed so a keyword identifier
            // can point at the type's first token.
            IRegion start = unit.NextToken.Region;
            // An opening bracket here means a tuple type; each element becomes one generic
            // argument of System.ValueTuple.
            if (unit.NextToken.Equals(LexToken.RoundBracketOpen))
            {
                this.FullyQualifiedName = "System.ValueTuple";

                unit.Step(LexToken.RoundBracketOpen);

                // The end-of-file check stops the loop on unterminated input instead of spinning
                // on the same token.
                while (!unit.NextToken.Equals(LexToken.RoundBracketClose) && unit.NextToken.Type != EndOfFileTokenType)
                {
                    // ignore field name token
                    if (unit.NextToken.Type == IdentifierTokenType)
                    {
                        if (unit.LookUpToken(1).Equals(LexToken.As))
                        {
                            unit.Step(1);
                            unit.Step(LexToken.As);
                        }
                    }

                    TypeReference2 internalReturnType = new TypeReference2();
                    internalReturnType.Parse(unit);
                    this.GenericArguments.Add(internalReturnType);

                    // Each nested Parse consumes its own element, so only the separating comma is
                    // left to eat here.
                    if (unit.NextToken.Equals(LexToken.Comma))
                    {
                        unit.Step(LexToken.Comma);
                    }
                }

                unit.Step(LexToken.RoundBracketClose);

                // A tuple takes the same optional '?' and array brackets as a named type, then
                // returns early because none of the identifier handling below applies.
                if (parseNullable)
                {
                    if (unit.NextToken.Equals(LexToken.QuestionMark))
                    {
                        unit.Step(LexToken.QuestionMark);
                        isNullable = true;
                    }
                }

                if (parseArrayDimension)
                {
                    this.ParseArrayDimensions(unit);
                }
                return;
            }

            if (unit.NextToken.Type == KeywordTokenType)
            {
                // A keyword that names a built-in type is lowercased, interned and mapped through
                // GetFullTypeName; any other keyword is parsed like an identifier.
                if (unit.Analyzer.Keywords.IsType((int)unit.NextToken.Value))
                {
                    string name = string.Intern(unit.NextToken.Value.ToString().ToLower(CultureInfo.InvariantCulture));
                    string fqn = unit.GetFullTypeName(name);
                    this.FullyQualifiedName = fqn;
                    identifiers.Add(IdentifierFactory.CreateIdentifier(fqn, name, start, IdentifierType.Keyword, null));

                    unit.IdentifierOrKeyword();
                }
                else
                {
                    this.ParseQualifiedIdentifierAndGenericArguments(unit, identifiers, analyzeType);
                }
            }
            else if (unit.NextToken.Type == IdentifierTokenType)
            {
                this.ParseQualifiedIdentifierAndGenericArguments(unit, identifiers, analyzeType);
            }
            else
            {
                // Tokens other than an opening bracket, identifier or keyword cannot start a type.
                throw new ParserException("error: type expected", unit);
            }

            if (parseNullable)
            {
                if (unit.NextToken.Equals(LexToken.QuestionMark))
                {
                    unit.Step(LexToken.QuestionMark);
                    isNullable = true;
                }
            }

            // Every segment is first marked as a namespace and only the last one as the type, so
            // for "A.B.C", A and B become namespace identifiers and C the type.
            if (identifiers != null && identifiers.Count > 0)
            {
                identifiers.SetIdentifierType(IdentifierType.Namespace);
                identifiers.LastItem.Type = IdentifierType.Type;
            }

            if (parseArrayDimension)
            {
                this.ParseArrayDimensions(unit);
            }
        }

        /// <summary>
        /// Reads zero or more bracket groups after the type name; each group adds one rank equal to
        /// its comma count plus one. Bound expressions from all groups go into one shared
        /// argument-list expression, and "To" adds the upper bound after the lower one. Example:
        /// "(0 To 3, 5)" gives ranks [2] and inner expressions 0, 3, 5; "()()" gives ranks [1, 1]
        /// and no argument list.
        /// </summary>
        internal void ParseArrayDimensions(ICompilationUnit unit)
        {
            ArrayList dims = new ArrayList();
            ExpressionParser2 argumentListExpression = null;
            while (unit.NextToken.Equals(LexToken.RoundBracketOpen))
            {
                unit.Step(LexToken.RoundBracketOpen);
                int dimCount = 1;

                ((VbCodeParser)unit).SkipNewLines();
                // New lines are skipped at each step so a bound list may span several lines.
                while (!unit.NextToken.Equals(LexToken.RoundBracketClose))
                {
                    if (unit.NextToken.Equals(LexToken.Comma))
                    {
                        dimCount++;
                        unit.Step(LexToken.Comma);
                    }
                    else
                    {
                        // The argument-list expression is created lazily, so it stays null when
                        // every group holds only commas.
                        if (argumentListExpression == null)
                        {
                            argumentListExpression = new ExpressionParser2(unit, null);
                            argumentListExpression.ExpressionType = ExpressionType.ArgumentList;
                        }
                        ExpressionParser2 expression = new ExpressionParser2(unit, argumentListExpression);
                        expression.ParseSimpleExpression();
                        argumentListExpression.InnerExpressions.Add(expression);
                    }
                    if (unit.NextToken.Equals(LexToken.To))
                    {
                        unit.Step(LexToken.To);

                        ExpressionParser2 upperBoundExpression = new ExpressionParser2(unit, argumentListExpression);
                        upperBoundExpression.ParseSimpleExpression();
                        if (argumentListExpression == null)
                        {
                            argumentListExpression = new ExpressionParser2(unit, null);
                            argumentListExpression.ExpressionType = ExpressionType.ArgumentList;
                        }
                        argumentListExpression.InnerExpressions.Add(upperBoundExpression);

                        upperBoundExpression = null;
                    }
                    ((VbCodeParser)unit).SkipNewLines();
                }
                dims.Add(dimCount);
                ((VbCodeParser)unit).SkipNewLines();
                unit.Step(LexToken.RoundBracketClose);
            }

            int[] dimensions = null;
            // With no bracket groups the array stays null, so SetArrayDimensions receives null
            // rather than an empty array.
            if (dims.Count > 0)
            {
                dimensions = new int[dims.Count];
            }
            for (int i = 0; i < dims.Count; i++)
            {
                dimensions[i] = (int)dims[i];
            }
            this.ArgumentListExpression = argumentListExpression;
            base.SetArrayDimensions(dimensions);
        }

        /// <summary>
        /// Parses the first segment, then one more segment per following dot. Any failure other
        /// than OutOfMemoryException is logged and turned into a ParserException naming the kind of
        /// token the parser stopped on; OutOfMemoryException is rethrown unchanged.
        /// </summary>
        private void ParseQualifiedIdentifierAndGenericArguments(ICompilationUnit unit, IdentifierCollection identifiers, bool analyzeType)
        {
            try
            {
                ParseQualifiedIdentifierAndGenericArgumentsSup(unit, null, analyzeType);

                // is a nested identifier?
                while (unit.NextToken.Equals(LexToken.Dot))
                {
                    // eat '.'
                    unit.Step();

                    IReturnType returnType = null;

                    // When the segment just read had generic arguments, this object is cloned as
                    // the outer type and reset, so the next segment is read as a nested type with
                    // its own arguments; e.g. in "Outer(Of T).Inner", Outer`1 becomes the clone
                    // and Inner builds on its name.
                    if (this.GenericArguments.Count > 0)
                    {
                        returnType = (IReturnType)this.Clone();
                        this.FullyQualifiedName = string.Empty;
                        this.currentNestedType = null;
                        this.currentNestingLevel = 0;
                        this.currentOuterType = returnType;
                        this.identifiers = new IdentifierCollection();
                        this.GenericArguments = new ReturnTypeCollection();

                        this.isNullable = false;
                        // The cached hash is reset to -1 because the name and arguments it was
                        // computed from have just been cleared.
                        this.cachedHashCode = -1;
                    }

                    // Without generic arguments returnType stays null and the segment is appended
                    // to the same identifier collection and name.
                    ParseQualifiedIdentifierAndGenericArgumentsSup(unit, returnType, analyzeType);
                }
            }
            catch (OutOfMemoryException)
            {
                throw;
            }
            catch (Exception e)
            {
                ((VbCodeParser)unit).GetHandledExceptionService().LogExceptionHandler(e);
                throw new ParserException(String.Format(CultureInfo.InvariantCulture, "error: invalid type '{0}'", LexToken.GetName(unit.NextToken.Type)), unit);
            }
        }

        /// <summary>
        /// Builds the dotted name for one segment from the outer type's name, or else from the
        /// outer class name, records an identifier for it and consumes the token. If Of follows an
        /// opening bracket, it reads the generic arguments and adds their count to the name.
        /// </summary>
        private void ParseQualifiedIdentifierAndGenericArgumentsSup(ICompilationUnit unit, IReturnType currentOuterType, bool analyzeType)
        {
            string parentFQN = this.GetOuterClassFullName();
            StringBuilder currentName = new StringBuilder();

            if (currentOuterType != null)
            {
                currentName.Append(currentOuterType.FullyQualifiedName);
            }
            else if (parentFQN != null)
            {
                if (parentFQN.Length > 0)
                {
                    currentName.Append(parentFQN);
                }
            }

            if (currentName != null)
            {
                if (currentName.Length > 0)
                {
                    currentName.Append(".");
                }
            }

            string nameOfIdentifier = string.Empty;

            if (unit.NextToken.Type == KeywordTokenType)
            {
                // Keyword segments are lowercased like built-in type names so both paths produce
                // the same spelling.
                nameOfIdentifier = string.Intern(unit.NextToken.Value.ToString().ToLower(CultureInfo.InvariantCulture));
            }
            else
            {
                // A leading Global followed by a dot adds its own identifier and is consumed, so
                // the name that follows starts after it.
                if (unit.NextToken.Equals(LexToken.Global))
                {
                    if (unit.LookUpToken(1).Equals(LexToken.Dot))
                    {
                        identifiers.Add(IdentifierFactory.CreateIdentifier(string.Empty, string.Empty, unit.NextToken.Region, IdentifierType.Global, null));
                        unit.Step(LexToken.Global);
                        unit.Step(LexToken.Dot);
                    }
                }

                nameOfIdentifier = unit.NextToken.Value.ToString();
            }

            currentName.Append(nameOfIdentifier);
            ITypeIdentifier currentIdentifier = IdentifierFactory.CreateIdentifier(currentName.ToString(), nameOfIdentifier, unit.NextToken.Region, IdentifierType.Namespace, null);
            identifiers.Add(currentIdentifier);
            unit.IdentifierOrKeyword();

            if (this.currentOuterType != null)
            {
                this.FullyQualifiedName = nameOfIdentifier;
            }
            else
            {
                if (parentFQN != null)
                {
                    if (parentFQN.Length > 0)
                    {
                        this.FullyQualifiedName = string.Concat(parentFQN, ".", nameOfIdentifier);
                    }
                    else
                    {
                        this.FullyQualifiedName = nameOfIdentifier;
                    }
                }
                else
                {
                    this.FullyQualifiedName = nameOfIdentifier;
                }
            }

            this.currentNestedType = null;
            this.currentNestingLevel = 0;
            this.currentOuterType = currentOuterType;

            if (analyzeType)
            {
                // is a generic arguments?
                if (unit.NextToken.Equals(LexToken.RoundBracketOpen))
                {
                    if (unit.LookUpToken(1).Equals(LexToken.Of))
                    {
                        // The arity suffix follows the usual backtick form, so a segment with two
                        // generic arguments ends in "`2" both in the identifier's name and in this
                        // object's name.
                        unit.ParseGenericArguments(this.GenericArguments);

                        currentName.Append("`" + this.GenericArguments.Count);
                        this.FullyQualifiedName = this.GetOuterClassFullName() + "`" + this.GenericArguments.Count;

                        currentIdentifier.FullyQualifiedName = currentName.ToString();
                        currentIdentifier.Type = IdentifierType.Type;
                    }
                }
            }
        }
    }
}
