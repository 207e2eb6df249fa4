/*
 * Renders code-model elements (imports, types, members, parameters and type references) as Visual
 * Basic declaration text, and builds each result in a StringBuilder. Most public overrides return
 * an empty string for null input and pass the real work to a few shared helpers.
 * ConvertAccessModifier and ConvertModifiers produce the keywords, Convert(IReturnType,
 * ICompilationUnit) renders every type reference, and Convert(IParameter) renders every parameter.
 * The inherited HasOption checks decide which parts of a declaration appear. A static table maps
 * CLR type names to VB keywords, and ConvertToInterface and ConvertToMethod temporarily add
 * UseForInterfaceDeclaration to the shared Conversions state while they convert members.
 */
#region Using Directives

using System;
using System.Collections;
using System.Globalization;
using System.Text;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

#endregion

namespace ErrorReporting {
	internal sealed class VisualBasicConverter : AbstractAmbience {
		#region Fields
		
		#region Constants

		/// <summary>
		/// GetConstructorName returns this text for every method it is given. Convert(IMethod, ...)
		/// writes constructors as "New" on its own.
		/// </summary>
		private const string constructorName = "new";

		#endregion

		#region Static

		/// <summary>
		/// Each row pairs a CLR full name in column 0 with its VB keyword in column 1.
		/// IsSpecialKeyword reads column 1 to keep these keywords from being escaped.
		/// </summary>
		private static string[,] primitiveTypes;
		/// <summary>
		/// Lookup from CLR full name to VB keyword, for example "System.Int32" to "Integer". The
		/// Hashtable indexer returns null for a missing key, and every lookup in this class uses
		/// that null as "not a primitive".
		/// </summary>
		private static Hashtable primitives;

		/// <summary>
		/// Runs once, before the first use of the class, so both tables are filled before any
		/// conversion reads them.
		/// </summary>
		static VisualBasicConverter() {
			primitiveTypes = new string[,] {
				{ "System.String", "String" },
				{ "System.Single", "Single" },
				{ "System.Int16", "Short" },
				{ "System.Void", "Void" },
				{ "System.Object", "Object" },
				{ "System.Int64", "Long" },
				{ "System.Int32", "Integer" },
				{ "System.Double", "Double" },
				{ "System.Char", "Char" },
				{ "System.Boolean", "Boolean" },
				{ "System.Byte", "Byte" },
				{ "System.Decimal", "Decimal" },
				{ "System.DateTime", "Date" },
				{ "System.SByte", "SByte" },
				{ "System.UInt16", "UShort" },
				{ "System.UInt32", "UInteger" },
				{ "System.UInt64", "ULong" }
			};

			primitives = new Hashtable();
			// GetLength(0) is the row count, 17 here. Assigning through the indexer means a
			// repeated key would overwrite the earlier row rather than throw.
			for (int i = 0; i < primitiveTypes.GetLength(0); i++) {
				primitives[primitiveTypes[i, 0]] = primitiveTypes[i, 1];
			}
		}

		#endregion

		#endregion

		#region Constructors

		public VisualBasicConverter() {}

		#endregion

		#region Implemented Interfaces

		#region ICodeConverter

		public override string UseStaticMethodMessage {
			get { return "&Make method Shared"; }
		}

		/// <summary>
		/// Writes one "Imports X" line per using, then one "Imports Key = X" line per alias. A null
		/// IUsing yields an empty string.
		/// </summary>
		public override string Convert(IUsing us) {
			StringBuilder result = new StringBuilder();

			if (us != null) {
				//Usings
				UsingMemberCollection usings = us.Usings;
				int count = usings.Count;
				for (int i = 0; i < count; i++) {
					IUsingMember member = usings[i];
					result.Append("Imports ");
					result.Append(member.FullyQualifiedName);
					result.Append(Environment.NewLine);
				}

				//Aliases (index 0 is the parsers' empty alias for the enclosing namespace)
				UsingMemberListDictionary aliases = us.Aliases;
				count = aliases.Count;
				// When there are three aliases, entries 1 and 2 are written. With zero or one
				// alias, no alias line appears.
				for (int i = 1; i < count; i++) {
					IUsingMember member = aliases[i];
					result.Append("Imports ");
					result.Append(member.Key);
					result.Append(" = ");
					result.Append(member.FullyQualifiedName);
					result.Append(Environment.NewLine);
				}
			}

			return result.ToString();
		}

		/// <summary>
		/// Picks the first access flag that matches, in the order Public, Private,
		/// ProtectedInternal, Internal, Protected. The trailing space is appended even when no flag
		/// matched, so the result is then " ". Without HasOptionSixteen the result is empty.
		/// Callers append the next keyword directly and rely on that trailing space. Because
		/// ProtectedInternal is tested before Internal and Protected, a value that carries all of
		/// its bits yields "Protected Friend" rather than a narrower keyword.
		/// </summary>
		public string ConvertAccessModifier(MemberModifiers modifiers) {
			StringBuilder result = new StringBuilder();
			
			if (HasOptionSixteen()) {
				if ((modifiers & MemberModifiers.Public) == MemberModifiers.Public) {
					result.Append("Public");
				}
				else if ((modifiers & MemberModifiers.Private) == MemberModifiers.Private) {
					result.Append("Private");
				}
				else if ((modifiers & MemberModifiers.ProtectedInternal) == MemberModifiers.ProtectedInternal) {
					result.Append("Protected Friend");
				}
				else if ((modifiers & MemberModifiers.Internal) == MemberModifiers.Internal) {
					result.Append("Friend");
				}
				else if ((modifiers & MemberModifiers.Protected) == MemberModifiers.Protected) {
					result.Append("Protected");
				}

				result.Append(' ');
			}
			
			return result.ToString();
		}

		/// <summary>
		/// Trims the access part, then appends each modifier word with a leading space. The final
		/// Trim removes that leading space when there was no access keyword. For example,
		/// Public|Static|Override gives "Public Shared Overrides".
		/// </summary>
		public override string ConvertModifiers(MemberModifiers modifier) {
			StringBuilder result = new StringBuilder();

			result.Append(ConvertAccessModifier(modifier).Trim());

			// When Const and Static are both set, only Const is written, because VB constants are
			// implicitly shared.
			if ((modifier & (MemberModifiers.Const | MemberModifiers.Static)) == (MemberModifiers.Const | MemberModifiers.Static)) {
				result.Append(" Const");
			}	else if ((modifier & MemberModifiers.Static) == MemberModifiers.Static) {
				result.Append(" Shared");
			}
				
			if ((modifier & MemberModifiers.ReadOnly) == MemberModifiers.ReadOnly) {
				result.Append(" ReadOnly");
			}

			if ((modifier & MemberModifiers.Sealed) == MemberModifiers.Sealed) {
				result.Append(" NotInheritable");
			}

			if ((modifier & MemberModifiers.Abstract) == MemberModifiers.Abstract) {
				result.Append(" MustInherit");
			}

			if ((modifier & MemberModifiers.Virtual) == MemberModifiers.Virtual) {
				result.Append(" Overridable");
			}

			if ((modifier & MemberModifiers.Override) == MemberModifiers.Override) {
				result.Append(" Overrides");
			}

			if ((modifier & MemberModifiers.Overloads) == MemberModifiers.Overloads) {
				result.Append(" Overloads");
			}
			
			if ((modifier & MemberModifiers.New) == MemberModifiers.New) {
				result.Append(" Shadows");
			}

			if ((modifier & MemberModifiers.Partial) == MemberModifiers.Partial) {
				result.Append(" Partial");
			}

			if ((modifier & MemberModifiers.WriteOnly) == MemberModifiers.WriteOnly) {
				result.Append(" WriteOnly");
			}

			if ((modifier & MemberModifiers.NotOverridable) == MemberModifiers.NotOverridable) {
				result.Append(" NotOverridable");
			}

			if ((modifier & MemberModifiers.WithEvents) == MemberModifiers.WithEvents) {
				result.Append(" WithEvents");
			}

			if ((modifier & MemberModifiers.Default) == MemberModifiers.Default) {
				result.Append(" Default");
			}

			if ((modifier & MemberModifiers.Async) == MemberModifiers.Async) {
				result.Append(" Async");
			}

			return result.ToString().Trim();
		}

