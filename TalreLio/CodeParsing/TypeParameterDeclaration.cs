/*
 * Parses one generic type parameter from a compilation unit's token stream into a type declaration
 * model, names it under its owning type or method, and collects its constraints. Parse must be
 * called with NextToken on the parameter, either on its name or on an optional leading modifier.
 * It consumes the parameter and any constraint list, then extends the recorded region to the
 * current token. StepHandleConstraint reads one constraint at a time: it either skips one of three
 * keyword tokens or parses a TypeReference into Constraints. The bracketed constraint form casts
 * the compilation unit to VisualBasicParser to skip line ends.
 */
using System;

using TalreLio.CodeObjectModel.Reflection;

namespace CodeParsing
{
  internal sealed class TypeParameterDeclaration : TypeBase, ITypeParameter, IClassBase, IDecoration, IComparable, IType, IClassContent
  {
    #region Construction

    public TypeParameterDeclaration() : base()
    {
      // A type parameter starts out public; Parse sets its declaration model to public as well.
      Modifiers = MemberModifiers.Public;
    }

    #endregion

    #region Parsing methods

    internal void Parse(ITypeParameters owner, ICompilationUnit compilationUnit, INamespaceDeclaration nsDeclaration)
    {
      // The owner decides the prefix of the qualified name built below.
      typeParameters = owner;

      declaration = new TypeDeclarationModel(compilationUnit, this);
      // Registers the parameter's declaration model for the compilation unit being parsed.
      declarationsByFile.Add(declaration);
      declaration.NamespaceDeclaration = nsDeclaration;
      declaration.Modifiers = MemberModifiers.Public;

      // Every parameter gets System.Object as its base type, whether or not constraints follow.
      declaration.BaseTypes.Add(new TypeReference("System.Object"));

      declaration.Modifiers = MemberModifiers.Public;

      // modifiers "In" and "Out" for Visual Basic .NET

      if (compilationUnit.NextToken.Equals(Token.KeywordCode61))
      {
        bool gotToken = compilationUnit.Step(Token.KeywordCode61);
      }
      else
      {
        string tokenValue = compilationUnit.NextToken.OriginalValue;
        if (tokenValue != null)
        {
          if (tokenValue.Length == "Out".Length)
          {
            // The ordinal compare is case-sensitive, so only the exact spelling Out is considered
            // here.
            if (string.Compare(tokenValue, "Out", StringComparison.Ordinal) == 0)
            {
              // Out is skipped as a modifier only when the token two ahead is one of these three
              // tokens, or has type 12 and is followed by SeparatorCode3. Otherwise Out stays in
              // place and is read below as the parameter's own name.
              IToken tk = compilationUnit.LookUpToken(2);
              if (tk != null)
              {
                if (tk.Equals(Token.KeywordCode5) || 
                    tk.Equals(Token.SeparatorCode5) || 
                    tk.Equals(Token.SeparatorCode3))
                {
                  compilationUnit.Step();
                }
                else
                {
                  int tkType = compilationUnit.LookUpToken(2).Type;
                  if (tkType == 12)
                  {
                    if (compilationUnit.LookUpToken(3).Equals(Token.SeparatorCode3))
                    {
                      compilationUnit.Step();
                    }
                  }
                }
              }
            }
          }
        }
      }

      // The region is taken before the name is consumed, so it starts at the name and is widened
      // at the end of Parse.
      IRegion identifierRegion = compilationUnit.NextToken.Region;
      declaration.Region = identifierRegion;

      // this is more robust if invalid characters are in the generic type keyword
      string typeIdentifierName = string.Empty;
      int nextTokenType = compilationUnit.NextToken.Type;
      // A type 1 token's Value is cast to the name string. Any other token, such as a keyword,
      // falls back to its raw text.
      if (nextTokenType == 1)
      {
        typeIdentifierName = (string)compilationUnit.NextToken.Value;
      }
      else
      {
        typeIdentifierName = compilationUnit.NextToken.OriginalValue;
      }

      // The prefix comes from the owner as a type first, then as a method. With owner type N.C and
      // name T the result is N.C.T; with neither, the field is left unchanged.
      IType parentClass = typeParameters as IType;
      if (parentClass == null) 
      {
        IMethod parentMethod = typeParameters as IMethod;
        if (parentMethod != null)
        {
          qualifiedName = parentMethod.FullyQualifiedName + "." + typeIdentifierName;
        }
      }
      else
        qualifiedName = parentClass.FullyQualifiedName + "." + typeIdentifierName;

      declaration.DeclarationIdentifier = IdentifierFactory.CreateIdentifier(typeIdentifierName, identifierRegion, this, IdentifierType.PolymorphicOrGeneric);
      compilationUnit.Step();
      // the polymorphic contract
      if (compilationUnit.NextToken.Equals(Token.KeywordCode5))
      {
        bool gotAs = compilationUnit.Step(Token.KeywordCode5);
        // With SeparatorCode0 the constraints form a list closed by SeparatorCode1, each
        // optionally followed by SeparatorCode5 and possibly spread over several lines. Otherwise
        // exactly one constraint is read.
        if (compilationUnit.NextToken.Equals(Token.SeparatorCode0))
        {
          bool gotOpenCurlyBrace = compilationUnit.Step(Token.SeparatorCode0);
          while (!compilationUnit.NextToken.Equals(Token.SeparatorCode1))
          {
            // get the inheritance constraint
            StepHandleConstraint(compilationUnit);
            if (compilationUnit.NextToken.Equals(Token.SeparatorCode5))
            {
              bool gotToken = compilationUnit.Step(Token.SeparatorCode5);
            }
            ((VisualBasicParser)compilationUnit).SkipEndOfLines();
          }
          ((VisualBasicParser)compilationUnit).SkipEndOfLines();
          bool gotCloseCurlyBrace = compilationUnit.Step(Token.SeparatorCode1);
        }
        else
          StepHandleConstraint(compilationUnit);
      }

      // update end region
      compilationUnit.CurrentToken.UpdateEndOfRegion(identifierRegion);
    }

    private void StepHandleConstraint(ICompilationUnit compilationUnit)
    {
      IToken checkStepHandleConstraint = compilationUnit.NextToken;
      // These three keyword tokens are consumed without adding anything to Constraints.
      if (checkStepHandleConstraint.Equals(Token.KeywordCode79) || 
        checkStepHandleConstraint.Equals(Token.KeywordCode21) || 
        checkStepHandleConstraint.Equals(Token.KeywordCode115))
      {
        compilationUnit.Step();
        return;
      }
      TypeReference inheritenceConstraint = new TypeReference();
      // Any other constraint is parsed as a full type, including array dimensions, a nullable mark
      // and generic arguments.
      inheritenceConstraint.Parse(compilationUnit);

      this.Constraints.Add(inheritenceConstraint);
    }
    #endregion
  }
}
