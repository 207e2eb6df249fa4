/*
 * EventMember builds the code-model entry for an event declaration by reading tokens from its
 * compilation unit's shared cursor (NextToken, CurrentToken, Step). The constructors record the
 * region, declaring type, compilation unit, project file, modifiers and attribute sections.
 * ParseEvent then reads attributes, modifiers, the Keyword61 token and the type name. It next
 * takes either an accessor body with add and remove blocks, or an optional initializer followed by
 * further declarators, each becoming its own EventMember. PrepareAnalysis re-reads only the
 * accessor blocks, so each method must be called while the cursor stands on the token it expects
 * first.
 */
using System;

using TalreLio.CodeObjectModel;
using TalreLio.CodeObjectModel.Reflection;

namespace CodeParsing
{
	internal sealed class EventMember : EventMemberBase
	{
		/// <summary>
		/// Used when parsing of a declaration begins: no type is known yet, and ParseEvent sets
		/// ReturnTypeStore later.
		/// </summary>
		public EventMember(ICompilationUnit compilationUnit,
									IRegion validRegion,
									IType declaringType,
									AttributeSectionCollection attributes,
									MemberModifiers modifier,
									IRegion startLocation)
		{
			RegionStore			= validRegion;
			parentType			= declaringType;
			CompilationUnitStore			= compilationUnit;
			// compilationUnit is dereferenced here, so it must not be null.
			ProjectFileStore		= compilationUnit.ProjectFile;
			
			// The flag is only ever set true here; for any other declaring type it keeps its
			// default.
			if (declaringType != null && declaringType is InterfaceDeclaration)
			{
				interfaceContentFlag = true;
			}
			
			// An empty collection is not stored, so attributeSections keeps the base value; a
			// stored one has its sections reparented to this member.
			if (attributes != null && attributes.Count > 0)
			{
				this.attributeSections = attributes;
				
				if (this.attributeSections != null)
				{
					this.attributeSections.SetParent(this);
				}
			}
			
			modifiers			= modifier;
			ModifiersRegionStore			= startLocation;
		}

		/// <summary>
		/// ParseEvent uses this overload for each extra declarator, passing the first member's
		/// attribute collection, modifiers and return type object, so SetParent here points those
		/// same sections at the new member.
		/// </summary>
		public EventMember(ICompilationUnit compilationUnit,
									IRegion validRegion,
									IType declaringType,
									AttributeSectionCollection attributes,
									MemberModifiers modifier,
									IRegion startLocation,
									IReturnType type)
		{
			RegionStore			= validRegion;
			parentType			= declaringType;
			CompilationUnitStore			= compilationUnit;
			ProjectFileStore		= compilationUnit.ProjectFile;
			
			if (declaringType != null && declaringType is InterfaceDeclaration)
			{
				interfaceContentFlag = true;
			}
			
			if (attributes != null && attributes.Count > 0)
			{
				this.attributeSections = attributes;
				
				if (this.attributeSections != null)
				{
					this.attributeSections.SetParent(this);
				}
			}
			
			modifiers			= modifier;
			ModifiersRegionStore			= startLocation;
			ReturnTypeStore			= type;
		}