		/// <summary>
		/// Builds the type header: access, then NotInheritable or MustInherit under HasOptionFour,
		/// then the kind keyword, the name or full name, and an optional Inherits list. A ClassType
		/// outside the three cases adds no keyword, so the name follows the bare space.
		/// </summary>
		public override string Convert(IClassInterface c) {
			StringBuilder result = new StringBuilder();
			
			if (c != null) {
				//Modifiers
				result.Append(ConvertAccessModifier(c.Modifiers));
				if (HasOptionFour()) {
					if (c.IsSealed) {
						result.Append("NotInheritable ");
					}	else if (c.IsAbstract) {
						result.Append("MustInherit ");
					}
				}

				//Class
				switch (c.ClassType) {
					case ClassType.Class:
						result.Append("Class");
						break;
					case ClassType.Struct:
						result.Append("Structure");
						break;
					case ClassType.Interface:
						result.Append("Interface");
						break;
				}
				
				result.Append(' ');

				if (HasOptionTwo()) {
					result.Append(c.FullyQualifiedName);
				} else {
					result.Append(c.Name);
				}
				
				//Base
				if (HasOptionEight()) {
					// Looks for the first declaration whose unit belongs to a Visual Basic
					// project, skipping any declaration with a null unit or project. The Inherits
					// clause is written only when such a unit is found. That unit is then passed
					// to the type conversion for keyword checks and name resolution.
					ICompilationUnit unit = null;
					for (int i = 0, count = c.TypeDeclarations.Count; i < count; i++) {
						ITypeDeclaration td = c.TypeDeclarations[i];
						if (td != null) {
							if (td.Unit != null) {
								if (td.Unit.Project != null) {
									if (td.Unit.Project.Language == ProjectLanguage.VisualBasic) {
										unit = td.Unit;
										break;
									}
								}
							}
						}
					}
					
					if (unit != null) {
						if (c.BaseTypes.Count > 0) {
							result.Append(" Inherits ");

							// All base types follow a single " Inherits ", separated by ", ".
							for (int i = 0; i < c.BaseTypes.Count; i++) {
								result.Append(Convert(c.BaseTypes[i], unit));
			
								if (i + 1 < c.BaseTypes.Count) {
									result.Append(", ");
								}
							}
						}
					}
				}
			}

			return result.ToString();
		}

		/// <summary>
		/// Produces "Delegate Name(params) As Type". When InvokeMethod is null, the result ends in
		/// "()" with no As clause.
		/// </summary>
		public override string Convert(IDelegate d) {
			StringBuilder result = new StringBuilder();
			
			if (d != null) {
				//Modifiers
				result.Append(ConvertAccessModifier(d.Modifiers));
				if (HasOptionFour()) {
					if (d.IsSealed) {
						result.Append("NotInheritable ");
					}	else if (d.IsAbstract) {
						result.Append("MustInherit ");
					}
				}

				//Delegate
				result.Append("Delegate");
				result.Append(' ');

				if (HasOptionTwo()) {
					result.Append(d.FullyQualifiedName);
				} else {
					result.Append(d.Name);
				}
				
				result.Append('(');
				if (d.InvokeMethod != null) {
					for (int i = 0; i < d.InvokeMethod.Parameters.Count; i++) {
						result.Append(Convert(d.InvokeMethod.Parameters[i]));
			
						if (i + 1 < d.InvokeMethod.Parameters.Count) {
							result.Append(", ");
						}
					}
				}
				
				result.Append(')');
				if (d.InvokeMethod != null) {
					result.Append(" As ");
					// The return type is converted against the first declaration's unit. The As
					// clause is added whenever InvokeMethod exists, even for a void return.
					result.Append(Convert(d.InvokeMethod.ReturnType, d.TypeDeclarations.FirstDeclaration.Unit));
				}
			}

			return result.ToString();
		}

		/// <summary>
		/// Same header pattern as the class conversion, with the keyword Enum and no base list or
		/// members.
		/// </summary>
		public override string Convert(IEnum en) {
			StringBuilder result = new StringBuilder();
			
			if (en != null) {
				//Modifiers
				result.Append(ConvertAccessModifier(en.Modifiers));
				if (HasOptionFour()) {
					if (en.IsSealed) {
						result.Append("NotInheritable ");
					}	else if (en.IsAbstract) {
						result.Append("MustInherit ");
					}
				}

				//Enum
				result.Append("Enum");
				result.Append(' ');
				
				if (HasOptionTwo()) {
					result.Append(en.FullyQualifiedName);
				}	else {
					result.Append(en.Name);
				}
			}

			return result.ToString();
		}

		/// <summary>
		/// Renders a field as modifiers, name, an As type and, when there is one, an initializer
		/// copied verbatim from the project file's text.
		/// </summary>
		public override string Convert(IField field) {
			StringBuilder result = new StringBuilder();
			
			if (field != null) {
				//Modifiers
				result.Append(ConvertAccessModifier(field.Modifiers));
				if (HasOptionFour()) {
					// A static literal field becomes Const. A static field otherwise becomes
					// Shared, except inside a module, where VB members are already shared.
					if (field.IsStatic && field.IsLiteral) {
						result.Append("Const ");
					} else {
						if (field.IsStatic && !(field.Parent is IModule)) {
							result.Append("Shared ");
						}
					}

					if ((field.Modifiers & MemberModifiers.WithEvents) == MemberModifiers.WithEvents) {
						result.Append("WithEvents ");
					}
				}

				if (HasOptionTwo()) {
					result.Append(field.FullyQualifiedName);
				}	else {
					result.Append(field.Name);
				}
				
				if (field.ReturnType != null) {
					result.Append(" As ");
					result.Append(Convert(field.ReturnType, field.Unit));
				}
				
				if (field.InitExpression != null) {
					result.Append(" = ");
					
					string contentText = String.Empty;
					// Loads the whole text of the field's project item, because the initializer is
					// taken as a slice of that text.
					FileUtilityService.GetProjectItemContent(field.ProjectFile, out contentText);

					// The slice runs from the initializer's start to the end of the field's
					// region. For example, an initializer at offset 120 and a field ending at 128
					// give the 8 characters between them.
					string str = contentText.Substring(field.InitExpression.Region.StartOffset, 
																						 field.Region.EndOffset - field.InitExpression.Region.StartOffset);

					result.Append(str);
				}
			}

			return result.ToString();
		}

		public override string Convert(IConstant constant) {
			return Convert(constant, null);
		}

