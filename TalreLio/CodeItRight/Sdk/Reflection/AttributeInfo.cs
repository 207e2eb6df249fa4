/*
 * Wraps one attribute from the parsed code model in a serializable snapshot holding its name, its
 * position in its section, its parent section info and its argument lists. GetType reaches back to
 * the live code model through CodeElementFactory.GetAttibuteSection, and so does Comment.
 * GetArgumentText and GetArgumentsText read source text from the stored argument expressions.
 * Edits are carried out by SaveCommentedCodeCommand and SaveChangeAttributeArgumentsCommand, each
 * run inside a using block. The argument fields are not serialized, so on a deserialized instance
 * they are null: the text lookups return empty strings and SetArgumentsText does nothing.
 */
using System;
using System.Collections;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

using TalreLio.CodeItRight.Sdk.Utils;
using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Commands;


namespace TalreLio.CodeItRight.Sdk.Reflection 
{
	#region AttributeInfoClass
	[Serializable]
	public class AttributeInfo : TalreLio.CodeItRight.Sdk.Core.Reflection.IAttributeInfo
	{
		private string _name;
		private TalreLio.CodeItRight.Sdk.Core.Reflection.IAttributeSectionInfo _attributeSectionInfo;
		/// <summary>
		/// Zero-based position of this attribute within its parent section's attribute array, as
		/// found by Array.IndexOf. It stays 0 when the section or its attribute list is null, and
		/// is -1 when the attribute is not in the array.
		/// </summary>
		private int _index;

		/// <summary>
		/// Both argument fields hold live code-model objects and are skipped by serialization, so
		/// they are null after deserialization and CompareTo then skips their checks.
		/// </summary>
		[NonSerialized]
		private Array _positionalArguments;
		[NonSerialized]
		private SortedList _namedArguments;

		public AttributeInfo(IAttribute attribute, TalreLio.CodeItRight.Sdk.Core.Reflection.IAttributeSectionInfo parentSection) 
		{
			_name = attribute.Name;
			
			if (attribute.PositionalArguments != null) 
			{
				_positionalArguments = attribute.PositionalArguments.GetArray();
			}
			_namedArguments = attribute.NamedArguments;

			// A supplied parent section info is stored as is. Only a null parent makes the
			// constructor ask the factory for one built from the attribute's own section.
			if (parentSection == null)
			{
				_attributeSectionInfo = CodeElementInfoFactory.GetAttributeSectionInfo(attribute.ParentAttributeSection);
			}
			else
			{
				_attributeSectionInfo = parentSection;
			}
			
			if (attribute.ParentAttributeSection != null && attribute.ParentAttributeSection.Attributes != null)
			{
				IAttribute[] attributes = attribute.ParentAttributeSection.Attributes.GetArray();
				if (attributes != null)
				{
					// For a section holding [A, B], attribute B gets index 1.
					_index = Array.IndexOf(attributes, attribute);
				}
			}
		}

		#region IAttributeInfo Members

		#region Properties
		int TalreLio.CodeItRight.Sdk.Core.Reflection.IAttributeInfo.Index
		{
			get
			{
				return _index;
			}
		}

		string TalreLio.CodeItRight.Sdk.Core.Reflection.IAttributeInfo.Name 
		{
			get
			{
				return _name;
			}
			set
			{
				_name = value;
			}
		}

		TalreLio.CodeItRight.Sdk.Core.Reflection.IAttributeSectionInfo TalreLio.CodeItRight.Sdk.Core.Reflection.IAttributeInfo.ParentAttributeSectionInfo
		{
			get
			{
				return _attributeSectionInfo;
			}
		}
		#endregion

		#region Methods
		Array TalreLio.CodeItRight.Sdk.Core.Reflection.IAttributeInfo.GetPositionalArguments() 
		{
			return _positionalArguments;
		}

		SortedList TalreLio.CodeItRight.Sdk.Core.Reflection.IAttributeInfo.GetNamedArguments() 
		{
			return _namedArguments;
		}

