/*
 * Converts TypeScript parser nodes into the model's variable and return-type objects.
 * ReturnTypeInfo walks a parser type node, turning it into a display name and recursing into its
 * type arguments. VariableInfo is filled from a variable declarator by InitializeFromDeclaration,
 * which builds a ReturnTypeInfo from the declarator's type annotation. That method also adds each
 * JsDoc comment attached to the declaration to the owning compilation unit's comment list.
 */
using System;
using System.Text;
using System.Collections.Generic;

using TalreLio.CodeObjectModel.Reflection;

using Parser = TalreLio.Parser.TypeScript;
using TSObjectModel = TalreLio.Parser.TypeScript.TSObjectModel;
using MemoryIdentifier = CodeParsing.MemoryIdentifier;
using SimpleRegion = CodeParsing.SimpleRegion;

namespace Parsing
{
	internal sealed class ReturnTypeInfo : ITypeScriptReturnType
	{

		private string fullName;
		private string name;
		private List<ITypeScriptReturnType> typeArguments;

		public ReturnTypeInfo()
		{
			typeArguments = new List<ITypeScriptReturnType>();
		}

		/// <summary>
		/// Builds a tree: each type argument becomes its own ReturnTypeInfo, recursively. A null
		/// type leaves the name null and the argument list empty.
		/// </summary>
		public ReturnTypeInfo(TSObjectModel.Type type) : this()
		{
			if (type != null)
			{
				name = GetTypeName(type);
				if ((type.typeArguments != null))
				{
					foreach (TSObjectModel.Type _t in type.typeArguments)
					{
						ReturnTypeInfo trt = new ReturnTypeInfo(_t);
						typeArguments.Add(trt);
					}
				}
			}
		}

		/// <summary>
		/// A named type reference wins, with escapedText preferred over text. Otherwise the node
		/// kind picks a primitive name or a composed form. Any unhandled kind yields an empty
		/// string.
		/// </summary>
		private string GetTypeName(TSObjectModel.Type type)
		{
			if ((type.typeName != null))
			{
				return type.typeName.escapedText ?? type.typeName.text;
			}

			StringBuilder sb = new StringBuilder(50);

			if (type.kind == Parser.SyntaxKind.GetKeyword || type.kind == Parser.SyntaxKind.AnyKeyword)
			{
				return "any";
			}
			else if (type.kind == Parser.SyntaxKind.FromKeyword || type.kind == Parser.SyntaxKind.NumberKeyword)
			{
				return "number";
			}
			else if (type.kind == Parser.SyntaxKind.FirstNode || type.kind == Parser.SyntaxKind.StringKeyword)
			{
				return "string";
			}
			else if (type.kind == Parser.SyntaxKind.ModuleKeyword || type.kind == Parser.SyntaxKind.BooleanKeyword)
			{
				return "boolean";
			}
			else if (type.kind == Parser.SyntaxKind.UnionType)
			{
				// Members are joined with " | ", so a union of string and number gives "string |
				// number".
				if ((type.types != null))
				{
					foreach (TSObjectModel.Type item in type.types)
					{
						if (sb.Length > 0)
						{
							sb.Append(" | ");
						}

						sb.Append(GetTypeName(item));
					}
				}

				return sb.ToString();
			}
			else if (type.kind == Parser.SyntaxKind.ArrayType)
			{
				// Only an element type that has a type name produces a result, for example
				// "Foo[]". Any other element falls through to the empty string at the end.
				if (type.elementType != null)
				{
					if (type.elementType.typeName != null)
					{
						return (type.elementType.typeName.escapedText ?? type.elementType.typeName.text ?? string.Empty) + @"[]";
					}
				}


			}
			else if (type.kind == Parser.SyntaxKind.FunctionType)
			{
				// ( user: string, subscriber: (msg: string, data: string) => void ) => PubSubTokenType;

				if ((type.parameters != null))
				{
					sb.Append("(");
					foreach (TSObjectModel.Parameter item in type.parameters)
					{
						// The opening "(" makes the length 1, so a separator is written only after
						// the first parameter. For example, user: string and n: number give
						// "(user: string, n: number)". The function's return type is not included.
						if (sb.Length > 1)
						{
							sb.Append(", ");
						}

						if ((item.name != null))
						{
							sb.Append((item.name.escapedText ?? item.name.text ?? string.Empty) + ": ");
						}

						if ((item.type != null))
						{
							sb.Append(GetTypeName(item.type));
						}
					}
					sb.Append(")");
				}

				return sb.ToString();
			}
			else if (type.kind == Parser.SyntaxKind.UndefinedKeyword)
			{
				return "undefined";
			}

			return string.Empty;
		}

		#region ITypeScriptReturnType Members