		/// <summary>
		/// Same layout as the field conversion, but the value comes from the literal passed in
		/// rather than from source text. The single-argument overload passes null, so its output
		/// has no " = ".
		/// </summary>
		public override string Convert(IConstant constant, ILiteral literal) {
			StringBuilder result = new StringBuilder();
			
			if (constant != null) {
				//Modifiers
				result.Append(ConvertAccessModifier(constant.Modifiers));
				if (HasOptionFour()) {
					if (constant.IsStatic && constant.IsLiteral) {
						result.Append("Const ");
					} else {
						if (constant.IsStatic && !(constant.Parent is IModule)) {
							result.Append("Shared ");
						}
					}
				}
				
				if (HasOptionTwo()) {
					result.Append(constant.FullyQualifiedName);
				}	else {
					result.Append(constant.Name);
				}
				
				if (constant.ReturnType != null) {
					result.Append(" As ");
					result.Append(Convert(constant.ReturnType, constant.Unit));
				}
				
				if (literal != null) {
					result.Append(" = ");
					result.Append(literal.Value);
				}
			}

			return result.ToString();
		}

		/// <summary>
		/// Writes "Const name As Type = init". A name that is a keyword of the parent's unit is
		/// wrapped with AttributeFormat. The parent supplies both the unit for the type and the
		/// project file holding the initializer text.
		/// </summary>
		public override string Convert(ILocalConstant constant) {
			StringBuilder result = new StringBuilder();
			
			if (constant != null) {
				result.Append("Const ");

				string name = constant.Name;
				if (constant.Parent != null && constant.Parent.Unit != null) {
					if (constant.Parent.Unit.IsKeyword(name)) {
						name = String.Format(CultureInfo.InvariantCulture, AttributeFormat, name);
					}
				}
				result.Append(name);
				
				if (constant.ReturnType != null) {
					result.Append(" As ");
					result.Append(Convert(constant.ReturnType, constant.Parent.Unit));
				}
				
				if (constant.InitExpression != null) {
					result.Append(" = ");
					
					string contentText = String.Empty;
					FileUtilityService.GetProjectItemContent(constant.Parent.ProjectFile, out contentText);

					string str = contentText.Substring(constant.InitExpression.Region.StartOffset, 
																						 constant.Region.EndOffset - constant.InitExpression.Region.StartOffset);

					result.Append(str);
				}
			}

			return result.ToString();
		}

		/// <summary>
		/// Writes "Dim name", and adds the As clause only when the variable's type has a non-null
		/// full name. The initializer is sliced from the parent's project file in the same way as
		/// for fields.
		/// </summary>
		public override string Convert(IVariable var) {
			StringBuilder result = new StringBuilder();
			
			if (var != null) {
				result.Append("Dim ");

				string name = var.Name;
				if (var.Parent != null && var.Parent.Unit != null) {
					if (var.Parent.Unit.IsKeyword(name)) {
						name = String.Format(CultureInfo.InvariantCulture, AttributeFormat, name);
					}
				}
				result.Append(name);
				
				if (var.ReturnType != null) {
					if (var.ReturnType.FullyQualifiedName != null) {
						result.Append(" As ");
						result.Append(Convert(var.ReturnType, var.Parent.Unit));
					}
				}
				
				if (var.InitExpression != null) {
					result.Append(" = ");
					
					string contentText = String.Empty;
					FileUtilityService.GetProjectItemContent(var.Parent.ProjectFile, out contentText);

					string str = contentText.Substring(var.InitExpression.Region.StartOffset, 
						var.Region.EndOffset - var.InitExpression.Region.StartOffset);

					result.Append(str);
				}
			}

			return result.ToString();
		}

		/// <summary>
		/// These single-argument overloads forward the model's own modifiers or parameters to the
		/// fuller overloads, and return an empty string for null.
		/// </summary>
		public override string Convert(IProperty property) {
			if (property != null) {
				return Convert(property, property.Modifiers);
			}

			return String.Empty;
		}

		public override string Convert(IEvent e) {
			if (e != null) {
				return Convert(e, e.Parameters);
			}

			return String.Empty;
		}

		public override string Convert(IIndexer indx) {
			if (indx != null) {
				return Convert(indx, indx.Parameters);
			}

			return String.Empty;
		}

		public override string Convert(IMethod m) {
			if (m != null) {
				return Convert(m, m.Parameters);
			}

			return String.Empty;
		}

		/// <summary>
		/// An enum member is rendered as its bare name. Its value is not included.
		/// </summary>
		public override string Convert(IEnumMember em) {
			StringBuilder result = new StringBuilder();
			
			if (em != null) {
				result.Append(em.Name);
			}

			return result.ToString();
		}

		/// <summary>
		/// Renders a type reference. A null type gives "System.Object". The parent type comes
		/// first, then either the declaration identifiers or the full name, then any "(Of ...)"
		/// arguments, array suffixes and "?". For example, "System.Int32" with no identifiers, one
		/// array rank and dimension count 2 gives "Integer(,)".
		/// </summary>
		public override string Convert(IReturnType returnType, ICompilationUnit unit) {
			if (returnType == null) {
				return "System.Object";
			}
			
			StringBuilder result = new StringBuilder();
			
			if (returnType.ParentReturnType != null) {
				result.Append(Convert(returnType.ParentReturnType, unit));
				
				// The dot is added only if the parent type produced text, so an empty parent
				// leaves no leading dot.
				if (result.Length > 0) {
					result.Append(".");
				}
			}
			
			IdentifierCollection ids = returnType.DeclarationIdentifiers;
			int idsCount = ids.Count;
			if (idsCount > 0) {
				for (int i = 0; i < idsCount; i++) {
					string name = ids[i].Name;
					if (name != null) {
						// Null or empty identifiers are skipped entirely. Because the separator
						// check below sits inside this test, a skipped identifier adds no dot
						// either.
						if (name.Length != 0) {
							if (primitives[name] != null) {
								result.Append(primitives[name]);
							} else {
								if (unit != null) {
									// Keyword names are wrapped with AttributeFormat. Names that
									// match a primitive VB keyword (compared without regard to
									// case) or "Global" are left as they are.
									if (unit.IsKeyword(name)) {
										if (!IsSpecialKeyword(name)) {
											if (String.Compare(name, "Global", StringComparison.OrdinalIgnoreCase) != 0) {
												name = String.Format(CultureInfo.InvariantCulture, AttributeFormat, name);
											}
										}
									}
								}
								
								// Under HasOptionSixtyFour, a dotted name is resolved through the
								// parser service and replaced by the resolved type's short name.
								// When the unit has a types table and a project file, resolution
								// is relative to the first type in the table. In the other branch
								// unit is null, so the project argument passed is null.
								if (HasOptionSixtyFour()) {
									// IndexOf(".") > 0 requires a dot after the first character.
									// Names without a dot keep their text.
									if (name.IndexOf(".") > 0) {
										IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
										
										if (unit != null) {
											if (unit.TypesTable != null) {
												if (unit.TypesTable.Count > 0) {
													if (unit.ProjectFile != null) {
														IType resultType = parserService.ResolveTypeByName(unit.TypesTable[0], unit.ProjectFile, name);
														if (resultType != null) {
															name = resultType.ShortName;
														}
													}
												}
											}
										} else {
											IType resultType = parserService.ResolveTypeByName(unit != null && unit.Project != null ? unit.Project.Name : null, name);
											if (resultType != null) {
												name = resultType.ShortName;
											}
										}
									}
								}
								
								// Removes a generic arity suffix, so "List`1" becomes "List". The
								// type arguments are written separately below.
								int index = name.IndexOf('`');
								if (index >= 0) {
									name = name.Substring(0, index);
								}

								result.Append(name);
							}

							if (i < idsCount - 1) {
								result.Append(".");
							}
						}
					}
				}
			} else if (primitives[returnType.FullyQualifiedName] != null) {
				result.Append(primitives[returnType.FullyQualifiedName]);
			} else {
				// This fallback path uses the full name and applies the same keyword wrapping, but
				// it has no exemption for "Global".
				string name = returnType.FullyQualifiedName;
				if (unit != null) {
					if (unit.IsKeyword(name)) {
						if (!IsSpecialKeyword(name)) {
							name = String.Format(CultureInfo.InvariantCulture, AttributeFormat, name);
						}
					}
				}
				
				if (HasOptionSixtyFour()) {
					if (name.IndexOf(".") > 0) {
						IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
						
						if (unit != null) {
							if (unit.TypesTable != null) {
								if (unit.TypesTable.Count > 0) {
									if (unit.ProjectFile != null) {
										IType resultType = parserService.ResolveTypeByName(unit.TypesTable[0], unit.ProjectFile, name);
										if (resultType != null) {
											name = resultType.ShortName;
										}
									}
								}
							}
						} else {
							IType resultType = parserService.ResolveTypeByName(unit != null && unit.Project != null ? unit.Project.Name : null, name);
							if (resultType != null) {
								name = resultType.ShortName;
							}
						}
					}
				}
				
				int index = name.IndexOf('`');
				if (index >= 0) {
					name = name.Substring(0, index);
				}

				result.Append(name);
			}
			
			// Each argument is converted recursively with the same unit. Two arguments that render
			// as "Integer" and "String" give "(Of Integer, String)".
			ReturnTypeCollection tmp = returnType.GenericArguments;
			if (tmp != null) {
				if (tmp.Count > 0) {
					result.Append("(Of ");
					
					int count = tmp.Count;
					for (int i = 0; i < count; i++) {
						if (i > 0) {
							result.Append(", ");
						}
						
						result.Append(Convert(tmp[i], unit));
					}
					
					result.Append(")");
				}
			}
			
			// Each array rank adds a pair of parentheses holding one comma fewer than its
			// dimension count. Dimension counts of 1 and then 3 give "()(,,)".
			for (int i = 0; i < returnType.ArrayCount; i++) {
				result.Append('(');
				
				for (int j = 1; j < returnType.GetArrayDimensions()[i]; j++) {
					result.Append(',');
				}
				
				result.Append(')');
			}

			// The nullable marker comes after any array suffix.
			if (returnType.IsNullable) {
				result.Append('?');
			}

			return result.ToString();
		}