		/// <summary>
		/// Expects the cursor at the start of the declaration, before any attributes or modifiers.
		/// </summary>
		internal void ParseEvent()
		{
			if (CompilationUnitStore.NextToken.Equals(Token2.Punctuation4))
			{
				Attributes.AddRange(CompilationUnitStore.ParseAttributes(this));
			}

			// When the constructor received no start location, the modifiers region begins at the
			// token now ahead.
			if (ModifiersRegionStore == null)
			{
				ModifiersRegionStore = CompilationUnitStore.NextToken.Region;
			}

			// OR-ing keeps the modifiers given to the constructor and adds those read from the
			// source.
			modifiers |= CompilationUnitStore.ParseModifier(ModifiersRegionStore);

			CompilationUnitStore.Step(Token2.Keyword61);

			// Replaces any return type handed to the second constructor with one parsed from the
			// tokens.
			ReturnTypeStore = new ReturnTypeParser();
			((ReturnTypeParser)ReturnTypeStore).ParseTypeName(CompilationUnitStore);

			ResolveMethodFullName(this);

			// Saved after the name is resolved and before any accessor or initializer is read.
			SavePreprocessingState(CompilationUnitStore);

			if (CompilationUnitStore.NextToken.Equals(Token2.Punctuation0)) 
			{
				// Gives AddRegionSlot a provisional value, so the end update after the accessors
				// always has an object to write to, even with no add accessor.
				AddRegionSlot = CompilationUnitStore.NextToken.Region;

				CompilationUnitStore.Step(Token2.Punctuation0);

				IRegion startLocation = CompilationUnitStore.NextToken.Region;
				
				// Attributes read before an accessor are collected here; once an accessor takes them a
				// new collection is started, so they are not merged into the event's attributes again.
				AttributeSectionCollection subAttributes = new AttributeSectionCollection();
				
				if (CompilationUnitStore.NextToken.Equals(Token2.Punctuation4)) 
				{
					subAttributes.AddRange(CompilationUnitStore.ParseAttributes(this));
				}

				// startLocation was taken before any attributes, so the add region starts at those
				// attributes rather than at the keyword.
				if (CompilationUnitStore.NextToken.Equals(Token2.ContextualAdd)) 
				{
					AddRegionSlot = startLocation.Clone();
					CompilationUnitStore.Step(Token2.ContextualAdd);

					// The accessor's attributes are kept separately and also merged into the
					// event's own sections, then reparented to this member.
					addAttributes = subAttributes;
					subAttributes = new AttributeSectionCollection();

					if (addAttributes != null)
					{
						if (attributeSections != null)
						{
							attributeSections.AddRange(addAttributes);
						}
						else
						{
							attributeSections = addAttributes;
						}
					}

					if (attributeSections != null)
					{
					    attributeSections.SetParent(this);
					}

					BlockParser getMethod = new BlockParser(this, CompilationUnitStore);
					getMethod.ParseBlock(RegionStore);
					AddBlockSlot = getMethod;
					
					// Only the end is copied from the block, so the add region runs from its
					// attributes or keyword to the end of its block.
					AddRegionSlot.EndLine   = getMethod.Region.EndLine;
					AddRegionSlot.EndColumn = getMethod.Region.EndColumn;
					AddRegionSlot.EndOffset = getMethod.Region.EndOffset;
				}

				// Second probe: attributes read here are added to the fresh subAttributes and
				// claimed by remove if it follows.
				startLocation = CompilationUnitStore.NextToken.Region;

				if (CompilationUnitStore.NextToken.Equals(Token2.Punctuation4)) 
				{
					subAttributes.AddRange(CompilationUnitStore.ParseAttributes(this));
				}

				if (CompilationUnitStore.NextToken.Equals(Token2.ContextualRemove)) 
				{
					RemoveRegionSlot = startLocation.Clone();
					CompilationUnitStore.Step(Token2.ContextualRemove);

					removeAttributes = subAttributes;
					subAttributes = new AttributeSectionCollection();

					if (removeAttributes != null)
					{
						if (attributeSections != null)
						{
							attributeSections.AddRange(removeAttributes);
						}
						else
						{
							attributeSections = removeAttributes;
						}
					}

					if (attributeSections != null)
					{
					    attributeSections.SetParent(this);
					}

					BlockParser setMethod = new BlockParser(this, CompilationUnitStore);
					setMethod.ParseBlock(RegionStore);
					RemoveBlockSlot = setMethod;
										
					RemoveRegionSlot.EndLine   = setMethod.Region.EndLine;
					RemoveRegionSlot.EndColumn = setMethod.Region.EndColumn;
					RemoveRegionSlot.EndOffset = setMethod.Region.EndOffset;
				}

				// The accessor blocks may appear in either order: this third probe catches an add
				// that follows remove.
				startLocation = CompilationUnitStore.NextToken.Region;

				if (CompilationUnitStore.NextToken.Equals(Token2.Punctuation4)) 
				{
					subAttributes.AddRange(CompilationUnitStore.ParseAttributes(this));
				}

				if (CompilationUnitStore.NextToken.Equals(Token2.ContextualAdd)) 
				{
					AddRegionSlot = startLocation.Clone();
					CompilationUnitStore.Step(Token2.ContextualAdd);

					// subAttributes is not renewed here because no later probe reads it.
					addAttributes = subAttributes;
					if (addAttributes != null)
					{
						if (attributeSections != null)
						{
							attributeSections.AddRange(addAttributes);
						}
						else
						{
							attributeSections = addAttributes;
						}
					}

					if (attributeSections != null)
					{
					    attributeSections.SetParent(this);
					}

					BlockParser removeMethod = new BlockParser(this, CompilationUnitStore);
					removeMethod.ParseBlock(RegionStore);
					AddBlockSlot = removeMethod;

					AddRegionSlot.EndLine   = removeMethod.Region.EndLine;
					AddRegionSlot.EndColumn = removeMethod.Region.EndColumn;
					AddRegionSlot.EndOffset = removeMethod.Region.EndOffset;
				}

				// Once the accessors are read, the event region's end is taken from the next token
				// and copied onto the add region.
				CompilationUnitStore.NextToken.UpdateEndOfRegion(RegionStore);
				AddRegionSlot.EndLine   = RegionStore.EndLine;
				AddRegionSlot.EndColumn = RegionStore.EndColumn;
				AddRegionSlot.EndOffset = RegionStore.EndOffset;

				CompilationUnitStore.Step(Token2.Punctuation1);
				// Returning here skips the declarator loop, so an accessor-style declaration
				// neither takes extra declarators nor steps Punctuation9.
				return;
			} 
			else if (CompilationUnitStore.NextToken.Equals(Token2.Operator10))
			{			
				CompilationUnitStore.Step(Token2.Operator10);
				// The initializer goes through ArrayInitializer when Punctuation0 follows;
				// otherwise it is read by ParseBlock.
				InitExpressionSlot					= new ExpressionNode3(CompilationUnitStore, this);
				
				if (CompilationUnitStore.NextToken.Equals(Token2.Punctuation0))
				{
					CompilationUnitStore.ArrayInitializer(InitExpressionSlot, this);
				}
				else
				{
					((ExpressionNode3)InitExpressionSlot).ParseBlock();
				}
			}
			
			// The first member's region ends here, before any extra declarators are read.
			CompilationUnitStore.NextToken.UpdateEndOfRegion(RegionStore);

			// Each Punctuation7 starts one more event sharing this member's type, modifiers and
			// attributes; its region begins at CurrentToken after the step.
			while (CompilationUnitStore.NextToken.Equals(Token2.Punctuation7))
			{
				CompilationUnitStore.Step(Token2.Punctuation7);
				IRegion region			= CompilationUnitStore.CurrentToken.Region;
				EventMember eventVariable	= new EventMember(CompilationUnitStore, region, parentType, attributeSections, modifiers, ModifiersRegionStore, ReturnTypeStore);
				
				ResolveMemberFullName(eventVariable);

				// The new member is stored only when the declaring type is an IClassInterface;
				// otherwise no collection here receives it.
				IClassInterface dI = parentType as IClassInterface;
				if (dI != null) 
				{
					dI.Events.Add(eventVariable);
				}
				
				if (CompilationUnitStore.NextToken.Equals(Token2.Operator10))
				{
					CompilationUnitStore.Step(Token2.Operator10);
					eventVariable.InitExpression = new ExpressionNode3(CompilationUnitStore, this);

					if (CompilationUnitStore.NextToken.Equals(Token2.Punctuation0))
					{
						CompilationUnitStore.ArrayInitializer(eventVariable.InitExpression, this);
					}
					else
					{
						((ExpressionNode3)eventVariable.InitExpression).ParseBlock();
					}
				}
				
				// Each declarator's region ends at the token after its own name or initializer.
				CompilationUnitStore.NextToken.UpdateEndOfRegion(eventVariable.Region);
			}
			CompilationUnitStore.Step(Token2.Punctuation9);
		}

