/*
 * Builds the parse-tree node for one method, using the token stream held in CompilationUnitStore,
 * which every method here reads and advances. The constructors record the compilation unit,
 * project file, region and parent, and take whatever attributes, modifiers, name and type
 * parameters the caller has already read. ParseHeader then consumes attributes, modifiers, return
 * type and name and hands over to ParseSignature. ParseSignature reads parameters and constraints,
 * then either closes a body-less declaration or parses a body through PrepareAnalysis. These calls
 * must run in token order, since each one assumes the previous one left the stream just past its
 * part.
 */
using System;
using System.Collections.Generic;
using TalreLio.CodeObjectModel;
using TalreLio.CodeObjectModel.Reflection;
using EnvDTE;

namespace CodeParsing
{
	internal sealed class MethodDeclaration:MethodDeclaration2
	{

		#region "public constructors."

		/// <summary>
		/// The region starts at the current next token; attributes, modifiers and return type stay
		/// unset until ParseHeader reads them.
		/// </summary>
		public MethodDeclaration(ICompilationUnit parser, IType parent)
		{
			this.parentType = parent;
			this.CompilationUnitStore = parser;
			this.ProjectFileStore = parser.ProjectFile;
			this.RegionStore = CompilationUnitStore.NextToken.Region;
		}

		public MethodDeclaration(ICompilationUnit parser, IRegion region, IType parent, AttributeSectionCollection attributes, MemberModifiers modifiers, IRegion modifierRegion)
		{
			this.RegionStore = region;
			parentType = parent;
			this.CompilationUnitStore = parser;
			this.ProjectFileStore = parser.ProjectFile;
			if(parent != null && parent is InterfaceDeclaration)
				this.interfaceContentFlag = true;
			if(attributes != null)
			{
				// An empty collection is not stored; a non-empty one is kept and re-parented to
				// this method.
				if(attributes.Count > 0)
				{
					this.attributeSections  = attributes;
					if(this.attributeSections != null)
						this.attributeSections.SetParent(this);
				}
			}
			this.modifiers = modifiers;
			this.ModifiersRegionStore = modifierRegion;
		}

		public MethodDeclaration(ICompilationUnit parser, IRegion region, IType parent, AttributeSectionCollection attributes, MemberModifiers modifiers, IRegion modifierRegion,
							IReturnType implementInterface, string name, IdentifierCollection names)
		{
			this.RegionStore = region;
			parentType = parent;
			this.CompilationUnitStore = parser;
			this.ProjectFileStore = parser.ProjectFile;
			if(parent != null && parent is InterfaceDeclaration)
				this.interfaceContentFlag = true;
			if(attributes != null)
			{
				if(attributes.Count > 0)
				{
					this.attributeSections  = attributes;
					if(this.attributeSections != null)
						this.attributeSections.SetParent(this);
				}
			}
			this.modifiers = modifiers;
			this.ModifiersRegionStore = modifierRegion;
			this.ReturnTypeStore = implementInterface;
			this.FullyQualifiedNameStore = name;
			ReflectionMemberBase.ApplyDeclarationIdentifiers(this, names);

		}

		public MethodDeclaration(ICompilationUnit parser, IRegion region, IType parent, AttributeSectionCollection attributes, MemberModifiers modifiers, IRegion modifierRegion,
							IReturnType implementInterface, string name, IdentifierCollection names, IReturnType returnType, ClassBaseCollection typeParameters):
			this(parser, region, parent, attributes, modifiers, modifierRegion, implementInterface, name, names)
		{
			this.ExplicitInterfaceTypeStore = returnType;
			if (typeParameters != null)
			{
				if (typeParameters.Count > 0)
				{
					// Only entries that are ITypeParameter get an owner and a qualified name; the
					// others stay in the list untouched. For example, parent "N.C", method "M" and
					// parameter "T" give "N.C.M.T". A non-empty list needs a non-null parent.
					for (int i = typeParameters.Count, j = 0; j < i; j++)
					{
						ITypeParameter typeParameter = typeParameters[j] as ITypeParameter;
						if (typeParameter != null)
						{
							typeParameter.Owner = this;
							typeParameter.FullyQualifiedName = string.Concat(parent.FullyQualifiedName, ".", name, ".", typeParameter.Name);
						}
					}
					this.typeParameterList = typeParameters;
				}
			}
		}