		/// <summary>
		/// Under HasOptionOne, writes the passing mode, the name and " As " before the type.
		/// Without it, only the type is written.
		/// </summary>
		public override string Convert(IParameter param) {
			StringBuilder result = new StringBuilder();
			
			if (param != null) {
				if (HasOptionOne()) {
					// A ParamArray parameter never also gets Optional.
					if (param.IsOptional && !param.IsParams) {
						result.Append("Optional ");
					}
						
					if (param.IsRef) {
						result.Append("ByRef ");
					}	else if (param.IsParams) {
						result.Append("ByVal ParamArray ");
					}	else {
						result.Append("ByVal ");
					}
					
					string name = param.Name;
					if (param.Parent != null && param.Parent.Unit != null) {
						if (param.Parent.Unit.IsKeyword(name)) {
							name = String.Format(CultureInfo.InvariantCulture, AttributeFormat, name);
						}
					}
					result.Append(name);
					result.Append(" As ");
				}
				// When the parameter has no parent, the unit is null, so no keyword wrapping or
				// name resolution happens for its type.
				result.Append(Convert(param.ReturnType, param.Parent != null ? param.Parent.Unit : null));
				
				// The default value is copied from the source text of the initializer's region,
				// taken from the parent's project file.
				if (param.IsOptional || param.IsParams) {
					if (param.InitExpression != null) {
						if (param.InitExpression.Region != null) {
							result.Append(" = ");
							
							string str = FileUtilityService.GetProjectItemIDERegionContent(param 
								.Parent.ProjectFile, param.InitExpression.Region);
							result.Append(str);
						}
					}
				}
			}

			return result.ToString();
		}
		
		/// <summary>
		/// Joins the converted parameters with ", ". A null or empty collection gives an empty
		/// string.
		/// </summary>
		public override string Convert(ParameterCollection parameters) {
			StringBuilder result = new StringBuilder();
			
			if (parameters != null) {
				int count = parameters.Count;
				for (int i = 0; i < count; i++) {
					result.Append(Convert(parameters[i]));
					if (i + 1 < count) {
						result.Append(", ");
					}
				}
			}
			
			return result.ToString();
		}

		public override string Convert(IMethod m, ParameterCollection parameters) {
			if (m != null) {
				return Convert(m, m.Modifiers, parameters);
			}
			
			return String.Empty;
		}

		public override string Convert(IIndexer indx, ParameterCollection parameters) {
			if (indx != null) {
				return Convert(indx, indx.Modifiers, parameters);
			}

			return String.Empty;
		}

		public override string Convert(IEvent e, ParameterCollection parameters) {
			if (e != null) {
				return Convert(e, e.Modifiers, parameters);
			}

			return String.Empty;
		}

		/// <summary>
		/// Turns a local variable into parameter text. With isOptional true, defaultValue "0" and
		/// newName "total", the result is "Optional ByVal total As " followed by the converted type
		/// and " = 0". A null newName keeps the variable's own name.
		/// </summary>
		public override string ConvertToParameter(ILocalVariable var, bool isOptional, string defaultValue, string newName) {
			StringBuilder result = new StringBuilder();
			
			if (var != null) {
				if (isOptional) {
					result.Append("Optional ");
				}
				
				result.Append("ByVal ");
				
				if (newName != null) {
					result.Append(newName);
				}	else {
					result.Append(var.Name);
				}
				
				result.Append(" As ");
				result.Append(Convert(var.ReturnType, var.Parent.Unit));
				
				if (isOptional) {
					result.Append(" = ");
					result.Append(defaultValue);
				}
			}
			
			return result.ToString();
		}

		/// <summary>
		/// Builds a complete property block backed by newFieldName. With indentText set to a tab,
		/// the header sits at one tab, Get and Set at two, and their statements at three. The Set
		/// block is written only when the property can be set, and its Value type comes from the
		/// field. A null field leaves "As )" empty.
		/// </summary>
		public override string ConvertFieldToProperty(string newFieldName, IField field, IProperty property, string indentText) {
			StringBuilder result = new StringBuilder();
			
			if (property != null) {
				result.Append(indentText);
				result.Append(ConvertAccessModifier(property.Modifiers));
				if (HasOptionFour()) {
					result.Append(GetVirtualModifierAppender(property));
				}
				
				// Makes sure a space separates the indent and modifiers from the next keyword,
				// whatever the last appended part ended with.
				if (result.Length > 0) {
					if (result[result.Length - 1] != ' ') {
						result.Append(' ');
					}
				}
				
				if (!property.CanSet) {
					result.Append("ReadOnly ");
				}
				
				result.Append("Property ");
				
				result.Append(property.Name);

				if (property.ReturnType != null) {
					result.Append(" As ");
					result.Append(Convert(property.ReturnType, property.Unit));
				}
				
				result.Append(Environment.NewLine);
				result.Append(indentText);
				result.Append(indentText);
				result.Append("Get");
				result.Append(Environment.NewLine);
				result.Append(indentText);
				result.Append(indentText);
				result.Append(indentText);
				result.Append("Return ");
				if (newFieldName != null) {
					result.Append(newFieldName);
				}
				result.Append(Environment.NewLine);
				result.Append(indentText);
				result.Append(indentText);
				result.Append("End Get");
				result.Append(Environment.NewLine);
				
				if (property.CanSet) {
					result.Append(indentText);
					result.Append(indentText);
					result.Append("Set(ByVal Value As ");
					if (field != null) {
						result.Append(Convert(field.ReturnType, field.Unit));
					}
					result.Append(")");
					result.Append(Environment.NewLine);

					result.Append(indentText);
					result.Append(indentText);
					result.Append(indentText);
					if (newFieldName != null) {
						result.Append(newFieldName);
					}
					result.Append(" = Value");
					result.Append(Environment.NewLine);
					
					result.Append(indentText);
					result.Append(indentText);
					result.Append("End Set");
					result.Append(Environment.NewLine);
				}
				
				result.Append(indentText);
				result.Append("End Property");
			}

			return result.ToString();
		}