		/// <summary>
		/// Runs the same three probes as ParseEvent's accessor branch, but only when the next token
		/// is Punctuation0; it merges no attributes, steps no closing token and leaves the event's
		/// region end untouched.
		/// </summary>
		internal override void PrepareAnalysis()
		{
			if (CompilationUnitStore.NextToken.Equals(Token2.Punctuation0))
			{
				CompilationUnitStore.Step(Token2.Punctuation0);
				IRegion startLocation = CompilationUnitStore.NextToken.Region;
				// Attribute sections are read only so the cursor moves past them to the accessor
				// keyword; they are not attached to anything.
				AttributeSectionCollection subAttributes = new AttributeSectionCollection();

				if (CompilationUnitStore.NextToken.Equals(Token2.Punctuation4))
				{
					subAttributes.AddRange(CompilationUnitStore.ParseAttributes(this));
				}
				
				if (CompilationUnitStore.NextToken.Equals(Token2.ContextualAdd))
				{
					AddRegionSlot = startLocation.Clone();
					CompilationUnitStore.Step(Token2.ContextualAdd);

					BlockParser getMethod = new BlockParser(this, CompilationUnitStore);
					// A clone is passed, so whatever ParseBlock does with its region argument
					// leaves RegionStore as it was.
					getMethod.ParseBlock(RegionStore.Clone());
					AddBlockSlot = getMethod;
					
					AddRegionSlot.EndLine   = getMethod.Region.EndLine;
					AddRegionSlot.EndColumn = getMethod.Region.EndColumn;
					AddRegionSlot.EndOffset = getMethod.Region.EndOffset;
				}

				startLocation = CompilationUnitStore.NextToken.Region;

				if (CompilationUnitStore.NextToken.Equals(Token2.Punctuation4))
				{
					subAttributes.AddRange(CompilationUnitStore.ParseAttributes(this));
				}

				if (CompilationUnitStore.NextToken.Equals(Token2.ContextualRemove))
				{
					RemoveRegionSlot = startLocation.Clone();
					CompilationUnitStore.Step(Token2.ContextualRemove);

					BlockParser setMethod = new BlockParser(this, CompilationUnitStore);
					setMethod.ParseBlock(RegionStore.Clone());
					RemoveBlockSlot = setMethod;
					
					RemoveRegionSlot.EndLine   = setMethod.Region.EndLine;
					RemoveRegionSlot.EndColumn = setMethod.Region.EndColumn;
					RemoveRegionSlot.EndOffset = setMethod.Region.EndOffset;
				}

				startLocation = CompilationUnitStore.NextToken.Region;
				if (CompilationUnitStore.NextToken.Equals(Token2.Punctuation4))
				{
					subAttributes.AddRange(CompilationUnitStore.ParseAttributes(this));
				}

				if (CompilationUnitStore.NextToken.Equals(Token2.ContextualAdd))
				{
					AddRegionSlot = startLocation.Clone();
					CompilationUnitStore.Step(Token2.ContextualAdd);

					BlockParser removeMethod = new BlockParser(this, CompilationUnitStore);
					removeMethod.ParseBlock(RegionStore.Clone());
					AddBlockSlot = removeMethod;

					AddRegionSlot.EndLine   = removeMethod.Region.EndLine;
					AddRegionSlot.EndColumn = removeMethod.Region.EndColumn;
					AddRegionSlot.EndOffset = removeMethod.Region.EndOffset;
				}
			}
		}
		
		/// <summary>
		/// Holds the attribute sections that came before the add accessor in ParseEvent; they are
		/// also merged into attributeSections.
		/// </summary>
		private AttributeSectionCollection addAttributes;

		/// <summary>
		/// Holds the attribute sections that came before the remove accessor in ParseEvent,
		/// likewise merged into attributeSections.
		/// </summary>
		private AttributeSectionCollection removeAttributes;
	}
}