		public string Name
		{
			get
			{ return name; }
		}

		/// <summary>
		/// Built on first read and then cached, so it reflects the name and type arguments present
		/// at that moment. The type arguments are read through their own FullName, so nested
		/// arguments compose recursively. For example, name Map with arguments string and number
		/// gives "Map&lt;string, number&gt;".
		/// </summary>
		public string FullName
		{
			get
			{
				if(fullName == null)
				{
					StringBuilder sb = new StringBuilder(50);
					sb.Append(name);
					if ((typeArguments != null))
					{
						if (typeArguments.Count > 0)
						{
							sb.Append("<");
							for (int i = 0; i < typeArguments.Count; i++)
							{
								ITypeScriptReturnType trt = typeArguments[i];
								if (i > 0)
								{
									sb.Append(", ");
								}

								sb.Append(trt.FullName);
							}
							sb.Append(">");
						}

					}
					fullName = sb.ToString();
				}

				return fullName;
			}
		}

		public List<ITypeScriptReturnType> TypeArguments
		{
			get
			{
				return typeArguments;
			}
		}

		#endregion

		/// <summary>
		/// Replaces the argument list that the TypeArguments property returns.
		/// </summary>
		public void SetTypeArguments(List<ITypeScriptReturnType> value)
		{
			typeArguments = value;
		}
	}

	internal sealed class VariableInfo : ITypeScriptVariable, IScope, IComparable
	{
		private string name;

		public VariableInfo()
		{ }

		public VariableInfo(ITypeScriptCompilationUnit unit, ITypeScriptNamespace ns, ITypeScriptType type) : this()
		{
			this.unit = unit;
			this.ns = ns;
			this.type = type;
		}

		#region ITypeScriptVariable Members

		private ITypeScriptCompilationUnit unit;
		public ITypeScriptCompilationUnit Unit
		{
			get { return unit; }
		}

		private IRegion region;
		public IRegion Region
		{
			get
			{
				return region;
			}
			set
			{
				region = value;
			}
		}

		public string Name
		{
			get { return name; }
		}

		private IIdentifier identifier;
		public IIdentifier DeclarationIdentifier
		{
			get
			{
				return identifier;
			}
			set
			{ identifier = value; }
		}

		private IScriptExpression expr;
		public IScriptExpression InitExpression
		{
			get
			{
				return expr;
			}
			set
			{
				expr = value;
			}
		}

		private ITypeScriptNamespace ns;
		public ITypeScriptNamespace Namespace
		{
			get { return ns; }
		}

		private ITypeScriptType type;
		public ITypeScriptType Parent
		{
			get
			{
				return type;
			}
			set
			{
				type = value;
			}
		}

		private ITypeScriptReturnType returnType;
		public ITypeScriptReturnType ReturnType
		{
			get
			{ return returnType; }
			set
			{
				returnType = value;
			}
		}

		#endregion

		/// <summary>
		/// Comparison is not supported, so any sort or ordered collection that compares
		/// VariableInfo instances throws.
		/// </summary>
		int IComparable.CompareTo(object obj)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// The list argument is not read here. The JsDoc step goes through Unit, so a unit must
		/// have been supplied through the three-argument constructor whenever comments are passed.
		/// </summary>
		public void InitializeFromDeclaration(TSObjectModel.DeclarationList list, TSObjectModel.Declaration declarator, List<TSObjectModel.JsDoc> jsDocComments)
		{
			name = declarator.name != null ? (declarator.name.escapedText ?? declarator.name.text) : null;
			// Both the start and end parser offsets are shifted by one in the same way. The
			// declaration identifier's region below follows the same rule; a declarator without a
			// name has no identifier.
			region = new SimpleRegion(-1, -1, declarator.pos + 1, -1, -1, declarator.end + 1);
			if (declarator.name != null)
			{
				DeclarationIdentifier = new MemoryIdentifier(name, new SimpleRegion(-1, -1, declarator.name.pos + 1, -1, -1, declarator.name.end + 1), this, IdentifierType.Variable);
			}
			if (declarator.type != null)
			{
				// The variable's return type is set only when the declarator carries an explicit
				// type annotation; otherwise any earlier value is kept.
				returnType = new ReturnTypeInfo(declarator.type);
			}

			if (jsDocComments != null)
			{
				if (jsDocComments.Count > 0)
				{
					foreach (TSObjectModel.JsDoc jdoc in jsDocComments)
					{
						// Each JsDoc node is wrapped with this variable as its owner and appended
						// to the unit's comments, not stored on the variable.
						JsDocComment text = new JsDocComment(jdoc, this);
						Unit.Comments.Add(text);
					}
				}
			}

		}



	}
}