		/// <summary>
		/// Produces a property template with composite-format placeholders for the caller to fill.
		/// {0} is the getter body, or the setter body when there is no getter. {1} is the setter
		/// body when both accessors exist. The method must be non-null, because InterfaceContent is
		/// read before any check. For interface content, only the header line is produced.
		/// </summary>
		public override string ConvertMethodToProperty(IMethod method, IProperty property, string indentText) {
			StringBuilder result = new StringBuilder();

			if (property != null) {
				if (!method.InterfaceContent) {
					result.Append(indentText);
					result.Append(ConvertAccessModifier(property.Modifiers));
					if (HasOptionFour()) {
						result.Append(GetVirtualModifierAppender(property));
					}
					
					if (result.Length > 0) {
						if (result[result.Length - 1] != ' ') {
							result.Append(' ');
						}
					}
				}
				
				if (!property.CanSet) {
					result.Append("ReadOnly ");
				} else if (!property.CanGet) {
					result.Append("WriteOnly ");
				}
				
				result.Append("Property ");

				result.Append(property.Name);

				if (property.ReturnType != null) {
					result.Append(" As ");
					result.Append(Convert(property.ReturnType, property.Unit));
				}
				
				if (!method.InterfaceContent) {
					result.Append(Environment.NewLine);
					if (property.CanGet) {
						result.Append(indentText);
						result.Append("Get");
						result.Append(Environment.NewLine);
						result.Append(indentText);
						result.Append(indentText);
						result.Append("{0}");
						result.Append(Environment.NewLine);
						result.Append(indentText);
						result.Append("End Get");
						result.Append(Environment.NewLine);
					}
					
					if (property.CanSet) {
						result.Append(indentText);
						result.Append("Set(ByVal Value As ");
						// The Value type is taken from the method's first parameter, then from the
						// property's type, and falls back to "System.Object".
						if (method != null && method.Parameters.Count > 0) {
							result.Append(Convert(method.Parameters[0].ReturnType, method.Unit));
						} else if (property.ReturnType != null) {
							result.Append(Convert(property.ReturnType, property.Unit));
						} else {
							result.Append("System.Object");
						}
						result.Append(")");
						result.Append(Environment.NewLine);
						result.Append(indentText);
						result.Append(indentText);
						if (property.CanGet) {
							result.Append("{1}");
						} else {
							result.Append("{0}");
						}
						result.Append(Environment.NewLine);
						result.Append(indentText);
						result.Append("End Set");
						result.Append(Environment.NewLine);
					}
					
					result.Append(indentText);
					result.Append("End Property");
				}
			}

			return result.ToString();
		}

		/// <summary>
		/// VB line comments start with an apostrophe.
		/// </summary>
		public override string ConvertToComment() {
			return "'";
		}

		public override string ConvertToReturn() {
			return "Return";
		}

		/// <summary>
		/// Renders type parameters by DisplayName as "(Of T, U)". A null or empty collection gives
		/// an empty string.
		/// </summary>
		public override string Convert(ClassBaseCollection typeParameters) {
			StringBuilder result = new StringBuilder();
			
			if (typeParameters != null) {
				if (typeParameters.Count > 0) {
					result.Append("(Of ");
					
					int count = typeParameters.Count;
					for (int i = 0; i < count; i++) {
						result.Append(typeParameters[i].DisplayName);
						if (i < count - 1) {
							result.Append(", ");
						}
					}
					
					result.Append(")");
				}
			}
			
			return result.ToString();
		}
		
		#region To Interface Members

		/// <summary>
		/// Emits Imports lines, a blank line when there are any, an optional Namespace block, and
		/// then the interface header and its members. Members are grouped by kind in three passes
		/// (properties, then methods, then events), so their original order is kept only within
		/// each kind. The Conversions flag is set before the members are converted, and the ^=
		/// after the loops turns it back off.
		/// </summary>
		public override string ConvertToInterface(INamespaceDeclaration namespaceDeclaration, UsingMemberListDictionary usings, MemberCollection members, string interfaceName, ClassBaseCollection typeParameters) {
			StringBuilder result = new StringBuilder();
			
			int usingsCount = 0;
			if (usings != null) {
				usingsCount = usings.Count;
				for (int i = 0; i < usingsCount; i++) {
					IUsingMember us = usings[i];
					result.Append("Imports ");
					result.Append(us.FullyQualifiedName);
					result.Append(Environment.NewLine);
				}
			}

			if (usingsCount > 0) {
				result.Append(Environment.NewLine);
			}
			
			IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
			bool namespaceDeclarationNeeded = false;
			if (namespaceDeclaration != null) {
				// A namespace block is written when the namespace has a name and a source region.
				// It is also written when the namespace is neither the parser's global namespace
				// nor the project's root namespace.
				if (namespaceDeclaration.FullyQualifiedName.Length > 0 && namespaceDeclaration.Region != null) {
					namespaceDeclarationNeeded = true;
				}	else if (!namespaceDeclaration.FullyQualifiedName.Equals(parserService.GlobalNamespace) 
					&& !namespaceDeclaration.FullyQualifiedName.Equals((namespaceDeclaration.ProjectFile).Project.RootNamespace)
					)
				{
					namespaceDeclarationNeeded = true;
				}

				if (namespaceDeclarationNeeded) {
					result.Append("Namespace ");
					
					string displayName = namespaceDeclaration.FullyQualifiedName;
					
					// Strips the root-namespace prefix. With root "App", the name
					// "App.Data.Models" passes both the length check and the "App." prefix check,
					// and becomes Substring(4), which is "Data.Models".
					string rootNamespace = namespaceDeclaration.ProjectFile.Project.RootNamespace;
					if (rootNamespace != null) {
						if (rootNamespace.Length > 0) {
							if (displayName.Length > rootNamespace.Length) {
								if (displayName.StartsWith(rootNamespace + ".")) {
									displayName = displayName.Substring(rootNamespace.Length + ".".Length);
								}
							}
						}
					}
					
					result.Append(displayName);
					result.Append(Environment.NewLine);
				}
			}

			result.Append(ConvertAccessModifier(MemberModifiers.Public));
			result.Append("Interface");
			result.Append(' ');
			result.Append(interfaceName);
			result.Append(Convert(typeParameters));
			result.Append(Environment.NewLine);

			//Members
			this.Conversions |= Conversions.UseForInterfaceDeclaration;

			if (members != null) {
				int count = members.Count;

				int i;
				// properties
				for (i = 0; i < count; i++) {
					IProperty property = members[i] as IProperty;
					if (property != null) {
						result.Append(Convert(property));
						if (i + 1 < count) {
							result.Append(Environment.NewLine);
						}
					}
				}

				// methods
				for (i = 0; i < count; i++) {
					IMethod method = members[i] as IMethod;
					if (method != null) {
						result.Append(Convert(method));
					}
				}

				// events
				bool first = false;
				for (i = 0; i < count; i++) {
					IEvent e = members[i] as IEvent;

					if (e != null) {
						if (!first) {
							result.Append(Environment.NewLine);
						}
						result.Append(Convert(e));
						first = true;
					}
				}
			}

			this.Conversions ^= Conversions.UseForInterfaceDeclaration;
			
			result.Append("End Interface");
			result.Append(Environment.NewLine);
			
			if (namespaceDeclarationNeeded) {
				result.Append("End Namespace");
				result.Append(Environment.NewLine);
			}

			return result.ToString();
		}