		#endregion

		internal void ParseHeader()
		{

			if (CompilationUnitStore.NextToken.Equals(Token2.Punctuation4))
			{
				Attributes.AddRange(CompilationUnitStore.ParseAttributes(this));
			}
			// Modifiers are OR'd with any passed to a constructor, so flags supplied earlier are
			// kept.
			if(ModifiersRegionStore == null)
				ModifiersRegionStore = CompilationUnitStore.NextToken.Region;
			this.modifiers = this.modifiers | CompilationUnitStore.ParseModifier(ModifiersRegionStore);
			this.ReturnTypeStore = new ReturnTypeParser();
			((ReturnTypeParser)ReturnTypeStore).ParseTypeName(CompilationUnitStore);
			// The name is resolved only after the return type is consumed, so ParseSignature
			// starts at the tokens that follow it.
			ResolveMethodFullName(this);
			ParseSignature();
		}

		internal void ParseSignature()
		{

			bool bStep = CompilationUnitStore.Step(Token2.Punctuation2);
			// The span is collapsed to zero width at the first token after Punctuation2.
			parameterSpan = CompilationUnitStore.NextToken.Region;
			parameterSpan.EndLine = parameterSpan.StartLine;
			parameterSpan.EndColumn = parameterSpan.StartColumn;
			parameterSpan.EndOffset = parameterSpan.StartOffset;
			// When the next token is Punctuation3, Parameters is left as it was.
			if(!CompilationUnitStore.NextToken.Equals(Token2.Punctuation3))
			{
				this.Parameters =  CompilationUnitStore.ParameterList(this);
			}	

			// The declaration region is a copy of RegionStore, extended to the current token
			// before Punctuation3 is stepped; RegionStore itself is not changed here.
			DeclarationRegionStore = this.RegionStore.Clone();
			CompilationUnitStore.NextToken.UpdateEndOfRegion(DeclarationRegionStore);

			
			bool rStep = CompilationUnitStore.Step(Token2.Punctuation3);
			if(CompilationUnitStore.NextToken.Equals(Token2.ContextualWhere))
			{
				CompilationUnitStore.ParseGenericConstraints(this);
			}
			// A Punctuation9 token or an interface parent ends the member without a body; the
			// region is stretched to that token before stepping.
			if(CompilationUnitStore.NextToken.Equals(Token2.Punctuation9) || this.parentType is InterfaceDeclaration)
			{
				CompilationUnitStore.NextToken.UpdateEndOfRegion(RegionStore);
				bool scStep = CompilationUnitStore.Step(Token2.Punctuation9);
			}
			else
			{
				// The preprocessing state is saved before the body is consumed.
				SavePreprocessingState(CompilationUnitStore);
				PrepareAnalysis();
			}
					 
		}


		internal override void PrepareAnalysis()
		{
			BlockParser mes = new BlockParser(this, CompilationUnitStore);
			// LookUpToken(1) peeks one token past NextToken, so both tokens are checked before
			// either is consumed.
			if(CompilationUnitStore.NextToken.Equals(Token2.Operator10) && CompilationUnitStore.LookUpToken(1).Equals(Token2.Operator12))
			{
				parseAnonymequestatement_(mes);
			}
			else
			{
				mes.ParseBlock(RegionStore);
			}
			statementBlock = mes;
		}

		private void parseAnonymequestatement_(BlockParser mes)
		{
			bool firstStep = CompilationUnitStore.Step(Token2.Operator10);
			bool secondStep = CompilationUnitStore.Step(Token2.Operator12);
			// With Punctuation9 next, no expression is added and the statement stays empty.
			ParsedStatement eb = new ParsedStatement(this, CompilationUnitStore, null);
			if(!CompilationUnitStore.NextToken.Equals(Token2.Punctuation9))
			{
				ExpressionNode3 e = new ExpressionNode3(CompilationUnitStore, eb);
				e.ParseBlock();
				eb.Expressions.Add(e);
			}
			// The statement and the method both end at the Punctuation9 token, which is only
			// stepped afterwards.
			CompilationUnitStore.NextToken.UpdateEndOfRegion(eb.Region);
			CompilationUnitStore.NextToken.UpdateEndOfRegion(RegionStore);
			bool semicolonStep = CompilationUnitStore.Step(Token2.Punctuation9);
			mes.Statements.Add(eb);
		}
	}
}