		/// <summary>
		/// Resolves the attribute's name to a type info within the namespace scope where the
		/// attribute is written. The live section's parent is used directly when it is a type, or
		/// through its declaring type when it is a member. That type's declaration in the same
		/// project file supplies the namespace declaration. If no declaration is found and the
		/// parent is itself a namespace declaration, that parent is used instead. Returns null when
		/// no namespace scope can be found.
		/// </summary>
		TalreLio.CodeItRight.Sdk.Core.Reflection.ITypeInfo TalreLio.CodeItRight.Sdk.Core.Reflection.IAttributeInfo.GetType() 
		{
			INamespaceDeclaration namespaceDeclaration = null;
			bool caseSensitive = false;

			if (_attributeSectionInfo != null)
			{
				IAttributeSection attributeSection = CodeElementFactory.GetAttibuteSection(_attributeSectionInfo);
				if (attributeSection != null)
				{
					IProjectFile projectFile = attributeSection.ProjectFile;
					if (projectFile != null)
					{
						if (projectFile.Project != null)
						{
							// The project's case sensitivity decides how
							// RuleUtilities.ResolveAttributeType matches the name; with no project
							// it stays false.
							caseSensitive = projectFile.Project.CaseSensitive;
						}

						object parent = attributeSection.Parent;
						if (parent != null)
						{
							IType type = null;
							if (parent is IMember)
							{
								type = ((IMember)(parent)).Parent;
							}
							else
							{
								type = parent as IType;
							}

							if (type != null && type.TypeDeclarations != null && type.TypeDeclarations.Count > 0)
							{
								// Type declarations are keyed by file name, so this picks the
								// declaration in the file that holds the attribute.
								ITypeDeclaration typeDeclaration = type.TypeDeclarations[projectFile.FullName];
								if (typeDeclaration != null)
								{
									namespaceDeclaration = typeDeclaration.NamespaceDeclaration;
								}
							}
							
							if (namespaceDeclaration == null && parent is INamespaceDeclaration)
							{
								namespaceDeclaration = (INamespaceDeclaration)parent;
							}
						}
					}
				}
			}
			
			if (namespaceDeclaration != null)
			{
				return CodeElementInfoFactory.GetTypeInfo(RuleUtilities.ResolveAttributeType(namespaceDeclaration, _name, caseSensitive));
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Comments out the whole attribute section in source, so it throws CirCorrectException
		/// when the section holds more than one attribute, since the others would be commented out
		/// with it. Nothing happens when the live section cannot be found.
		/// </summary>
		void TalreLio.CodeItRight.Sdk.Core.Reflection.IAttributeInfo.Comment() 
		{
			IProjectFile projectFile = null;
			object modifiedElement = null;
			if (_attributeSectionInfo != null)
			{
				IAttributeSection attributeSection = CodeElementFactory.GetAttibuteSection(_attributeSectionInfo);
				if (attributeSection != null)
				{
					
					if (attributeSection.Attributes.Count > 1)
					{
						throw new CirCorrectException("Can't comment out attribute \"" + _name + "\" because the attribute section contains more than one attribute.");
					}
					
					projectFile = attributeSection.ProjectFile;
					modifiedElement = attributeSection;
				}
			}
			if (modifiedElement != null && projectFile != null)
			{
				using (SaveCommentedCodeCommand command = new SaveCommentedCodeCommand(modifiedElement, projectFile))
				{
					command.Run();
				}
			}
		}
		#endregion

		#region UserDefinedAttributeInfo
		/// <summary>
		/// Returns the source text of the positional argument at the given zero-based index. It
		/// returns an empty string when the index is out of range, the arguments are not
		/// expressions, or no accepted shape matches. The expression is first unwrapped one level
		/// when UsageRuleUtilities reports that it has an expression type. Three shapes are then
		/// accepted: a simple name whose inner member access has an Argument child, a member access
		/// with inner expressions, or a bare Argument with a region.
		/// </summary>
		string TalreLio.CodeItRight.Sdk.Core.Reflection.IAttributeInfo.GetArgumentText(int index) 
		{
			IExpression[] args = _positionalArguments as IExpression[];

			if (args != null && index >= 0 && args.Length > index)
			{
				IExpression expr = args[index];
				IExpression innerExpr = expr;
				if (UsageRuleUtilities.IsExpressionHasExpressionType(innerExpr))
				{
					if (innerExpr.InnerExpressions != null && innerExpr.InnerExpressions.Count > 0)
					{
						innerExpr = innerExpr.InnerExpressions[0];
					}
				}
			
				// Walks SimpleName, then MemberAccess, then Argument, each taken from the first
				// inner expression; text is returned only if every step matches and the final
				// Argument has a region.
				if (innerExpr.ExpressionType.Equals(ExpressionType.SimpleName))
				{
					if (innerExpr.InnerExpressions != null && innerExpr.InnerExpressions.Count > 0)
					{
						innerExpr = innerExpr.InnerExpressions[0];
						if (innerExpr.ExpressionType.Equals(ExpressionType.MemberAccess))
						{
							if (innerExpr.InnerExpressions != null && innerExpr.InnerExpressions.Count > 0)
							{
								innerExpr = innerExpr.InnerExpressions[0];
								if (innerExpr.ExpressionType.Equals(ExpressionType.Argument))
								{
									if  (innerExpr.Region != null)
									{
										return FileUtilityService.GetProjectFileRegionContent(innerExpr.ProjectFile, innerExpr.Region);
									}
								}
							}
						}
					}
				}
				else if (innerExpr.ExpressionType.Equals(ExpressionType.MemberAccess))
				{
					if (innerExpr.InnerExpressions != null && innerExpr.InnerExpressions.Count > 0)
					{
						// Here the text spans the whole member access expression, not its inner
						// expression.
						return FileUtilityService.GetProjectFileRegionContent(innerExpr.ProjectFile, innerExpr.Region);
					}
				}
				// The parser holds a positional argument as the Argument itself.
				else if (innerExpr.ExpressionType.Equals(ExpressionType.Argument) && innerExpr.Region != null)
				{
					return FileUtilityService.GetProjectFileRegionContent(innerExpr.ProjectFile, innerExpr.Region);
				}
			}
			return String.Empty;
		}

		/// <summary>
		/// Returns the source text from the start of the first positional argument to the end of
		/// the last, including separators between them. For arguments at offsets 10 to 13 and 16 to
		/// 20, it reads offsets 10 through 20. Returns empty when there are no arguments or either
		/// end has no region.
		/// </summary>
		string TalreLio.CodeItRight.Sdk.Core.Reflection.IAttributeInfo.GetArgumentsText()
		{
			IExpression[] args = _positionalArguments as IExpression[];

			if (args != null)
			{
				int length = args.Length;
				if (length > 0)
				{
					IRegion startRegion = args[0].Region;
					IRegion endRegion = args[length - 1].Region;
					if (startRegion != null && endRegion != null)
					{
						// Cloning leaves the first argument's own region unchanged while the
						// copy's end is stretched to the last argument's end.
						IRegion region = startRegion.Clone();
						region.EndLine = endRegion.EndLine;
						region.EndColumn = endRegion.EndColumn;
						region.EndOffset = endRegion.EndOffset;

						return FileUtilityService.GetProjectFileRegionContent(args[0].ProjectFile, region);
					}
				}
			}

			return String.Empty;
		}

		/// <summary>
		/// Rewrites the positional arguments with the given text through
		/// SaveChangeAttributeArgumentsCommand; does nothing when the arguments are null.
		/// </summary>
		void TalreLio.CodeItRight.Sdk.Core.Reflection.IAttributeInfo.SetArgumentsText(string argumentsText)
		{
			IExpression[] args = _positionalArguments as IExpression[];

			if (args != null)
			{
				using (SaveChangeAttributeArgumentsCommand command = new SaveChangeAttributeArgumentsCommand(args, argumentsText))
				{
					command.Run();
				}
			}
		}
		#endregion

		#endregion

		#region IComparable Members

		int IComparable.CompareTo(object value) 
		{
			return CompareTo(value as TalreLio.CodeItRight.Sdk.Core.Reflection.IAttributeInfo);
		}

		/// <summary>
		/// Returns 0 only for a match and -1 for any difference in name, so it works as an equality
		/// test rather than an ordering. Checks run in order: name, count of positional arguments,
		/// count of named arguments, then the parent sections. Argument values themselves are not
		/// compared, and a null own list skips its check.
		/// </summary>
		protected virtual int CompareTo(TalreLio.CodeItRight.Sdk.Core.Reflection.IAttributeInfo compValue)
		{
			if (compValue != null)
			{
				if (_name != compValue.Name)
				{
					return -1;
				}

				if (_positionalArguments != null)
				{
					int length = _positionalArguments.Length;
					Array positionalArgs = compValue.GetPositionalArguments();
					if (positionalArgs == null || positionalArgs.Length != length)
					{
						return -1;
					}
				}

				if (_namedArguments != null)
				{
					int count = _namedArguments.Count;
					SortedList namedArgs = compValue.GetNamedArguments();
					if (namedArgs == null || namedArgs.Count != count)
					{
						return -1;
					}
				}
				
				if (_attributeSectionInfo != null && compValue.ParentAttributeSectionInfo != null)
				{
					return _attributeSectionInfo.CompareTo(compValue.ParentAttributeSectionInfo);
				}

				return 0;
			}
			return -1;
		}
		#endregion
	}
	#endregion
}