		/// <summary>
		/// Returns the text that adds fullClassBaseName to the type's Implements list. The parser
		/// service's base-class update runs before the count is read. When the declaration has no
		/// base interfaces yet, a new "Implements " line is started; otherwise the text continues
		/// the list with ", ". Type parameters are appended as "(Of ...)".
		/// </summary>
		public override string ConvertTypeImplements(ITypeDeclaration currentTypeDeclaration, IClassInterface currentType, string fullClassBaseName, ClassBaseCollection typeParameters) {
			StringBuilder result = new StringBuilder();
			
			if (currentTypeDeclaration != null) {
				if (currentType != null) {
					bool caseSensetive = currentTypeDeclaration.Unit.Project.CaseSensitive;
					IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
					
					parserService.UpdateBaseClasses(currentType, caseSensetive);
					
					if (currentTypeDeclaration != null) {
						if (currentTypeDeclaration.BaseInterfaces.Count == 0) {
							result.Append(Environment.NewLine);
							result.Append("Implements ");
						}	else {
							result.Append(", ");
						}

						result.Append(fullClassBaseName);
						
						if (typeParameters != null) {
							result.Append(Convert(typeParameters));
						}
					}
				}
			}

			return result.ToString();
		}

		/// <summary>
		/// Applies only to members that expose implements identifiers; any other member gives an
		/// empty string. The first clause uses the VB line continuation " _", a newline and two
		/// tabs before "Implements". Later clauses start with ", ". The target is "Base.Name",
		/// using DisplayName for methods and Name otherwise.
		/// </summary>
		public override string ConvertMethodImplements(IMember member, string fullClassBaseName) {
			StringBuilder result = new StringBuilder();
			
			if (member != null) {
				IImplementsIdentifiers m = member as IImplementsIdentifiers;
				if (m != null) {
					if (m.ImplementsIdentifiers.Count == 0) {
						result.Append(" _");
						result.Append(Environment.NewLine);
						result.Append("\t\tImplements ");
					}	else {
						result.Append(", ");
					}
					
					if (fullClassBaseName != null) {
						if (fullClassBaseName.Length > 0) {
							result.Append(fullClassBaseName);
							result.Append(".");
						}
					}
					
					IMethod method = member as IMethod;
					if (method != null) {
						result.Append(method.DisplayName);
					}	else {
						result.Append(member.Name);
					}
				}
			}
			
			return result.ToString();
		}

		/// <summary>
		/// A method of an interface is written as its header only, with UseForInterfaceDeclaration
		/// set, and the saved Conversions value is restored afterwards. Any other method gets the
		/// header, the body at double indent, and End Sub or End Function.
		/// </summary>
		public override string ConvertToMethod(IMethod method, string methodBody, string indentText) {
			StringBuilder result = new StringBuilder();
			
			if (method != null) {
				if (method.Parent is IInterface) {
					Conversions saveCon = this.Conversions;
					this.Conversions |= Conversions.UseForInterfaceDeclaration;
					
					result.Append(indentText);
					result.Append(Convert(method));
					
					this.Conversions = saveCon;
				} else {
					result.Append(indentText);
					result.Append(Convert(method));
					result.Append(Environment.NewLine);
					result.Append(indentText);
					result.Append(indentText);
					result.Append(methodBody);
					result.Append(Environment.NewLine);
					result.Append(indentText);
					// A null or System.Void return type closes the method with End Sub, matching
					// the Sub keyword chosen in the header.
					if (method.ReturnType == null || method.ReturnType.FullyQualifiedName == "System.Void") {
						result.Append("End Sub");
					}	else {
						result.Append("End Function");
					}
				}
			}
			
			return result.ToString();
		}

		/// <summary>
		/// Like ConvertToMethod, but it uses the given modifiers, can add an Implements clause, and
		/// leaves out the body line when the body is null or empty.
		/// </summary>
		public override string ConvertToMethod(IMethod method, MemberModifiers modifiers, string methodBody, string indentText, string fullClassBaseNameImplementation) {
			StringBuilder result = new StringBuilder();
			
			if (method != null) {
				result.Append(indentText);
				result.Append(Convert(method, modifiers, method.Parameters));
				
				if (fullClassBaseNameImplementation != null) {
					if (fullClassBaseNameImplementation.Length > 0) {
						result.Append(ConvertMethodImplements(method, fullClassBaseNameImplementation));
					}
				}
				
				result.Append(Environment.NewLine);
				
				if (methodBody != null) {
					if (methodBody.Length > 0) {
						result.Append(indentText);
						result.Append(indentText);
						result.Append(methodBody);
						result.Append(Environment.NewLine);
					}
				}
				
				result.Append(indentText);

				if (method.ReturnType == null || method.ReturnType.FullyQualifiedName == "System.Void") {
					result.Append("End Sub");
				}	else {
					result.Append("End Function");
				}
			}
			
			return result.ToString();
		}

		/// <summary>
		/// Writes the header with the given modifiers and an optional Implements clause, then Get
		/// and Set blocks as the accessors allow. Empty bodies leave the accessor with only its
		/// opening and End lines. The Set parameter falls back to "System.Object" when the property
		/// has no type.
		/// </summary>
		public override string ConvertToProperty(IProperty property, MemberModifiers modifiers, string getBody, string setBody, string indentText, string fullClassBaseNameImplementation) {
			StringBuilder result = new StringBuilder();
			
			if (property != null) {
				result.Append(indentText);
				result.Append(Convert(property, modifiers));
				
				if (fullClassBaseNameImplementation != null) {
					if (fullClassBaseNameImplementation.Length > 0) {
						result.Append(ConvertMethodImplements(property, fullClassBaseNameImplementation));
					}
				}

				result.Append(Environment.NewLine);
				
				if (property.CanGet) {
					result.Append(indentText);
					result.Append("Get");
					result.Append(Environment.NewLine);
					if (getBody != null) {
						if (getBody.Length > 0) {
							result.Append(indentText);
							result.Append(indentText);
							result.Append(getBody);
							result.Append(Environment.NewLine);
						}
					}
					result.Append(indentText);
					result.Append("End Get");
					result.Append(Environment.NewLine);
				}
				
				if (property.CanSet) {
					result.Append(indentText);
					result.Append("Set(ByVal Value As ");
					if (property.ReturnType != null) {
						result.Append(Convert(property.ReturnType, property.Unit));
					} else {
						result.Append("System.Object");
					}
					result.Append(")");
					result.Append(Environment.NewLine);
					if (setBody != null) {
						if (setBody.Length > 0) {
							result.Append(indentText);
							result.Append(indentText);
							result.Append(setBody);
							result.Append(Environment.NewLine);
						}
					}
					result.Append(indentText);
					result.Append("End Set");
					result.Append(Environment.NewLine);
				}
				
				result.Append(indentText);
				result.Append("End Property");
			}
			
			return result.ToString();
		}

		/// <summary>
		/// Always returns an empty string.
		/// </summary>
		public override string ConvertToIndexer(IIndexer indexer, MemberModifiers modifiers, string getBody, string setBody, string indentText) {
			return String.Empty;
		}

		/// <summary>
		/// Writes an event declaration with the given modifiers, followed by an Implements clause
		/// when a non-empty base name is given.
		/// </summary>
		public override string ConvertToEvent(IEvent ev, MemberModifiers modifiers, string fullClassBaseNameImplementation) {
			StringBuilder result = new StringBuilder();

			if (ev != null) {
				result.Append(Convert(ev, modifiers, ev.Parameters));
				if (fullClassBaseNameImplementation != null) {
					if (fullClassBaseNameImplementation.Length > 0) {
						result.Append(ConvertMethodImplements(ev, fullClassBaseNameImplementation));
					}
				}
			}
			
			return result.ToString();
		}

		/// <summary>
		/// Produces a #Region block only when both the caption and the content are non-empty.
		/// Otherwise the result is an empty string.
		/// </summary>
		public override string ConvertToRegionWithContent(string regionCaption, string regionContent) {
			StringBuilder result = new StringBuilder();

			if (regionContent != null) {
				if (regionCaption != null) {
					if (regionContent.Length > 0) {
						if (regionCaption.Length > 0) {
							result.Append("#Region ");
							result.Append("\"");
							result.Append(regionCaption);
							result.Append("\"");
							result.Append(Environment.NewLine);
							result.Append(regionContent);
							result.Append(Environment.NewLine);
							result.Append("#End Region");
						}
					}
				}
			}
			
			return result.ToString();
		}

		/// <summary>
		/// Builds a call of the form "Name(a, b)" that passes each parameter's own name as its
		/// argument.
		/// </summary>
		public override string ConvertToMethodInvoke(IMethod method, bool includeEndOfStatement) {
			StringBuilder result = new StringBuilder();
			
			if (method != null) {
				result.Append(method.Name);
				result.Append("(");
				
				ParameterCollection parameters = method.Parameters;
				int count = parameters.Count;
				for (int i = 0; i < count; i++) {
					IParameter param = parameters[i];
					result.Append(param.Name);
					
					if (i != count - 1) {
						result.Append(", ");
					}
				}
				
				result.Append(")");
			}
			
			return result.ToString();
		}

		/// <summary>
		/// Starts with the imports text. An empty newNamespace adds only a newline and the type.
		/// Any other value wraps the type in a Namespace block.
		/// </summary>
		public override string ConvertToType(string imports, string namespaceImports, string newNamespace, string type) {
			StringBuilder result = new StringBuilder(imports);
			
			if (newNamespace != null) {
				if (newNamespace.Length == 0) {
					result.Append(Environment.NewLine);
					result.Append(type);
					return result.ToString();
				}
			}
			
			result.Append(Environment.NewLine);
			result.Append("Namespace ");
			result.Append(newNamespace);
			result.Append(Environment.NewLine);
			result.Append(type);
			result.Append(Environment.NewLine);
			result.Append("End Namespace");
			result.Append(Environment.NewLine);
			
			return result.ToString();
		}

		/// <summary>
		/// Pairs with ConvertToEndNamespaceDeclaration, which closes the block opened here.
		/// </summary>
		public override string ConvertToStartNamespaceDeclaration(string newNamespace) {
			StringBuilder result = new StringBuilder();
			result.Append("Namespace ");
			result.Append(newNamespace);
			result.Append(Environment.NewLine);
			return result.ToString();
		}

		public override string ConvertToEndNamespaceDeclaration() {
			StringBuilder result = new StringBuilder();
			result.Append(Environment.NewLine);
			result.Append("End Namespace");
			result.Append(Environment.NewLine);
			return result.ToString();
		}

		#endregion
		
		/// <summary>
		/// Returns a label for the five access values. A combined flag value matches no case and
		/// gives an empty string.
		/// </summary>
		public override string GetModifierString(MemberModifiers modifier) {
			switch(modifier) {
				case MemberModifiers.Public:
					return "&Public";
				case MemberModifiers.Protected:
					return "Pr&otected";
				case MemberModifiers.Internal:
					return "&Friend";
				case MemberModifiers.ProtectedInternal:
					return "Pro&tected Friend";
				case MemberModifiers.Private:
					return "Pri&vate";
				default:
					return String.Empty;
			}
		}
		
		public override string GetConstructorName(IMethod method) {
			return constructorName;
		}

		/// <summary>
		/// VB statements end at the line break, so no terminator text is needed.
		/// </summary>
		public override string GetEndOfStatement() {
			return String.Empty;
		}

		/// <summary>
		/// Builds attribute text with an optional target prefix and an argument list. With no
		/// existing sections it opens a new "&lt;...&gt; _" line; otherwise it returns the
		/// attribute followed by ", _" to continue an existing section. For example, Assembly,
		/// "CLSCompliant" and {"True"} give "&lt;Assembly: CLSCompliant(True)&gt; _" plus a
		/// newline.
		/// </summary>
		public override string ConvertToAttribute(AttributeTargets targets, string attributeTypeName, string[] arguments, AttributeSectionCollection existingAttributeSections) {
			string args = String.Empty;
			if (arguments != null) {
				if (arguments.Length > 0) {
					args = "(" + String.Join(", ", arguments) + ")";
				}
			}

			string fullName = String.Empty;
			string appender = GetTargetsAppender(targets);
			if (appender != null) {
				if (appender.Length > 0) {
					fullName = appender + " " + attributeTypeName + args;
				} else {
					fullName = attributeTypeName + args;
				}
			} else {
				fullName = attributeTypeName + args;
			}
			
			if (existingAttributeSections == null || existingAttributeSections.Count == 0) {
				fullName = "<" + fullName + "> _" + Environment.NewLine;
			} else {
				fullName = fullName + ", _" + Environment.NewLine;
			}

			return fullName;
		}

		/// <summary>
		/// Returns the VB keyword for a CLR full name, or null when the name is not in the table.
		/// </summary>
		public override string ConvertToPartType(string fullTypeName) {
			return primitives[fullTypeName] as string;
		}

		#endregion
		#endregion
		#region Methods

		/// <summary>
		/// Only the exact Assembly or Module values give a prefix. Every other value, including
		/// combinations, gives an empty string.
		/// </summary>
		private static string GetTargetsAppender(AttributeTargets targets) {
			switch (targets) {
				case AttributeTargets.Assembly:
					return "Assembly:";
				case AttributeTargets.Module:
					return "Module:";
				default:
					return String.Empty;
			}
		}

		/// <summary>
		/// Compares without regard to case against the VB keywords in column 1, so "integer"
		/// returns true. The type conversion uses this to leave primitive keywords unwrapped.
		/// </summary>
		private static bool IsSpecialKeyword(string name) {
			if (name != null) {
				for (int i = 0, count = primitiveTypes.GetLength(0); i < count; i++) {
					if (String.Compare(name, primitiveTypes[i, 1], StringComparison.OrdinalIgnoreCase) == 0) {
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Each word carries its own trailing space, so the result can be appended directly before
		/// the next keyword.
		/// </summary>
		private static string GetVirtualModifierAppender(IMember member) {
			StringBuilder result = new StringBuilder();

			if (member != null) {
				if (member.IsStatic && !(member.Parent is IModule)) {
					result.Append("Shared ");
				}

				if (member.IsVirtual) {
					result.Append("Overridable ");
				}

				if (member.IsAbstract) {
					result.Append("MustOverride ");
				}

				if (member.IsOverride) {
					result.Append("Overrides ");
				}

				if (member.IsOverloads) {
					result.Append("Overloads ");
				}

				if (member.IsNew) {
					result.Append("Shadows ");
				}
			}

			return result.ToString();
		}

		/// <summary>
		/// Builds a method header. Under HasOptionFour and without HasOptionThirtyTwo, modifiers
		/// are written after Default is dropped, and Static is also dropped for module members.
		/// Each flag is cleared with ^= only after its presence is checked, so the XOR always
		/// removes it.
		/// </summary>
		private string Convert(IMethod m, MemberModifiers modifiers, ParameterCollection parameters) {
			StringBuilder result = new StringBuilder();

			if (m != null) {
				if (HasOptionFour()) {
					if (!HasOptionThirtyTwo()) {
						if ((modifiers & MemberModifiers.Default) == MemberModifiers.Default) {
							modifiers ^= MemberModifiers.Default;
						}

						if ((modifiers & MemberModifiers.Static) == MemberModifiers.Static) {
							if (m.Parent is IModule) {
								modifiers ^= MemberModifiers.Static;
							}
						}

						result.Append(ConvertModifiers(modifiers));
					}
				}

				if (result.Length > 0) {
					if (result[result.Length - 1] != ' ') {
						result.Append(' ');
					}
				}

				// A null or void return type selects Sub and suppresses the As clause further
				// down. Any other return type selects Function.
				if (m.ReturnType == null || m.ReturnType.FullyQualifiedName == "System.Void") {
					result.Append("Sub ");
				} else {
					result.Append("Function ");
				}

				string name = m.DisplayName;
				// All three constructor spellings become "New". Otherwise a keyword name is
				// wrapped, except on constructors or when it already reads "New" (compared without
				// regard to case).
				if (m.Name == "ctor" || m.Name == "cctor" || m.Name == "#ctor") {
					name = "New";
				} else if (m.Unit != null) {
					if (m.Unit.IsKeyword(name)) {
						if (!m.IsConstructor) {
							if (String.Compare(name, "New", StringComparison.OrdinalIgnoreCase) != 0) {
								name = String.Format(CultureInfo.InvariantCulture, AttributeFormat, name);
							}
						}
					}
				}
				result.Append(name);

				result.Append(Convert(m.TypeParameters));

				result.Append('(');
				if (parameters != null) {
					int count = parameters.Count;
					for (int i = 0; i < count; i++) {
						result.Append(Convert(parameters[i]));
						if (i + 1 < count) {
							result.Append(", ");
						}
					}
				}
				result.Append(")");

				if (m.ReturnType != null) {
					if (m.ReturnType.FullyQualifiedName != "System.Void") {
						result.Append(" As ");
						result.Append(Convert(m.ReturnType, m.Unit));
					}
				}

				if (HasOptionThirtyTwo()) {
					result.Append(Environment.NewLine);
				}
			}

			return result.ToString();
		}

		/// <summary>
		/// Builds a property header: modifiers, any ReadOnly or WriteOnly, "Property", the name,
		/// the parameters, the type and an optional initializer from source. A non-abstract
		/// property is ReadOnly without a setter and WriteOnly without a getter. An abstract
		/// property with a getter is marked ReadOnly even when it also has a setter.
		/// </summary>
		private string Convert(IProperty property, MemberModifiers modifiers) {
			StringBuilder result = new StringBuilder();

			if (property != null) {
				if (HasOptionFour()) {
					if (!HasOptionThirtyTwo()) {
						result.Append(ConvertModifiers(modifiers));
					}
				}

				if (result.Length > 0) {
					if (result[result.Length - 1] != ' ') {
						result.Append(' ');
					}
				}

				if (!property.IsAbstract) {
					if (!property.CanSet) {
						result.Append("ReadOnly");
					} else if (!property.CanGet) {
						result.Append("WriteOnly");
					}
				} else if (property.CanGet) {
					result.Append("ReadOnly");
				} else if (property.CanSet) {
					result.Append("WriteOnly");
				}

				if (result.Length > 0) {
					if (result[result.Length - 1] != ' ') {
						result.Append(' ');
					}
				}

				result.Append("Property ");

				string name = HasOptionTwo() ? property.FullyQualifiedName : property.Name;
				if (property.Unit != null) {
					if (property.Unit.IsKeyword(name)) {
						name = String.Format(CultureInfo.InvariantCulture, AttributeFormat, name);
					}
				}
				result.Append(name);

				// Declaration parameters, such as an indexed property's, follow the name in
				// parentheses, and only when there is at least one.
				if (property.DeclarationParameters != null) {
					if (property.DeclarationParameters.Count > 0) {
						result.Append('(');
						for (int i = 0; i < property.DeclarationParameters.Count; i++) {
							result.Append(Convert(property.DeclarationParameters[i]));
							if (i + 1 < property.DeclarationParameters.Count) {
								result.Append(", ");
							}
						}
						result.Append(")");
					}
				}

				if (property.ReturnType != null) {
					result.Append(" As ");
					result.Append(Convert(property.ReturnType, property.Unit));
				}

				if (property.InitExpression != null) {
					result.Append(" = ");

					string contentText = String.Empty;
					FileUtilityService.GetProjectItemContent(property.ProjectFile, out contentText);

					string str = contentText.Substring(property.InitExpression.Region.StartOffset,
						property.Region.EndOffset - property.InitExpression.Region.StartOffset);

					result.Append(str);
				}

				if (HasOptionThirtyTwo()) {
					result.Append(Environment.NewLine);
				}
			}

			return result.ToString();
		}

		/// <summary>
		/// Renders an indexer as its modifiers, the parameters in square brackets, and an As type
		/// when present.
		/// </summary>
		private string Convert(IIndexer indx, MemberModifiers modifiers, ParameterCollection parameters) {
			StringBuilder result = new StringBuilder();

			if (indx != null) {
				if (HasOptionFour()) {
					if (!HasOptionThirtyTwo()) {
						result.Append(ConvertModifiers(modifiers));
					}
				}

				if (result.Length > 0) {
					if (result[result.Length - 1] != ' ') {
						result.Append(' ');
					}
				}

				result.Append('[');
				if (parameters != null) {
					int count = parameters.Count;
					for (int i = 0; i < count; i++) {
						result.Append(Convert(parameters[i]));
						if (i + 1 < count) {
							result.Append(", ");
						}
					}
				}
				result.Append("]");

				if (indx.ReturnType != null) {
					result.Append(" As ");
					result.Append(Convert(indx.ReturnType, indx.Unit));
				}
			}

			return result.ToString();
		}

		/// <summary>
		/// Builds "Event Name(params) As Type". The parentheses appear only when there are
		/// parameters, and the As clause only when the event has a return type.
		/// </summary>
		private string Convert(IEvent e, MemberModifiers modifiers, ParameterCollection parameters) {
			StringBuilder result = new StringBuilder();

			if (e != null) {
				if (HasOptionFour()) {
					if (!HasOptionThirtyTwo()) {
						result.Append(ConvertModifiers(modifiers));
					}
				}

				if (result.Length > 0) {
					if (result[result.Length - 1] != ' ') {
						result.Append(' ');
					}
				}

				result.Append("Event ");

				string name = HasOptionTwo() ? e.FullyQualifiedName : e.Name;
				if (e.Unit != null) {
					if (e.Unit.IsKeyword(name)) {
						name = String.Format(CultureInfo.InvariantCulture, AttributeFormat, name);
					}
				}
				result.Append(name);

				if (parameters != null) {
					if (parameters.Count > 0) {
						result.Append('(');
						for (int i = 0; i < parameters.Count; i++) {
							result.Append(Convert(parameters[i]));
							if (i + 1 < parameters.Count) {
								result.Append(", ");
							}
						}
						result.Append(')');
					}
				}

				if (e.ReturnType != null) {
					result.Append(" As ");
					result.Append(Convert(e.ReturnType, e.Unit));
				}

				if (HasOptionThirtyTwo()) {
					result.Append(Environment.NewLine);
				}
			}

			return result.ToString();
		}

		#endregion
	}
}
