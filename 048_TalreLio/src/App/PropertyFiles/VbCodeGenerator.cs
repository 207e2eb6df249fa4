namespace App.PropertyFiles
{
	using System;
	using System.Globalization;
	using System.Text;
	using System.Collections;

	using TalreLio.CodeObjectModel.Reflection;
	using TalreLio.Core.Services;

	/// <summary>
	/// This class converts anything you pass in a VB.NET string
	/// representation.
	/// It is used for refactorings and code generation.
	/// </summary>
	internal sealed class VbCodeGenerator : CodeGeneratorBase
	{
		private const string ConstructorName = "new";

		/// <summary>
		/// A set of VB.NET keywords, in a two-dimensional array.
		/// Index 0 is the full class name, and index 1 is the keyword.
		/// </summary>
		private static string[,] protectedKeywords;

		/// <summary>
		/// A table from CLR type names to VB.NET keywords.
		/// </summary>
		private static Hashtable typeMappingTable;

		#region Static Constructor

		/// <summary>
		/// Initializes the static class members.
		/// </summary>
		static VbCodeGenerator()
		{
			// initialize the reserved keyword array
			protectedKeywords = new string[17, 2] {
			                                    	{"System.String", "String"},
			                                    	{"System.Single", "Single"},
			                                    	{"System.Int16", "Short"},
			                                    	{"System.Void", "Void"},
			                                    	{"System.Object", "Object"},
			                                    	{"System.Int64", "Long"},
			                                    	{"System.Int32", "Integer"},
			                                    	{"System.Double", "Double"},
			                                    	{"System.Char", "Char"},
			                                    	{"System.Boolean", "Boolean"},
			                                    	{"System.Byte", "Byte"},
			                                    	{"System.Decimal", "Decimal"},
			                                    	{"System.DateTime", "Date"},
			                                    	{"System.SByte", "SByte"},
			                                    	{"System.UInt16", "UShort"},
			                                    	{"System.UInt32", "UInteger"},
			                                    	{"System.UInt64", "ULong"}};

			// initialize the type mapper table
			typeMappingTable = new Hashtable();

			// Hashtable.Add throws on a repeated key, so each CLR name in the keyword array must
			// appear only once. A duplicate would make the static constructor fail, and every
			// later use of this type would then throw TypeInitializationException.
			for (int i = 0; i < protectedKeywords.GetLength(0); i ++) {
				typeMappingTable.Add(protectedKeywords[i, 0], protectedKeywords[i, 1]);
			}
		}

		#endregion // Static Constructor

		/// <summary>
		/// A caption that should appear as the caption for the refactoring action to
		/// make a method shared.
		/// </summary>
		public override string UseStaticMethodMessage
		{
			// The "&" marks the keyboard mnemonic of the caption.
			get { return "&Make method Shared"; }
		}

		#region Convert (namespace, imports)
		/// <summary>
		/// Converts an <see cref="TalreLio.CodeObjectModel.Reflection.IUsing"/> object to a string
		/// representation.
		/// </summary>
		/// <param name="us">An <see cref="TalreLio.CodeObjectModel.Reflection.IUsing"/> implementation.</param>
		/// <returns>A string representation of the parameter.</returns>
		public override string Convert(IUsing us)
		{
			StringBuilder sb = new StringBuilder();
			if (us != null) {

				// convert the imports
				UsingMemberCollection col = us.Usings;
				for (int i = 0, len = col.Count; i < len; i ++) {
					IUsingMember member = col[i];

					// Each import goes on its own line, as "Imports Namespace".
					sb.Append("Imports ")
						.Append(member.FullyQualifiedName)
						.Append(Environment.NewLine);
				}

				// convert the aliases (index 0 is the parsers' empty alias for the enclosing namespace)
				UsingMemberListDictionary dict = us.Aliases;
				for (int i = 1, len = dict.Count; i < len; i ++) {
					IUsingMember member = dict[i];

					sb.Append("Imports ")
						.Append(member.Key)
						.Append(" = ")
						.Append(member.FullyQualifiedName)
						.Append(Environment.NewLine);
				}
			}
			return sb.ToString();
		}
		#endregion // Convert

		#region Convert (MemberModifiers)
		/// <summary>
		/// Converts a <see cref="TalreLio.CodeObjectModel.Reflection.MemberModifiers"/> to the VB.NET
		/// representation of its access modifier.
		/// </summary>
		/// <param name="modifiers">The modifiers holding the access modifier.</param>
		/// <returns>A VB.NET specific string representing the access modifier.</returns>
		public string GetAccessModifierText(MemberModifiers modifiers)
		{
			StringBuilder sb = new StringBuilder();
			if (IsValidLanguageMember()) {
				// Public is tested first, so it wins over any other access flag that is also set.
				// Protected|Internal is tested before Internal and Protected alone, so the
				// combination yields "Protected Friend" and not just "Friend".
				if ((modifiers & MemberModifiers.Public) ==
					MemberModifiers.Public) {
					sb.Append("Public");
				} else if ((modifiers & MemberModifiers.Private) ==
										MemberModifiers.Private) {
					sb.Append("Private");
				} else if ((modifiers & (MemberModifiers.Protected | MemberModifiers.Internal)) ==
										(MemberModifiers.Protected | MemberModifiers.Internal)) {
					sb.Append("Protected Friend");
				} else if ((modifiers & MemberModifiers.Internal) ==
										MemberModifiers.Internal) {
					sb.Append("Friend");
				} else if ((modifiers & MemberModifiers.Protected) ==
										MemberModifiers.Protected) {
					sb.Append("Protected");
				}
				// A trailing space is always added when IsValidLanguageMember holds, even if no
				// access flag matched. Otherwise the method returns an empty string.
				sb.Append(' ');
			}
			return sb.ToString();
		}

		/// <summary>
		/// Converts a <see cref="MemberModifiers"/> object to an appropriate string
		/// in VB.NET representation.
		/// </summary>
		/// <param name="modifier">The <see cref="MemberModifiers"/> object to convert.</param>
		/// <returns>A string representation as VB.NET.</returns>
		public override string ConvertModifiers(MemberModifiers modifier)
		{
			StringBuilder sb = new StringBuilder();
			// The trailing space from the access text is trimmed because every later keyword
			// carries its own leading space. For example Public|Static|Readonly gives "Public
			// Shared ReadOnly".
			sb.Append(GetAccessModifierText(modifier).TrimEnd());

			// Static together with Const is written as "Const" alone, because VB constants are
			// implicitly shared and do not take "Shared".
			if ((modifier & (MemberModifiers.Static | MemberModifiers.Const)) ==
				(MemberModifiers.Static | MemberModifiers.Const)) {
				sb.Append(" Const");
			} else if ((modifier & MemberModifiers.Static) == MemberModifiers.Static) {
				sb.Append(" Shared");
			}

			if ((modifier & MemberModifiers.ReadOnly) == MemberModifiers.ReadOnly) {
				sb.Append(" ReadOnly");
			}

			if ((modifier & MemberModifiers.Sealed) == MemberModifiers.Sealed) {
				sb.Append(" NotInheritable");
			}

			if ((modifier & MemberModifiers.Abstract) == MemberModifiers.Abstract) {
				sb.Append(" MustInherit");
			}

			if ((modifier & MemberModifiers.Virtual) == MemberModifiers.Virtual) {
				sb.Append(" Overridable");
			}

			if ((modifier & MemberModifiers.Override) == MemberModifiers.Override) {
				sb.Append(" Overrides");
			}

			if ((modifier & MemberModifiers.Overloads) == MemberModifiers.Overloads) {
				sb.Append(" Overloads");
			}

			if ((modifier & MemberModifiers.New)  == MemberModifiers.New) {
				sb.Append(" Shadows");
			}

			if ((modifier & MemberModifiers.Partial)  == MemberModifiers.Partial) {
				sb.Append(" Partial");
			}
			
			if ((modifier & MemberModifiers.WriteOnly)  == MemberModifiers.WriteOnly) {
				sb.Append(" WriteOnly");
			}

			if ((modifier & MemberModifiers.NotOverridable)  == MemberModifiers.NotOverridable) {
				sb.Append(" NotOverridable");
			}

			if ((modifier & MemberModifiers.WithEvents)  == MemberModifiers.WithEvents) {
				sb.Append(" WithEvents");
			}

			if ((modifier & MemberModifiers.Default)  == MemberModifiers.Default) {
				sb.Append(" Default");
			}
			
			if ((modifier & MemberModifiers.Async) == MemberModifiers.Async)
			{
				sb.Append(" Async");
			}

			// The final trim covers the case where no access keyword was written, so the result
			// never ends with a space.
			return sb.ToString().TrimEnd();
		}
		#endregion // Convert (MemberModifiers)

		#region Convert (IClassInterface)
		/// <summary>
		/// Converts an <see cref="TalreLio.CodeObjectModel.Reflection.IClassInterface"/> object to a string
		/// representation.
		/// </summary>
		/// <param name="c">An <see cref="TalreLio.CodeObjectModel.Reflection.IClassInterface"/> implementation.</param>
		/// <returns>A string representation of the parameter.</returns>
		public override string Convert(IClassInterface c)
		{
			StringBuilder sb = new StringBuilder();
			if (c != null) {
				// append the class modifiers
				sb.Append(GetAccessModifierText(c.Modifiers));

				if (ShowModifiers) {
					// convert the sealed/abstract modifiers
					if (c.IsSealed) {
						sb.Append("NotInheritable ");
					} else if (c.IsAbstract) {
						sb.Append("MustInherit ");
					}
				}

				switch (c.ClassType) {
				case ClassType.Class:
					sb.Append("Class");
					break;
				case ClassType.Struct:
					sb.Append("Structure");
					break;
				case ClassType.Interface:
					sb.Append("Interface");
					break;
				}
				sb.Append(' ');

				// append the type name
				if (UseFullyQualifiedNames) {
					sb.Append(c.FullyQualifiedName);
				} else {
					sb.Append(c.Name);
				}

				// get the base types
				if (ShowInheritanceList) {
					ICompilationUnit unit = null;
					// The inheritance list is written only when some declaration of the type
					// belongs to a VB project. That declaration's unit is then used to resolve the
					// base type names.
					for (int i = 0, len = c.TypeDeclarations.Count; i < len; i ++) {
						ITypeDeclaration declaration = c.TypeDeclarations[i];
						if (declaration != null && declaration.Unit != null && declaration.Unit.Project != null &&
							declaration.Unit.Project.Language == ProjectLanguage.VisualBasic) {
							unit = declaration.Unit;
							break;
						}
					}
					if (unit != null) {
						if (c.BaseTypes.Count > 0) {
							// All base types are listed after a single "Inherits", separated by
							// commas.
							sb.Append(" Inherits ");
							for (int i = 0; i < c.BaseTypes.Count; i ++) {
								sb.Append(Convert(c.BaseTypes[i], unit));
								if ((i + 1) < c.BaseTypes.Count) {
									sb.Append(", ");
								}
							}
						}
					}
				}
			}
			return sb.ToString();
		}
		#endregion // Convert (IClassInterface)

		#region Convert (IDelegate)
		/// <summary>
		/// Converts an <see cref="TalreLio.CodeObjectModel.Reflection.IDelegate"/> object to a string
		/// representation.
		/// </summary>
		/// <param name="d">An <see cref="TalreLio.CodeObjectModel.Reflection.IDelegate"/> implementation.</param>
		/// <returns>A string representation of the parameter.</returns>
		public override string Convert(IDelegate d)
		{
			StringBuilder sb = new StringBuilder();
			if (d != null) {
				// append the class modifiers
				sb.Append(GetAccessModifierText(d.Modifiers));

				if (ShowModifiers) {
					// convert the sealed/abstract modifiers
					if (d.IsSealed) {
						sb.Append("NotInheritable ");
					} else if (d.IsAbstract) {
						sb.Append("MustInherit ");
					}
				}

				// append the delegate keyword
				sb.Append("Delegate");
				sb.Append(' ');

				// append the delegate name
				if (UseFullyQualifiedNames) {
					sb.Append(d.FullyQualifiedName);
				} else {
					sb.Append(d.Name);
				}

				sb.Append('(');
				// Without an invoke method the delegate gets an empty parameter list and no "As"
				// clause.
				if (d.InvokeMethod != null) {
					for (int i = 0; i < d.InvokeMethod.Parameters.Count; i ++) {
						sb.Append(Convert(d.InvokeMethod.Parameters[i]));
						if ((i + 1) < d.InvokeMethod.Parameters.Count) {
							sb.Append(", ");
						}
					}
				}
				sb.Append(')');

				if (d.InvokeMethod != null) {
					sb.Append(" As ");
					// The return type is resolved against the unit of the delegate's first
					// declaration.
					sb.Append(Convert(d.InvokeMethod.ReturnType, d.TypeDeclarations.FirstDeclaration.Unit));
				}
			}
			return sb.ToString();
		}
		#endregion // Convert (IDelegate)

		#region Convert (IEnum)
		/// <summary>
		/// Converts an <see cref="TalreLio.CodeObjectModel.Reflection.IEnum"/> object to a string
		/// representation.
		/// </summary>
		/// <param name="en">An <see cref="TalreLio.CodeObjectModel.Reflection.IEnum"/> implementation.</param>
		/// <returns>A string representation of the parameter.</returns>
		public override string Convert(IEnum en)
		{
			StringBuilder sb = new StringBuilder();
			if (en != null) {
				// append the class modifiers
				sb.Append(GetAccessModifierText(en.Modifiers));

				if (ShowModifiers) {
					// convert the sealed/abstract modifiers
					if (en.IsSealed) {
						sb.Append("NotInheritable ");
					} else if (en.IsAbstract) {
						sb.Append("MustInherit ");
					}
				}

				sb.Append("Enum");
				sb.Append(' ');

				// append the enum name
				if (UseFullyQualifiedNames) {
					sb.Append(en.FullyQualifiedName);
				} else {
					sb.Append(en.Name);
				}
			}
			return sb.ToString();
		}
		#endregion // Convert (IEnum)

		#region Convert (IField)
		/// <summary>
		/// Converts an <see cref="TalreLio.CodeObjectModel.Reflection.IField"/> object to a string
		/// representation.
		/// </summary>
		/// <param name="field">An <see cref="TalreLio.CodeObjectModel.Reflection.IField"/> implementation.</param>
		/// <returns>A string representation of the parameter.</returns>
		public override string Convert(IField field)
		{
			StringBuilder sb = new StringBuilder();
			if (field != null) {
				// append the method modifiers
				sb.Append(GetAccessModifierText(field.Modifiers));

				if (ShowModifiers) {
					// convert the const/shared/virtual/etc modifiers
					if (field.IsStatic && field.IsLiteral) {
						// Const implies Shared in VB, so a static literal gets only "Const".
						sb.Append("Const ");
					} else if (field.IsStatic && !(field.Parent is IModule)) {
						sb.Append("Shared ");
					}
					if ((field.Modifiers & MemberModifiers.WithEvents) == MemberModifiers.WithEvents) {
						sb.Append("WithEvents ");
					}
				}

				// append the field name
				if (UseFullyQualifiedNames) {
					sb.Append(field.FullyQualifiedName);
				} else {
					sb.Append(field.Name);
				}

				// append the return type
				if (field.ReturnType != null) {
					sb.Append(" As ");
					sb.Append(Convert(field.ReturnType, field.Unit));
				}

				// append the field initialization expression
				if (field.InitExpression != null) {
					sb.Append(" = ");
					string textContent = String.Empty;
					FileUtilityService.GetProjectItemContent(field.ProjectFile, out textContent);
					// The initializer text is cut straight from the source file, from the start of
					// the initializer to the end of the field. With the initializer starting at
					// offset 40 and the field ending at 52, 12 characters are copied. Both offsets
					// must lie within the file text, or Substring throws.
					string initialisation = textContent.Substring(field.InitExpression.Region.StartOffset,
					                                               field.Region.EndOffset - field.InitExpression.Region.StartOffset);
					
					sb.Append(initialisation);
				}
			}
			return sb.ToString();
		}
		#endregion // Convert (IField)

		#region Convert (IConstant)
		/// <summary>
		/// Converts an <see cref="TalreLio.CodeObjectModel.Reflection.IConstant"/> object to a string
		/// representation.
		/// </summary>
		/// <param name="constant">An <see cref="TalreLio.CodeObjectModel.Reflection.IConstant"/> implementation.</param>
		/// <returns>A string representation of the parameter.</returns>
		public override string Convert(IConstant constant)
		{
			return Convert(constant, null);
		}

		/// <summary>
		/// Converts an <see cref="TalreLio.CodeObjectModel.Reflection.IConstant"/> object to a string
		/// representation.
		/// </summary>
		/// <param name="constant">An <see cref="TalreLio.CodeObjectModel.Reflection.IConstant"/> implementation.</param>
		/// <param name="literal">An <see cref="TalreLio.CodeObjectModel.Reflection.ILiteral"/> implementation
		/// that has the initialization expression for the constant.</param>
		/// <returns>A string representation of the parameter.</returns>
		public override string Convert(IConstant constant, ILiteral literal)
		{
			StringBuilder sb = new StringBuilder();
			if (constant != null) {
				// append the method modifiers
				sb.Append(GetAccessModifierText(constant.Modifiers));

				if (ShowModifiers) {
					// convert the const/shared/virtual/etc modifiers
					if (constant.IsStatic && constant.IsLiteral) {
						sb.Append("Const ");
					} else if (constant.IsStatic && !(constant.Parent is IModule)) {
						sb.Append("Shared ");
					}
				}

				// append the const name
				if (UseFullyQualifiedNames) {
					sb.Append(constant.FullyQualifiedName);
				} else {
					sb.Append(constant.Name);
				}

				// append the return type
				if (constant.ReturnType != null) {
					sb.Append(" As ");
					sb.Append(Convert(constant.ReturnType, constant.Unit));
				}

				if (literal != null) {
					sb.Append(" = ");
					sb.Append(literal.Value);
				}
			}
			return sb.ToString();
		}
		#endregion // Convert (IConstant)

		#region Convert (ILocalConstant)
		/// <summary>
		/// Converts an <see cref="TalreLio.CodeObjectModel.Reflection.ILocalConstant"/> object to a string
		/// representation.
		/// </summary>
		/// <param name="constant">An <see cref="TalreLio.CodeObjectModel.Reflection.ILocalConstant"/> implementation.</param>
		/// <returns>A string representation of the parameter.</returns>
		public override string Convert(ILocalConstant constant)
		{
			StringBuilder sb = new StringBuilder();
			if (constant != null) {
				// append the method modifiers
				sb.Append("Const ");

				string name = constant.Name;
				if (constant.Parent != null && constant.Parent.Unit != null) {
					if (constant.Parent.Unit.IsKeyword(name)) {
						// A local constant whose name is a keyword is written in brackets, for
						// example "[Error]".
						name = String.Format(CultureInfo.InvariantCulture, "[{0}]", name);
					}
				}

				sb.Append(name);

				// append the return type
				if (constant.ReturnType != null) {
					sb.Append(" As ");
					sb.Append(Convert(constant.ReturnType, constant.Parent.Unit));
				}

				// append the field initialization expression
				if (constant.InitExpression != null) {
					sb.Append(" = ");
					string textContent = String.Empty;
					FileUtilityService.GetProjectItemContent(constant.Parent.ProjectFile, out textContent);
					// The initializer text is taken from the parent's source file between the
					// initializer start and the constant's end offset. The offsets must fall
					// within that file's text.
					string initialisation = textContent.Substring(constant.InitExpression.Region.StartOffset,
					                                              constant.Region.EndOffset - constant.InitExpression.Region.StartOffset);
					
					sb.Append(initialisation);
				}
			}
			return sb.ToString();
		}
		#endregion // Convert (ILocalConstant)

		#region Convert (IVariable)
		/// <summary>
		/// Converts an <see cref="TalreLio.CodeObjectModel.Reflection.IVariable"/> object to a string
		/// representation.
		/// </summary>
		/// <param name="var">An <see cref="TalreLio.CodeObjectModel.Reflection.IVariable"/> implementation.</param>
		/// <returns>A string representation of the parameter.</returns>
		public override string Convert(IVariable var)
		{
			StringBuilder sb = new StringBuilder();
			if (var != null) {
				sb.Append("Dim ");
				string name = var.Name;
				if (var.Parent != null && var.Parent.Unit != null) {
					if (var.Parent.Unit.IsKeyword(name)) {
						name = String.Format(CultureInfo.InvariantCulture, "[{0}]", name);
					}
				}

				sb.Append(name);
				if (var.ReturnType != null) {
					// The "As" clause is written only when the type has a fully qualified name.
					// Otherwise the variable is declared without a type.
					if (var.ReturnType.FullyQualifiedName != null) {
						sb.Append(" As ");
						sb.Append(Convert(var.ReturnType, var.Parent.Unit));
					}
				}

				// append the field initialization expression
				if (var.InitExpression != null) {
					sb.Append(" = ");
					string textContent = String.Empty;
					FileUtilityService.GetProjectItemContent(var.Parent.ProjectFile, out textContent);
					string initialisation = textContent.Substring(var.InitExpression.Region.StartOffset,
					                                              var.Region.EndOffset - var.InitExpression.Region.StartOffset);
					
					sb.Append(initialisation);
				}
			}
			return sb.ToString();
		}
		#endregion // Convert (IVariable)

		#region Convert (IProperty)
		/// <summary>
		/// Converts an <see cref="TalreLio.CodeObjectModel.Reflection.IProperty"/> object to a string
		/// representation.
		/// </summary>
		/// <param name="property">An <see cref="TalreLio.CodeObjectModel.Reflection.IProperty"/> implementation.</param>
		/// <returns>A string representation of the parameter.</returns>
		public override string Convert(IProperty property)
		{
			if (property != null) {
				return Convert(property, property.Modifiers);
			}
			return String.Empty;
		}
		#endregion // Convert (IProperty)

		#region Convert (IEvent)
		/// <summary>
		/// Converts an <see cref="TalreLio.CodeObjectModel.Reflection.IEvent"/> object to a string
		/// representation.
		/// </summary>
		/// <param name="e">An <see cref="TalreLio.CodeObjectModel.Reflection.IEvent"/> implementation.</param>
		/// <returns>A string representation of the parameter.</returns>
		public override string Convert(IEvent e)
		{
			if (e != null) {
				return Convert(e, e.Parameters);
			}
			return String.Empty;
		}
		#endregion // Convert (IEvent)

		#region Convert (IIndexer)
		/// <summary>
		/// Converts an <see cref="TalreLio.CodeObjectModel.Reflection.IIndexer"/> object to a string
		/// representation.
		/// </summary>
		/// <param name="indx">An <see cref="TalreLio.CodeObjectModel.Reflection.IIndexer"/> implementation.</param>
		/// <returns>A string representation of the parameter.</returns>
		public override string Convert(IIndexer indx)
		{
			if (indx != null) {
				return Convert(indx, indx.Parameters);
			}
			return String.Empty;
		}
		#endregion // Convert (IIndexer)

		#region Convert (IMethod)
		/// <summary>
		/// Converts an <see cref="TalreLio.CodeObjectModel.Reflection.IMethod"/> object to a string
		/// representation.
		/// </summary>
		/// <param name="m">An <see cref="TalreLio.CodeObjectModel.Reflection.IMethod"/> implementation.</param>
		/// <returns>A string representation of the parameter.</returns>
		public override string Convert(IMethod m)
		{
			if (m != null) {
				return Convert(m, m.Parameters);
			}
			return String.Empty;
		}
		#endregion // Convert (IMethod)

		#region Convert (IEnumMember)
		/// <summary>
		/// Converts an <see cref="TalreLio.CodeObjectModel.Reflection.IEnumMember"/> object to a string
		/// representation.
		/// </summary>
		/// <param name="em">An <see cref="TalreLio.CodeObjectModel.Reflection.IEnumMember"/> implementation.</param>
		/// <returns>A string representation of the parameter.</returns>
		public override string Convert(IEnumMember em)
		{
			StringBuilder sb = new StringBuilder();
			if (em != null) {
				sb.Append(em.Name);
			}
			return sb.ToString();
		}
		#endregion // Convert (IEnumMember)

		#region Convert (IReturnType)
		/// <summary>
		/// Converts an <see cref="TalreLio.CodeObjectModel.Reflection.IReturnType"/> object to a string
		/// representation.
		/// </summary>
		/// <param name="returnType">An <see cref="TalreLio.CodeObjectModel.Reflection.IReturnType"/> implementation.</param>
		/// <param name="unit">An <see cref="TalreLio.CodeObjectModel.Reflection.ICompilationUnit"/> to use for namespace resolution.</param>
		/// <returns>A string representation of the parameter.</returns>
		public override string Convert(IReturnType returnType, ICompilationUnit unit)
		{
			// A missing return type is written as "System.Object", so declarations still get a
			// type clause.
			if (returnType == null) return "System.Object";

			// convert the parent type
			StringBuilder sb = new StringBuilder();
			// The enclosing type is converted first and joined with a dot, so a nested type comes
			// out as "Outer.Inner".
			if (returnType.ParentReturnType != null) {
				sb.Append(Convert(returnType.ParentReturnType, unit));
				if (sb.Length > 0) { sb.Append('.'); }
			}

			// convert the current type
			IdentifierCollection identifiers = returnType.DeclarationIdentifiers;
			int identifiersCount = identifiers.Count;

			// With no declaration identifiers, the return type's FullyQualifiedName goes through
			// the same mapping, escaping, resolution and arity stripping as each identifier above.
			if (identifiersCount>0)
			{
				// grab the the declaration identifiers
                for (int i = 0; i < identifiersCount; i++)
				{
					// grab the indentifier
					IIdentifier indentifier = identifiers[i];
                    string Id;
                    Id = indentifier.Name;

                    if (Id != null && Id.Length != 0)
                    {
                        //get protection keyword if applicable
                        if (typeMappingTable[Id] != null)
                        {
                            sb.Append(typeMappingTable[Id].ToString());
                        }
                        else
                        {

                            // if the compilation unit is present, check for keyword conflicts
                            if (unit != null && unit.IsKeyword(Id))
                            {
                                // Type keywords such as "Integer", and "Global", stay unbracketed
                                // because VB accepts them as type names. Bracketing them would
                                // change their meaning, since "[Integer]" names a user type.
                                if (!IsProtectedKeyword(Id) && !String.Equals(Id, "Global", StringComparison.OrdinalIgnoreCase))
                                {
                                    // Any other keyword is escaped with brackets, so "Error"
                                    // becomes "[Error]".
                                    Id = string.Format(CultureInfo.InvariantCulture, "[{0}]", Id);
                                }
                            }

                            // if just using a compiler then try resolving the type fully
                            if (UseCompilerResolvedNames)
                            {

                                // try resolve the name
                                if (Id.IndexOf(".") > 0)
                                {
                                    IParserService service = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
                                    if (unit != null)
                                    {
                                        if (unit.TypesTable != null && unit.TypesTable.Count > 0 && unit.ProjectFile != null)
                                        {
                                            // The first type declared in the compilation unit is
                                            // the context for resolving the name. An empty
                                            // TypesTable or a missing ProjectFile leaves the name
                                            // unresolved.
                                            IType otherType = service.ResolveTypeByName((IType)unit.TypesTable[0], unit.ProjectFile, Id);
                                            if (otherType != null)
                                            {
                                                Id = otherType.ShortName;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        IType type = service.ResolveTypeByName(unit != null && unit.Project != null ? unit.Project.Name : null, Id);
                                        if (type != null)
                                        {
                                            Id = type.ShortName;
                                        }
                                    }
                                }
                            }

                            //remove parameter numbers like `2 that have been scraped by parser service  (only for c# types)
                            int Tickpos = Id.IndexOf('`');
                            if (Tickpos >= 0)
                            {
                                Id = Id.Substring(0, Tickpos);
                            }

                            //add processed identifier
                            sb.Append(Id);
                        }
                            
                            // append the . separator
                            if (i < identifiersCount - 1)
                            {
                                sb.Append(".");
                            }
                        }
                    }


                }
            else 
            {
                //if no declaration identifiers were added, use supplied Fully qualified name
                if (typeMappingTable[returnType.FullyQualifiedName]!=null)
                {
                    sb.Append(typeMappingTable[returnType.FullyQualifiedName].ToString());
                    
                }
                else
                {
                    string FullQualified;
                    FullQualified = returnType.FullyQualifiedName;

                    // if the compilation unit is present, check for keyword conflicts
                    if (unit != null && unit.IsKeyword(FullQualified))
                    {

                        
                        if (!IsProtectedKeyword(FullQualified))
                        {
                            FullQualified = string.Format(CultureInfo.InvariantCulture, "[{0}]", FullQualified);
                        }
                    }

                    // if just using a compiler then try resolving the type fully
                    if (UseCompilerResolvedNames)
                    {

                        // try resolve the name
                        if (FullQualified.IndexOf(".") > 0)
                        {
                            IParserService service = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
                            if (unit != null)
                            {
                                if (unit.TypesTable != null && unit.TypesTable.Count > 0 && unit.ProjectFile != null)
                                {
                                    IType otherType = service.ResolveTypeByName((IType)unit.TypesTable[0], unit.ProjectFile, FullQualified);
                                    if (otherType != null)
                                    {
                                        FullQualified = otherType.ShortName;
                                    }
                                }
                            }
                            else
                            {
                                IType type = service.ResolveTypeByName(unit != null && unit.Project != null ? unit.Project.Name : null, FullQualified);
                                if (type != null)
                                {
                                    FullQualified = type.ShortName;
                                }
                            }
                        }
                    }

                    //remove parameter numbers like `2 that have been scraped by parser service  (only for c# types)
                    int Tickpos = FullQualified.IndexOf('`');
                    if (Tickpos >= 0)
                    {
                        FullQualified = FullQualified.Substring(0, Tickpos);
                    }

                    //add processed identifier
                    sb.Append(FullQualified);
                }
            }

            ReturnTypeCollection generics = returnType.GenericArguments;
            if (generics != null)
            {
                if (generics.Count > 0)
                {
                    // Type arguments are converted recursively with the same unit, for example
                    // "(Of String, Integer)". They come before any array suffix.
                    sb.Append("(Of ");
                    for (int i = 0, len = generics.Count; i < len; i++)
                    {
                        if (i>0)
                        {sb.Append(", "); }
                        sb.Append(Convert(generics[i], unit));
                    }
                    sb.Append(")");
                }
            }



			// Each array rank adds one pair of parentheses with one comma fewer than its dimension
			// count. A one-dimensional array gives "()", a three-dimensional one gives "(,,)".
			// GetArrayDimensions must hold at least ArrayCount entries.
			for (int x = 0; x < returnType.ArrayCount; x ++) {
				sb.Append('(');
				for (int y = 1; y < returnType.GetArrayDimensions()[x]; y ++) {
					sb.Append(',');
				}
				sb.Append(')');
			}

            // The nullable marker comes last, after generics and array suffixes.
            if (returnType.IsNullable)
            {
                sb.Append('?');
            }

			// return the full type string
			return sb.ToString();
		}
		#endregion // Convert (IReturnType)

		#region Convert (IParameter)
		/// <summary>
		/// Converts an <see cref="TalreLio.CodeObjectModel.Reflection.IParameter"/> object to a VB.NET string
		/// representation.
		/// </summary>
		/// <param name="param">An <see cref="TalreLio.CodeObjectModel.Reflection.IParameter"/> implementation.</param>
		/// <returns>A VB.NET string representation of the parameter.</returns>
		public override string Convert(IParameter param)
		{
			StringBuilder sb = new StringBuilder();
			if (param != null) {
				// With parameter names hidden, only the type is written, with no passing mode or
				// name.
				if (ShowParameterNames) {
					// append tha optional flag if required
					if (param.IsOptional && !param.IsParams) {
						sb.Append("Optional ");
					}

					// append the passing modifiers
					if (param.IsRef) {
						sb.Append("ByRef ");
					} else if (param.IsParams) {
						// ParamArray parameters must be passed ByVal in VB, so both keywords are
						// written together.
						sb.Append("ByVal ParamArray ");
					} else {
						sb.Append("ByVal ");
					}

					// append the parameter name
					string name = param.Name;
					if (param.Parent != null && param.Parent.Unit != null) {
						if (param.Parent.Unit.IsKeyword(name)) {
							name = String.Format(CultureInfo.InvariantCulture, "[{0}]", name);
						}
					}
					sb.Append(name);
					sb.Append(" As ");
				}

				// append the type reference for the parameter
				sb.Append(Convert(param.ReturnType, (param.Parent != null ? param.Parent.Unit : null)));

				if ((param.IsOptional) || (param.IsParams)) {
					// A default value is written only when its source region is known. Its text is
					// read from the parent's project file for that region.
					if (param.InitExpression != null && param.InitExpression.Region != null) {
                        sb.Append(" = ");
                        string initialisation = FileUtilityService.GetProjectItemIDERegionContent(param.Parent.ProjectFile, param.InitExpression.Region);
						sb.Append(initialisation);
					}
				}
			}
			return sb.ToString();
		}
		#endregion // Convert (IParameter)

		#region Convert (IParameterCollection)
		/// <summary>
		/// Converts a collection of <see cref="TalreLio.CodeObjectModel.Reflection.IParameter"/> objects to
		/// a VB.NET string representation.
		/// </summary>
		/// <param name="parameters">A <see cref="TalreLio.CodeObjectModel.Reflection.ParameterCollection"/>.</param>
		/// <returns>A string representation of the parameter.</returns>
		public override string Convert(ParameterCollection parameters)
		{
			StringBuilder sb = new StringBuilder();
			if (parameters != null) {
				for (int i = 0, len = parameters.Count; i < len; i ++) {
					sb.Append(Convert(parameters[i]));
					if ((i + 1) < len) {
						sb.Append(", ");
					}
				}
			}
			return sb.ToString();
		}
		#endregion // Convert (IParameterCollection)

		#region Convert (IMethod, ParameterCollection)
		/// <summary>
		/// Converts an <see cref="TalreLio.CodeObjectModel.Reflection.IMethod"/> to a string
		/// representation.
		/// </summary>
		/// <param name="m">An <see cref="TalreLio.CodeObjectModel.Reflection.IMethod"/>.</param>
		/// <param name="parameters">A collection of parameters (can be different from the always returned method IParameters).</param>
		/// <returns>A string representation of the parameter.</returns>
		public override string Convert(IMethod m, ParameterCollection parameters)
		{
			if (m != null) {
				return Convert(m, ((IDecoration)m).Modifiers, parameters);
			}
			return String.Empty;
		}
		#endregion // Convert (IMethod, ParameterCollection)

		#region Convert (IIndexer, ParameterCollection)
		/// <summary>
		/// Converts an <see cref="TalreLio.CodeObjectModel.Reflection.IIndexer"/> to a string
		/// representation.
		/// </summary>
		/// <param name="indx">An <see cref="TalreLio.CodeObjectModel.Reflection.IIndexer"/>.</param>
		/// <param name="parameters">A collection of parameters (can be different from the always returned method IParameters).</param>
		/// <returns>A string representation of the parameter.</returns>
		public override string Convert(IIndexer indx, ParameterCollection parameters)
		{
			if (indx != null) {
				return Convert(indx, ((IDecoration)indx).Modifiers, parameters);
			}
			return String.Empty;
		}
		#endregion // Convert (IIndexer, ParameterCollection)

		#region Convert (IEvent, ParameterCollection)
		/// <summary>
		/// Converts an <see cref="TalreLio.CodeObjectModel.Reflection.IEvent"/> to a string
		/// representation.
		/// </summary>
		/// <param name="e">An <see cref="TalreLio.CodeObjectModel.Reflection.IEvent"/>.</param>
		/// <param name="parameters">A collection of parameters (can be different from the always returned method IParameters).</param>
		/// <returns>A string representation of the parameter.</returns>
		public override string Convert(IEvent e, ParameterCollection parameters)
		{
			if (e != null) {
				return Convert(e, ((IDecoration)e).Modifiers, parameters);
			}
			return String.Empty;
		}
		#endregion // Convert (IEvent, ParameterCollection)

		#region ConvertToParameter
		/// <summary>
		/// Converts an <see cref="TalreLio.CodeObjectModel.Reflection.ILocalVariable"/> object to a
		/// method parameter string representation.
		/// </summary>
		/// <param name="var">An <see cref="TalreLio.CodeObjectModel.Reflection.ILocalVariable"/> implementation.</param>
		/// <param name="isOptional">Used to pass the optional value or not.</param>
		/// <param name="defaultValue">A string value pertaining to the default value.</param>
		/// <param name="newName">A string value for the name of the variable (null if to be left as is).</param>
		/// <returns>A VB.NET string representation of the method's parameter.</returns>
		public override string ConvertToParameter(ILocalVariable var, bool isOptional, string defaultValue, string newName)
		{
			StringBuilder sb = new StringBuilder();
			// The parameter is always passed ByVal. The default value is written only when
			// isOptional is set, and its text is used as given.
			if (var != null) {
				// append the optional notation
				if (isOptional) {
					sb.Append("Optional ");
				}

				// append the var type
				sb.Append("ByVal ");

				// append the name
				if (newName != null) {
					sb.Append(newName);
				} else {
					sb.Append(var.Name);
				}
				sb.Append(" As ");

				// append the type of the parameter
				sb.Append(Convert(var.ReturnType, var.Parent.Unit));

				// assign the default value if its optional
				if (isOptional) {
					sb.Append(" = ");
					sb.Append(defaultValue);
				}
			}
			return sb.ToString();
		}
		#endregion

		#region ConvertFieldToProperty
		/// <summary>
		/// Converts an <see cref="TalreLio.CodeObjectModel.Reflection.IField"/> to a <see cref="TalreLio.CodeObjectModel.Reflection.IProperty"/>
		/// </summary>
		/// <param name="newFieldName">Another field name to reference in the get and set pieces.</param>
		/// <param name="field">An <see cref="TalreLio.CodeObjectModel.Reflection.IField"/> implementation.</param>
		/// <param name="property">An <see cref="TalreLio.CodeObjectModel.Reflection.IProperty"/> implementation.</param>
		/// <param name="indentText">Additional spacing text that will be used for each new line.</param>
		/// <returns>A VB.NET string representation of the property.</returns>
		public override string ConvertFieldToProperty(string newFieldName, IField field, IProperty property, string indentText)
		{
			StringBuilder sb = new StringBuilder();
			if (property != null) {
				sb.Append(indentText);

				// append the method modifiers
				sb.Append(GetAccessModifierText(property.Modifiers));

				// convert the const/shared/virtual/etc modifiers
				if (ShowModifiers) {
					sb.Append(Decorate(property));
				}

				// put a space between the modifiers, and the string
				if (sb.Length > 0) {
					if (sb[sb.Length - 1] != ' ') {
						sb.Append(' ');
					}
				}

				// A property without a setter is marked ReadOnly and gets only the Get block
				// below.
				if (property.CanSet == false) {
					sb.Append("ReadOnly ");
				}

				// append the method name
				sb.Append("Property ");
				sb.Append(property.Name);

				// append the return type
				if (property.ReturnType != null) {
					sb.Append(" As ");
					sb.Append(Convert(property.ReturnType, property.Unit));
				}

				// add end of line here
				sb.Append(Environment.NewLine);

				// add the get block
				sb.Append(indentText);
				// The property line is indented once, Get/Set lines twice and their bodies three
				// times, each level a repeat of indentText.
				sb.Append(indentText);
				sb.Append("Get");
				sb.Append(Environment.NewLine);

				sb.Append(indentText);
				sb.Append(indentText);
				sb.Append(indentText);
				sb.Append("Return ");

				// format the field name
				if (newFieldName != null) {
					sb.Append(newFieldName);
				}

				sb.Append(Environment.NewLine);

				sb.Append(indentText);
				sb.Append(indentText);
				sb.Append("End Get");
				sb.Append(Environment.NewLine);

				// add the set block if necessary
				if (property.CanSet) {
					sb.Append(indentText);
					sb.Append(indentText);
					sb.Append("Set(ByVal Value As ");
					// Without a field, the Set parameter is written with an empty type, as
					// "Set(ByVal Value As )".
					if (field != null) {
						sb.Append(Convert(field.ReturnType, field.Unit));
					}
					sb.Append(")");
					sb.Append(Environment.NewLine);

					sb.Append(indentText);
					sb.Append(indentText);
					sb.Append(indentText);

					// format the field name
					if (newFieldName != null) {
						sb.Append(newFieldName);
					}

					sb.Append(" = Value");
					sb.Append(Environment.NewLine);

					sb.Append(indentText);
					sb.Append(indentText);
					sb.Append("End Set");
					sb.Append(Environment.NewLine);
				}

				sb.Append(indentText);
				sb.Append("End Property");
			}
			return sb.ToString();
		}
		#endregion // ConvertFieldToProperty

		#region ConvertMethodToProperty
		/// <summary>
		/// Converts an <see cref="TalreLio.CodeObjectModel.Reflection.IMethod"/> (a method that getting something or setting something)
		/// to a <see cref="TalreLio.CodeObjectModel.Reflection.IProperty"/>
		/// </summary>
		/// <param name="method">That method being converted.</param>
		/// <param name="property">An <see cref="TalreLio.CodeObjectModel.Reflection.IProperty"/> implementation.</param>
		/// <param name="indentText">Additional spacing text that will be used for each new line.</param>
		/// <returns>A VB.NET string representation of the property.</returns>
		public override string ConvertMethodToProperty(IMethod method, IProperty property, string indentText)
		{
			StringBuilder sb = new StringBuilder();
			if (property != null) {
				// Interface members get no indentation or modifiers and no Get/Set body, only the
				// declaration line.
				if (method.InterfaceContent == false) {
					sb.Append(indentText);
					// append the method modifiers
					sb.Append(GetAccessModifierText(property.Modifiers));

					// convert the const/shared/virtual/etc modifiers
					if (ShowModifiers) {
						sb.Append(Decorate(property));
					}

					// put a space between the modifiers, and the string
					if (sb.Length > 0) {
						if (sb[sb.Length - 1] != ' ') {
							sb.Append(' ');
						}
					}
				}

				// ReadOnly wins when the property can neither get nor set.
				if (property.CanSet == false) {
					sb.Append("ReadOnly ");
				} else if (property.CanGet == false) {
					sb.Append("WriteOnly ");
				}

				// append the property name
				sb.Append("Property ");
				sb.Append(property.Name);

				// append the return type
				if (property.ReturnType != null) {
					sb.Append(" As ");
					sb.Append(Convert(property.ReturnType, property.Unit));
				}

				// add the main body
				if (method.InterfaceContent == false) {
					sb.Append(Environment.NewLine);
					// add the get block
					if (property.CanGet) {
						sb.Append(indentText);
						sb.Append("Get");
						sb.Append(Environment.NewLine);

						sb.Append(indentText);
						sb.Append(indentText);
						// "{0}" and "{1}" are placeholders that are filled later with
						// String.Format. The getter body is {0}. The setter body is {1} when a
						// getter exists, and {0} when the property is write-only.
						sb.Append("{0}");
						sb.Append(Environment.NewLine);

						sb.Append(indentText);
						sb.Append("End Get");
						sb.Append(Environment.NewLine);
					}

					// add the set block
					if (property.CanSet) {
						sb.Append(indentText);
						sb.Append("Set(ByVal Value As ");
						// The setter's value type comes from the original method's first
						// parameter, then from the property type, and finally defaults to
						// System.Object.
						if (method != null && method.Parameters.Count > 0) {
							sb.Append(Convert(method.Parameters[0].ReturnType, method.Unit));
						} else if (property.ReturnType != null) {
							sb.Append(Convert(property.ReturnType, property.Unit));
						} else {
							sb.Append("System.Object");
						}
						sb.Append(")");
						sb.Append(Environment.NewLine);

						sb.Append(indentText);
						sb.Append(indentText);
						if (property.CanGet) {
							sb.Append("{1}");
						} else {
							sb.Append("{0}");
						}
						sb.Append(Environment.NewLine);

						sb.Append(indentText);
						sb.Append("End Set");
						sb.Append(Environment.NewLine);
					}

					sb.Append(indentText);
					sb.Append("End Property");
				}
			}
			return sb.ToString();
		}
		#endregion // ConvertMethodToProperty

		#region ConvertToComment
		/// <summary>
		/// Converts the comment delimiter.
		/// </summary>
		/// <returns>The VB.NET style comment.</returns>
		public override string ConvertToComment()
		{
			// A VB comment starts with a single apostrophe.
			return "'";
		}
		#endregion ConvertToComment

		#region ConvertToReturn
		/// <summary>
		/// Converts the return keyword.
		/// </summary>
		/// <returns>The VB.NET version of the return keyword.</returns>
		public override string ConvertToReturn()
		{
			return "Return";
		}
		#endregion ConvertToReturn

		#region Convert (ClassBaseCollection typeParameters)
		/// <summary>
		/// Converts the <see cref="TalreLio.CodeObjectModel.Reflection.ClassBaseCollection"/> to a string within a
		/// type parameters block ((Of here)).
		/// </summary>
		/// <param name="typeParameters">The type parameters.</param>
		/// <returns>A string representation, like "(Of T)" of the type parameters.</returns>
		public override string Convert(ClassBaseCollection typeParameters)
		{
			StringBuilder sb = new StringBuilder();
			if (typeParameters != null) {
				if (typeParameters.Count > 0) {
					// Type parameters are written by their display names, for example "(Of T, U)".
					// Nothing is written when the collection is null or empty.
					sb.Append("(Of ");
					for (int i = 0, len = typeParameters.Count; i < len; i ++) {
						sb.Append(typeParameters[i].DisplayName);
						if (i < (len - 1)) {
							sb.Append(", ");
						}
					}
					sb.Append(")");
				}
			}
			return sb.ToString();
		}
		#endregion // Convert (ClassBaseCollection typeParameters)

		#region Convert (IReturnTypeCollection)
		/// <summary>
		/// Converts a <see cref="TalreLio.CodeObjectModel.Reflection.ReturnTypeCollection"/> object to a string
		/// representation.
		/// </summary>
		/// <param name="c">A <see cref="TalreLio.CodeObjectModel.Reflection.ReturnTypeCollection"/>.</param>
		/// <returns>A string representation of the parameter.</returns>
		private string Convert(ReturnTypeCollection c)
		{
			StringBuilder sb = new StringBuilder();
			if (c != null) {
				if (c.Count > 0) {
					// No space follows "Of" here, and type names are written fully qualified, with
					// no keyword mapping.
					sb.Append("(Of");

					for (int i = 0, len = c.Count; i < len; i ++) {
						sb.Append(c[i].FullyQualifiedName);
						if (i < (len - 1)) {
							sb.Append(", ");
						}
					}

					sb.Append(")");
				}
			}
			return sb.ToString();
		}
		#endregion // Convert (IReturnTypeCollection)

		#region ConvertToInterface
		/// <summary>
		/// Converts an <see cref="TalreLio.CodeObjectModel.Reflection.IInterface"/> to VB.NET.
		/// </summary>
		/// <param name="namespaceDeclaration">A namespace declaration or null to default.</param>
		/// <param name="usings">A collection of usings that should be present in the interface.</param>
		/// <param name="members">A collection of members that should be in the interface.</param>
		/// <param name="interfaceName">The name of the interface.</param>
		/// <param name="typeParameters">The generic type parameters.</param>
		/// <returns>VB.NET source code, representing a declaration for the interface.</returns>
		public override string ConvertToInterface(INamespaceDeclaration namespaceDeclaration, UsingMemberListDictionary usings, MemberCollection members, string interfaceName, ClassBaseCollection typeParameters)
		{
			StringBuilder sb = new StringBuilder();
			int usingsCount = 0;
			if (usings != null) {
				usingsCount = usings.Count;
				for (int i = 0; i < usingsCount; i ++) {
					IUsingMember import = usings[i];
					sb.Append("Imports ");
					sb.Append(import.FullyQualifiedName);
					sb.Append(Environment.NewLine);
				}
			}
			// A blank line separates the imports from the rest only when at least one import was
			// written.
			if (usingsCount > 0) {
				sb.Append(Environment.NewLine);
			}

			// append the namespace if there is one
			IParserService parserService = (IParserService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(IParserService));

			bool hasNamespace = false;
			if (namespaceDeclaration != null) {
				// A namespace block is written when the namespace has a name and a source region,
				// or when it is neither the global namespace nor the project's root namespace.
				hasNamespace = (namespaceDeclaration.FullyQualifiedName.Length > 0 && namespaceDeclaration.Region != null) ||
					(!string.Equals(namespaceDeclaration.FullyQualifiedName, parserService.GlobalNamespace) &&
					!string.Equals(namespaceDeclaration.FullyQualifiedName, namespaceDeclaration.ProjectFile.Project.RootNamespace));

				if (hasNamespace) {
					sb.Append("Namespace ");

					string ns = namespaceDeclaration.FullyQualifiedName;

					//remove root namespace from within this namespaces if applicable
					string ProjectRootNS = namespaceDeclaration.ProjectFile.Project.RootNamespace;
					if (ProjectRootNS != null)
					{
						if ((ProjectRootNS.Length > 0) & (ns.Length > ProjectRootNS.Length))
						{
							// VB prepends the project's root namespace implicitly, so it is
							// removed from the front of the name. With root "App" and namespace
							// "App.Data", the block is written as "Namespace Data". The length
							// test keeps the Substring within range.
							if (ns.Substring(0, ProjectRootNS.Length + 1).EndsWith(ProjectRootNS + "."))
							{
								ns = ns.Substring(ProjectRootNS.Length + 1);
							}

						}
					}

					sb.Append(ns);

					sb.Append(Environment.NewLine);
				}
			}

			sb.Append(GetAccessModifierText(MemberModifiers.Public));
			sb.Append("Interface");
			sb.Append(' ');
			sb.Append(interfaceName);
			sb.Append(Convert(typeParameters));
			sb.Append(Environment.NewLine);

			// format the method/property convert specific for this object
			Conversions |= Conversions.UseForInterfaceDeclaration;

			// convert properties first
			if (members != null) {
				int membersCount = members.Count;
				int membersIndex = 0;

				IProperty property;
				// Members are written grouped by kind: all properties first, then methods, then
				// events, each group in collection order.
				for (membersIndex = 0; membersIndex < membersCount; membersIndex ++) {
					IMember member = members[membersIndex];
					property = member as IProperty;
					if (property != null) {
						sb.Append(Convert(property));

						// A line break follows each property except when it is the last member in
						// the collection.
						if ((membersIndex + 1) < membersCount) {
							sb.Append(Environment.NewLine);
						}
					}
				}

				membersIndex = 0;
				IMethod method;
				for (; membersIndex < membersCount; membersIndex ++) {
					IMember member = members[membersIndex];
					method = member as IMethod;
					if (method != null) {
						sb.Append(Convert(method));
					}
				}

				bool firstEvent = false;
				membersIndex = 0;
				for (; membersIndex < membersCount; membersIndex ++) {
					IMember member = members[membersIndex];
					IEvent e = member as IEvent;
					if (e != null) {
						// Only the first event is preceded by a blank line. The firstEvent flag
						// becomes true after the first event is written.
						if (!firstEvent) {
							sb.Append(Environment.NewLine);
						}
						sb.Append(Convert(e));
						firstEvent = true;
					}
				}
			}

			// clear conversion flag
			Conversions ^= Conversions.UseForInterfaceDeclaration;

			sb.Append("End Interface");
			sb.Append(Environment.NewLine);

			if (hasNamespace) {
				sb.Append("End Namespace");
				sb.Append(Environment.NewLine);
			}

			return sb.ToString();
		}
		#endregion ConvertToInterface

		#region ConvertTypeImplements
		/// <summary>
		/// Converts a <see cref="TalreLio.CodeObjectModel.Reflection.ITypeDeclaration"/> to the base interface/type
		/// implementation strings.
		/// </summary>
		/// <param name="currentTypeDeclaration">The current type declaration.</param>
		/// <param name="currentType">The current type, port of the type declaration.</param>
		/// <param name="fullClassBaseName">The full class base name and the full class base name appended
		/// with a suffix to match a specific class base name.</param>
		/// <param name="typeParameters">The type parameters.</param>
		/// <returns>A string representation of the type implementation.</returns>
		public override string ConvertTypeImplements(ITypeDeclaration currentTypeDeclaration, IClassInterface currentType, string fullClassBaseName, ClassBaseCollection typeParameters)
		{
			StringBuilder sb = new StringBuilder();
			if (currentTypeDeclaration != null && currentType != null) {
				bool caseSensitivity = currentTypeDeclaration.Unit.Project.CaseSensitive;

				// update the base interfaces
				IParserService service = (IParserService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(IParserService));
				// The base classes are refreshed before BaseInterfaces is counted, so the count
				// reflects the current source.
				service.UpdateBaseClasses(currentType, caseSensitivity);

				if (currentTypeDeclaration != null) {
					// The first implemented interface opens a new "Implements" line. Later ones
					// are appended to that clause after a comma.
					if (currentTypeDeclaration.BaseInterfaces.Count == 0) {
						sb.Append(Environment.NewLine);
						sb.Append("Implements ");
					} else {
						sb.Append(", ");
					}
				} else {
					sb.Append(", ");
				}

				sb.Append(fullClassBaseName);
				if (typeParameters != null) {
					sb.Append(Convert(typeParameters));
				}
			}
			return sb.ToString();
		}
		#endregion // ConvertTypeImplements

		#region ConvertMethodImplements
		/// <summary>
		/// Converts a <see cref="TalreLio.CodeObjectModel.Reflection.IMember"/> to the base interface/type
		/// implementation strings.
		/// </summary>
		/// <param name="member">The current member.</param>
		/// <param name="fullClassBaseName">The full class base name.</param>
		/// <returns>A string representation of the parameter inheritence.</returns>
		public override string ConvertMethodImplements(IMember member, string fullClassBaseName)
		{
			StringBuilder sb = new StringBuilder();
			if (member != null) {
				IImplementsIdentifiers implements = member as IImplementsIdentifiers;
				if (implements != null) {
					if (implements.ImplementsIdentifiers.Count == 0) {
						// " _" is the VB line continuation, which lets the Implements clause sit
						// on its own indented line under the member header. Later interfaces are
						// appended with a comma to the same clause.
						sb.Append(" _");
						sb.Append(Environment.NewLine);
						sb.Append("\t\tImplements ");
					} else {
						sb.Append(", ");
					}
					if (fullClassBaseName != null) {
						if (fullClassBaseName.Length > 0) {
							sb.Append(fullClassBaseName);
							sb.Append('.');
						}
					}

					IMethod method = member as IMethod;
					if (method != null) {
						sb.Append(method.DisplayName);
					} else {
						sb.Append(member.Name);
					}
				}
			}
			return sb.ToString();
		}
		#endregion // ConvertMethodImplements

		#region ConvertToMethod(IMethod, string, string)
		/// <summary>
		/// Converts a <see cref="TalreLio.CodeObjectModel.Reflection.IMethod"/> to a VB.NET
		/// method string without the method body.
		/// </summary>
		/// <remarks>
		/// The indent text is not tested against any language standard.  Tabs and spaces
		/// are acceptable.  This value will be used for each line of the method body.
		/// </remarks>
		/// <param name="method">An <see cref="TalreLio.CodeObjectModel.Reflection.IMethod"/> object to convert to a string representation.</param>
		/// <param name="methodBody">The method body.</param>
		/// <param name="indentText">A text value stating what indenting may be used.</param>
		/// <returns>A VB.NET string reprentation of the passed method.</returns>
		public override string ConvertToMethod(IMethod method, string methodBody, string indentText)
		{
			StringBuilder sb = new StringBuilder();
			if (method != null) {
				// Interface members get no body and no End line. The earlier Conversions value is
				// restored afterwards, so a caller's own CurrentInterface flag survives.
				if (method != null && method.Parent is IInterface) {
					Conversions oldConversions = Conversions;
					Conversions |= Conversions.UseForInterfaceDeclaration;

					sb.Append(indentText);
					sb.Append(Convert(method));

					Conversions = oldConversions;
				} else {
					sb.Append(indentText);
					sb.Append(Convert(method));
					sb.Append(Environment.NewLine);
					sb.Append(indentText);
					sb.Append(indentText);

					sb.Append(methodBody);
					sb.Append(Environment.NewLine);
					
					sb.Append(indentText);
					// The closing keyword must match the header: a void or missing return type is
					// written as Sub, anything else as Function.
					if (method.ReturnType == null || CaseInsensitiveEqual(method.ReturnType.FullyQualifiedName, "System.Void")) {
						sb.Append("End Sub");
					} else {
						sb.Append("End Function");
					}
				}
			}
			return sb.ToString();
		}
		#endregion // ConvertToMethod(IMethod, string, string)

		#region ConvertToMethod(IMethod, MemberModifiers, string, string, string)
		/// <summary>
		/// Converts a <see cref="TalreLio.CodeObjectModel.Reflection.IMethod"/> to a VB.NET
		/// method string.
		/// </summary>
		/// <remarks>
		/// The indent text is not tested against any language standard.  Tabs and spaces
		/// are acceptable.  This value will be used for each line of the method body.
		/// </remarks>
		/// <param name="method">An <see cref="TalreLio.CodeObjectModel.Reflection.IMethod"/> object to convert to a string representation.</param>
		/// <param name="modifiers">The modifiers to apply to the method.</param>
		/// <param name="methodBody">The method body.</param>
		/// <param name="indentText">A text value stating what indenting may be used.</param>
		/// <param name="fullClassBaseNameImplementation">The full base interface/class being implemented.</param>
		/// <returns>A VB.NET string reprentation of the passed method.</returns>
		public override string ConvertToMethod(IMethod method, MemberModifiers modifiers, string methodBody, string indentText, string fullClassBaseNameImplementation)
		{
			StringBuilder sb = new StringBuilder();
			if (method != null) {
				sb.Append(indentText);
				sb.Append(Convert(method, modifiers, method.Parameters));

				if (fullClassBaseNameImplementation != null) {
					if (fullClassBaseNameImplementation.Length > 0) {
						sb.Append(ConvertMethodImplements(method, fullClassBaseNameImplementation));
					}
				}
				sb.Append(Environment.NewLine);

				// A null or empty body adds no line, so the End line follows the header directly.
				if (methodBody != null) {
					if (methodBody.Length > 0) {
						sb.Append(indentText);
						sb.Append(indentText);
						sb.Append(methodBody);
						sb.Append(Environment.NewLine);
					}
				}

				sb.Append(indentText);
				// The closing keyword follows the same void test as the header written by Convert,
				// so the Sub/Function pair stays consistent.
				if (method.ReturnType == null || CaseInsensitiveEqual(method.ReturnType.FullyQualifiedName, "System.Void")) {
					sb.Append("End Sub");
				} else {
					sb.Append("End Function");
				}
			}
			return sb.ToString();
		}
		#endregion // ConvertToMethod(IMethod, MemberModifiers, string, string, string)

		#region ConvertToProperty(IProperty, MemberModifiers, string, string, string, string)
		/// <summary>
		/// Converts a <see cref="TalreLio.CodeObjectModel.Reflection.IProperty"/> to a VB.NET
		/// property string.
		/// </summary>
		/// <remarks>
		/// The indent text is not tested against any language standard.  Tabs and spaces
		/// are acceptable.  This value will be used for each line of the property body.
		/// </remarks>
		/// <param name="property">An <see cref="TalreLio.CodeObjectModel.Reflection.IProperty"/> object to convert to a string representation.</param>
		/// <param name="modifiers">The modifiers to apply to the method.</param>
		/// <param name="getBody">The get body method.</param>
		/// <param name="setBody">The set body method.</param>
		/// <param name="indentText">A text value stating what indenting may be used.</param>
		/// <param name="fullClassBaseNameImplementation">The full base interface/class being implemented.</param>
		/// <returns>A VB.NET string reprentation of the passed property.</returns>
		public override string ConvertToProperty(IProperty property, MemberModifiers modifiers, string getBody, string setBody, string indentText, string fullClassBaseNameImplementation)
		{
			StringBuilder sb = new StringBuilder();
			if (property != null) {
				sb.Append(indentText);
				sb.Append(Convert(property, modifiers));

				if (fullClassBaseNameImplementation != null) {
					if (fullClassBaseNameImplementation.Length > 0) {
						sb.Append(ConvertMethodImplements(property, fullClassBaseNameImplementation));
					}
				}
				sb.Append(Environment.NewLine);

				// add the get block
				if (property.CanGet) {
					sb.Append(indentText);
					sb.Append("Get");
					sb.Append(Environment.NewLine);

					// format the get block
					if (getBody != null) {
						if (getBody.Length > 0) {
							sb.Append(indentText);
							sb.Append(indentText);
							sb.Append(getBody);
							sb.Append(Environment.NewLine);
						}
					}

					sb.Append(indentText);
					sb.Append("End Get");
					sb.Append(Environment.NewLine);
				}

				// add the set block
				if (property.CanSet) {
					sb.Append(indentText);
					// The setter parameter is typed from the property's own return type, with
					// System.Object when none is known.
					sb.Append("Set(ByVal Value As ");
					if (property.ReturnType != null) {
						sb.Append(Convert(property.ReturnType, property.Unit));
					} else {
						sb.Append("System.Object");
					}
					sb.Append(")");
					sb.Append(Environment.NewLine);

					// Format the set block
					if (setBody != null) {
						if (setBody.Length > 0) {
							sb.Append(indentText);
							sb.Append(indentText);
							sb.Append(setBody);
							sb.Append(Environment.NewLine);
						}
					}

					sb.Append(indentText);
					sb.Append("End Set");
					sb.Append(Environment.NewLine);
				}

				sb.Append(indentText);
				sb.Append("End Property");
			}
			return sb.ToString();
		}
		#endregion // ConvertToProperty(IProperty, MemberModifiers, string, string, string, string)

		#region ConvertToIndexer(IIndexer, MemberModifiers, string, string, string)
		/// <summary>
		/// This method is not supported for the VB.NET language, since VB.NET does not support
		/// indexers.
		/// </summary>
		/// <param name="indexer">N/A.</param>
		/// <param name="modifiers">N/A.</param>
		/// <param name="getBody">N/A.</param>
		/// <param name="setBody">N/A.</param>
		/// <param name="indentText">N/A.</param>
		/// <returns><see cref="String.Empty"/>.</returns>
		public override string ConvertToIndexer(IIndexer indexer, MemberModifiers modifiers, string getBody, string setBody, string indentText)
		{
			return String.Empty;
		}
		#endregion // ConvertToIndexer(IIndexer, MemberModifiers, string, string, string)

		#region ConvertToEvent(IEvent, MemberModifiers, string, string, string)
		/// <summary>
		/// Converts an <see cref="TalreLio.CodeObjectModel.Reflection.IEvent"/> to its VB.NET counterpart.
		/// </summary>
		/// <param name="ev">An <see cref="TalreLio.CodeObjectModel.Reflection.IEvent"/> representing an event declaration.</param>
		/// <param name="modifiers">A <see cref="MemberModifiers"/> object representing the event modifiers to append
		/// to the event declaration.</param>
		/// <param name="fullClassBaseNameImplementation">A string with the full class base name for implementation
		/// purposes, if any.</param>
		/// <returns>A VB.NET string representation of the <see cref="TalreLio.CodeObjectModel.Reflection.IEvent"/>.</returns>
		public override string ConvertToEvent(IEvent ev, MemberModifiers modifiers, string fullClassBaseNameImplementation)
		{
			StringBuilder sb = new StringBuilder();
			if (ev != null) {
				sb.Append(Convert(ev, modifiers, ev.Parameters));

				if (fullClassBaseNameImplementation != null) {
					if (fullClassBaseNameImplementation.Length > 0) {
						sb.Append(ConvertMethodImplements(ev, fullClassBaseNameImplementation));
					}
				}
			}
			return sb.ToString();
		}
		#endregion // ConvertToEvent(IEvent, MemberModifiers, string, string, string)

		#region ConvertToRegionWithContent
		/// <summary>
		/// A method used to wrap a region around a block of content.
		/// </summary>
		/// <param name="regionCaption">A <see cref="String"/> that represents the caption for the region.</param>
		/// <param name="regionContent">The code with the contents to wrap in a region.</param>
		/// <returns>A string representation that is a region encapsulating the passed method contents.</returns>
		public override string ConvertToRegionWithContent(string regionCaption, string regionContent)
		{
			StringBuilder sb = new StringBuilder();
			// The region is produced only when both caption and content are non-empty. Otherwise
			// the result is empty.
			if (regionContent != null && regionCaption != null) {
				if (regionContent.Length > 0 && regionCaption.Length > 0) {
					sb.Append("#Region ");
					// The caption is quoted as VB's #Region directive requires. Quotes inside the
					// caption are not escaped.
					sb.Append("\"");
					sb.Append(regionCaption);
					sb.Append("\"");
					sb.Append(Environment.NewLine);

					sb.Append(regionContent);
					sb.Append(Environment.NewLine);

					sb.Append("#End Region");
				}
			}
			return sb.ToString();
		}
		#endregion // ConvertToRegionWithContent

		#region ConvertToMethodInvoke
		/// <summary>
		/// This method converts a method to a method invokation in the language specific
		/// construct.
		/// </summary>
		/// <param name="method">The method that this method will invoke.</param>
		/// <param name="includeEndOfStatement"><see langword="true"/> if the end of the statement should
		/// be included in the invokation string; otherwise <see langword="false"/>.</param>
		/// <returns>A string method invokation representation of the method, available in VB.NET.</returns>
		public override string ConvertToMethodInvoke(TalreLio.CodeObjectModel.Reflection.IMethod method, bool includeEndOfStatement)
		{
			StringBuilder sb = new StringBuilder();
			if (method != null) {
				// append the method name
				sb.Append(method.Name);
				sb.Append('(');

				// append the method parameters
				ParameterCollection parameters = method.Parameters;
				int parametersCount = parameters.Count;
				
				for (int i = 0; i < parametersCount; i ++) {
					IParameter param = parameters[i];
					// The call passes each parameter by its declared name, so the arguments must
					// be in scope at the call site.
					sb.Append(param.Name);
					
					if (i != (parametersCount - 1)) {
						sb.Append(", ");
					}
				}

				// append the method ending
				sb.Append(')');
			}

			// return the language construct
			return sb.ToString();
		}
		#endregion // ConvertToMethodInvoke

		#region ConvertToType
		/// <summary>
		/// Writes a namespace and class out as VB.NET code.
		/// </summary>
		/// <param name="imports">All imports to include in the file.</param>
		/// <param name="namespaceImports">Import statements to be added within the namespace block.  This will be
		/// disregarded if no namespace is to be generated.</param>
		/// <param name="newNamespace">The namespace, if any, to create.</param>
		/// <param name="type">The contents of the type, be it a class, interface, etc.</param>
		/// <returns>The VB.NET code generated by this method.</returns>
		public override string ConvertToType(string imports, string namespaceImports, string newNamespace, string type)
		{
			StringBuilder sb = new StringBuilder(imports);
			// Without a namespace, the type follows the imports directly. With one, it is wrapped
			// in a "Namespace ... End Namespace" block, and namespaceImports is not written in
			// either case.
			if (newNamespace == null || newNamespace.Length == 0) {
				sb.Append(Environment.NewLine);
				sb.Append(type);
			} else {
				sb.Append(Environment.NewLine);
				sb.Append("Namespace ");
				sb.Append(newNamespace);
				sb.Append(Environment.NewLine);
				sb.Append(type);
				sb.Append(Environment.NewLine);
				sb.Append("End Namespace");
				sb.Append(Environment.NewLine);
			}

			return sb.ToString();
		}
		#endregion // ConvertToType

		#region ConvertToStartNamespaceDeclaration
		/// <summary>
		/// This method generates the initiation of the namespace in VB.NET.
		/// </summary>
		/// <param name="newNamespace">The name of the new namespace.</param>
		/// <returns>A string value containing the VB.NET code to start a namespace block.</returns>
		public override string ConvertToStartNamespaceDeclaration(string newNamespace)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("Namespace ");
			sb.Append(newNamespace);
			sb.Append(Environment.NewLine);

			return sb.ToString();
		}
		#endregion // ConvertToStartNamespaceDeclaration

		#region ConvertToEndNamespaceDeclaration
		/// <summary>
		/// This method generates the ending of the namespace in VB.NET.
		/// </summary>
		/// <returns>A string value containing the VB.NET code to end a namespace block.</returns>
		public override string ConvertToEndNamespaceDeclaration()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(Environment.NewLine);
			sb.Append("End Namespace");
			sb.Append(Environment.NewLine);

			return sb.ToString();
		}
		#endregion // ConvertToEndNamespaceDeclaration

		#region GetModifierString
		/// <summary>
		/// Returns a generic string for the modifier that is in the
		/// parameter.
		/// </summary>
		/// <param name="modifier">An enum value of type TalreLio.CodeObjectModel.Reflection.MemberModifiers.</param>
		/// <returns>A string value that describes the attribute.</returns>
		public override string GetModifierString(MemberModifiers modifier)
		{
			// Only these exact flag values have captions. Any other combination, including extra
			// flags, yields an empty string. The "&" marks the keyboard mnemonic in the menu
			// caption.
			switch (modifier) {
				case MemberModifiers.Public:
					return "&Public";
				case MemberModifiers.Internal:
					return "&Friend";
				case MemberModifiers.Protected:
					return "Pr&otected";
				case MemberModifiers.Protected | MemberModifiers.Internal:
					return "Pro&tected Friend";
				case MemberModifiers.Private:
					return "Pri&vate";
				default:
					return String.Empty;
			}
		}
		#endregion // GetModifierString

		#region GetConstructorName
		/// <summary>
		/// Gets the VB.NET implmentation of the constructor name.  Typically,
		/// this is "new".
		/// </summary>
		/// <param name="method">The method to check with.</param>
		/// <returns>A <see cref="String"/> value containg "new".</returns>
		public override string GetConstructorName(IMethod method)
		{
			return VbCodeGenerator.ConstructorName;
		}
		#endregion // GetConstructorName

		#region GetEndOfStatement()
		/// <summary>
		/// Returns a string for the end of a statement.
		/// </summary>
		/// <returns>An empty string.</returns>
		public override string GetEndOfStatement()
		{
			// VB statements end at the line break, so no terminator is written.
			return String.Empty;
		}
		#endregion // GetEndOfStatement()

		/// <summary>
		/// Converts an attribute delcaration to a string representation.
		/// </summary>
		/// <param name="targets">The attribute target.</param>
		/// <param name="attributeTypeName">The attribute type name.</param>
		/// <param name="arguments">The arguments, if any, or <see langword="null"/> to indicate none.</param>
		/// <param name="existingAttributeSections">The attribute sections that already exist.</param>
		/// <returns>A string representation of the attribute declaration, with the given name.</returns>
		public override string ConvertToAttribute(AttributeTargets targets, string attributeTypeName, string[] arguments, AttributeSectionCollection existingAttributeSections)
		{
			string args = string.Empty;
			if (arguments != null) {
				if (arguments.Length > 0) {
					// Arguments are joined as given, with no quoting or escaping. An empty or null
					// array produces no parentheses.
					args = "(" + string.Join(", ", arguments) + ")";
				}
			}

			string att = string.Empty;
			string targetString = ConvertAttributeTarget(targets);
			if (targetString != null && targetString.Length > 0) {
				att = string.Concat(targetString, " ", attributeTypeName, args);
			} else {
				att = string.Concat(attributeTypeName, args);
			}

			if (existingAttributeSections == null || existingAttributeSections.Count == 0) {
				// The first attribute section opens with "<" and closes with "> _", so the
				// declaration can continue on the next line. With sections already present, the
				// text is appended as ", _" to an existing list. With Assembly target and
				// arguments "1" and "2", the result is "<Assembly: Foo(1, 2)> _".
				att = string.Concat("<", att, "> _", Environment.NewLine);
			} else {
				att = string.Concat(att, ", _", Environment.NewLine);
			}
			return att;
		}

		#region ConvertToPartType
		/// <summary>
		/// A method to convert known part types to their respective VB.NET representations.
		/// </summary>
		/// <param name="fullTypeName">The full type name.</param>
		/// <returns>The VB.NET keyword for the type, or <see langword="null"/>.</returns>
		public override string ConvertToPartType(string fullTypeName)
		{
			// A type name with no VB keyword mapping returns null.
			return typeMappingTable[fullTypeName] as string;
		}
		#endregion // ConvertToPartType

		#region Conversion Helper Methods
		/// <summary>
		/// Returns the code required in the AssemblyInfo.vb file for the given element type.
		/// </summary>
		/// <param name="c">The attribute target.</param>
		/// <returns>The target prefix, or an empty string if the target needs none.</returns>
		private static string ConvertAttributeTarget(AttributeTargets c)
		{
			switch (c) {
				case AttributeTargets.Assembly:
					return "Assembly:";
				case AttributeTargets.Module:
					return "Module:";
				// Every target except Assembly and Module gets no prefix, because VB attributes
				// apply to the following declaration by default.
				default:
					return string.Empty;
			}
		}

		/// <summary>
		/// A method to check if a keyword is a protected VB.NET
		/// keyword.
		/// </summary>
		/// <param name="keyword">The keyword to check.</param>
		/// <returns><see langword="true"/> if the keyword is a protected keyword; otherwise
		/// <see langword="false"/>.</returns>
		private static bool IsProtectedKeyword(string keyword)
		{
			if (keyword != null) {
				for (int i = 0, len = protectedKeywords.GetLength(0); i < len; i ++) {
					// The comparison is case-insensitive and checks only the VB keyword column,
					// not the CLR names.
					if (String.Equals(keyword, protectedKeywords[i, 1], StringComparison.OrdinalIgnoreCase)) {
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Creates a decoration string that represents the time of member,
		/// e.g. nothing, Shared, Overridable/MustOverride/OverRides/Overloads/Shadows
		/// </summary>
		/// <param name="m">An <see cref="TalreLio.CodeObjectModel.Reflection.IMember"/> value.</param>
		/// <returns>A <see cref="String"/> value with the decoration string appended a space.</returns>
		private static string Decorate(IMember m)
		{
			StringBuilder sb = new StringBuilder();
			if (m != null) {

				// append decoration
				if (m.IsStatic && !(m.Parent is IModule)) {
                    sb.Append("Shared ");
				}

				// Each decoration carries its own trailing space, so the result can be appended
				// directly before the member keyword.
				if (m.IsVirtual) {
					sb.Append("Overridable ");
				}
				if (m.IsAbstract) {
					sb.Append("MustOverride ");
				}
				if (m.IsOverride) {
					sb.Append("Overrides ");
				}
				if (m.IsOverloads) {
					sb.Append("Overloads ");
				}
				if (m.IsNew) {
					sb.Append("Shadows ");
				}

			}
			return sb.ToString();
		}
		#endregion // Conversion Helper Methods

		#region Private Convert Methods
		/// <summary>
		/// Converts an <see cref="TalreLio.CodeObjectModel.Reflection.IMethod"/> object to a string
		/// representation.
		/// </summary>
		/// <param name="c">An <see cref="TalreLio.CodeObjectModel.Reflection.IMethod"/> implementation.</param>
		/// <param name="modifiers"><see cref="TalreLio.CodeObjectModel.Reflection.MemberModifiers"/> to use for the method declaration.</param>
		/// <param name="parameters"><see cref="TalreLio.CodeObjectModel.Reflection.ParameterCollection"/> to use in the method declaration.</param>
		/// <returns>A string representation of the parameter.</returns>
		private string Convert(IMethod c, MemberModifiers modifiers, ParameterCollection parameters)
		{
			StringBuilder sb = new StringBuilder();
			if (c != null) {

				// append the method modifiers
				if (ShowModifiers) {
					if (!Compacted) {
						// Default is removed from the flags before they are written, and Static is
						// removed for methods inside a Module, because VB rejects "Shared" there.
						if ((modifiers & MemberModifiers.Default) == MemberModifiers.Default) {
							modifiers ^= MemberModifiers.Default;
						}
						if ((modifiers & MemberModifiers.Static) == MemberModifiers.Static) {
							if (c.Parent is IModule) {
								modifiers ^= MemberModifiers.Static;
							}
						}
						sb.Append(ConvertModifiers(modifiers));
					}
				}

				// A single space separates the modifiers from the Sub/Function keyword, whether or
				// not ConvertModifiers left one.
				if (sb.Length > 0) {
					if (sb[sb.Length - 1] != ' ') {
						sb.Append(' ');
					}
				}

				// Void or missing return types become Sub with no "As" clause, and all others
				// become Function.
				if (c.ReturnType == null || CaseInsensitiveEqual(c.ReturnType.FullyQualifiedName, "System.Void")) {
					sb.Append("Sub ");
				} else {
					sb.Append("Function ");
				}

				// append the method name
				string name = c.DisplayName;
				// Constructor metadata names ("ctor", "cctor", "#ctor") are written as VB's
				// constructor name "New".
				if (CaseInsensitiveEqual(c.Name, "ctor") || CaseInsensitiveEqual(c.Name, "cctor") || CaseInsensitiveEqual(c.Name, "#ctor")) {
					name = "New";
				} else if (c.Unit != null) {
					if (c.Unit.IsKeyword(name)) {
						if (!c.IsConstructor) {
							// "New" is a keyword but is a valid VB member name, so it is never
							// bracketed.
							if (!String.Equals(name, "New", StringComparison.OrdinalIgnoreCase)) {
								name = String.Format(CultureInfo.InvariantCulture, "[{0}]", name);
							}
						}
					}
				}
				sb.Append(name);
				
				sb.Append(Convert(c.TypeParameters));

				// append the method parameters
				sb.Append('(');
				if (parameters != null) {
					for (int i = 0, len = parameters.Count; i < len; i ++) {
						sb.Append(Convert(parameters[i]));
						if ((i + 1) < len) {
							sb.Append(", ");
						}
					}
				}
				sb.Append(')');

				// append the return type
				if (c.ReturnType != null) {
					if (!CaseInsensitiveEqual(c.ReturnType.FullyQualifiedName, "System.Void")) {
						sb.Append(" As ");
						sb.Append(Convert(c.ReturnType, c.Unit));
					}
				}

				// In compacted mode each declaration ends its own line, and modifiers are omitted
				// above.
				if (Compacted) {
					sb.Append(Environment.NewLine);
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// Converts an <see cref="TalreLio.CodeObjectModel.Reflection.IProperty"/> object to a string
		/// representation.
		/// </summary>
		/// <param name="c">An <see cref="TalreLio.CodeObjectModel.Reflection.IProperty"/> implementation.</param>
		/// <param name="modifiers"><see cref="TalreLio.CodeObjectModel.Reflection.MemberModifiers"/> to use for the method declaration.</param>
		/// <returns>A string representation of the parameter.</returns>
		private string Convert(IProperty c, MemberModifiers modifiers)
		{
			StringBuilder sb = new StringBuilder();
			if (c != null) {
				// append the method modifiers
				if (ShowModifiers) {
					if (!Compacted) {
						sb.Append(ConvertModifiers(modifiers));
					}
				}

				if (sb.Length > 0) {
					if (sb[sb.Length - 1] != ' ') {
						sb.Append(' ');
					}
				}
				
                // For abstract properties the accessor flags are read the other way round: a
                // getter makes the property ReadOnly, and a setter alone makes it WriteOnly. For
                // other properties, a missing setter gives ReadOnly and a missing getter gives
                // WriteOnly.
                if(c.IsAbstract){
                    if (c.CanGet) { sb.Append("ReadOnly"); }
                    else if (c.CanSet) { sb.Append("WriteOnly"); }
                }
                else
                {
                    if (!c.CanSet) { sb.Append("ReadOnly"); }
                    else if (!c.CanGet) { sb.Append("WriteOnly"); }
                }
				if (sb.Length > 0) {
					if (sb[sb.Length - 1] != ' ') {
						sb.Append(' ');
					}
				}

				// append the method name
				sb.Append("Property ");
				// The name is bracketed when the unit reports it as a keyword, whether it is the
				// short name or the fully qualified one.
				string name = UseFullyQualifiedNames ? c.FullyQualifiedName : c.Name;
				if (c.Unit != null) {
					if (c.Unit.IsKeyword(name)) {
						name = String.Format(CultureInfo.InvariantCulture, "[{0}]", name);
					}
				}
				sb.Append(name);

				// append the parameters
				if (c.DeclarationParameters != null) {
					// The parameter list appears only for parameterized properties, so an ordinary
					// property has no empty "()".
					if (c.DeclarationParameters.Count > 0) {
						sb.Append('(');
						for (int i = 0; i < c.DeclarationParameters.Count; i ++) {
							sb.Append(Convert(c.DeclarationParameters[i]));
							if ((i + 1) < c.DeclarationParameters.Count) {
								sb.Append(", ");
							}
						}
						sb.Append(')');
					}
				}

				// append the return type
				if (c.ReturnType != null) {
					sb.Append(" As ");
					sb.Append(Convert(c.ReturnType, c.Unit));
				}

				// append the field initialization expression
				if (c.InitExpression != null) {
					sb.Append(" = ");
					string textContent = String.Empty;
					FileUtilityService.GetProjectItemContent(c.ProjectFile, out textContent);
					// The initializer is copied from the source between its start and the
					// property's end offset. Both offsets must lie within the file text.
					string initialisation = textContent.Substring(c.InitExpression.Region.StartOffset,
					                                              c.Region.EndOffset - c.InitExpression.Region.StartOffset);
					
					sb.Append(initialisation);
				}

				if (Compacted) {
					sb.Append(Environment.NewLine);
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// Converts an <see cref="TalreLio.CodeObjectModel.Reflection.IIndexer"/> object to a string
		/// representation.
		/// </summary>
		/// <param name="c">An <see cref="TalreLio.CodeObjectModel.Reflection.IIndexer"/> implementation.</param>
		/// <param name="modifiers"><see cref="TalreLio.CodeObjectModel.Reflection.MemberModifiers"/> to use for the method declaration.</param>
		/// <param name="parameters"><see cref="TalreLio.CodeObjectModel.Reflection.ParameterCollection"/> to use in the method declaration.</param>
		/// <returns>A string representation of the parameter.</returns>
		private string Convert(IIndexer c, MemberModifiers modifiers, ParameterCollection parameters)
		{
			StringBuilder sb = new StringBuilder();
			if (c != null) {
				// append the method modifiers
				if (ShowModifiers) {
					if (!Compacted) {
						sb.Append(ConvertModifiers(modifiers));
					}
				}

				if (sb.Length > 0) {
					if (sb[sb.Length - 1] != ' ') {
						sb.Append(' ');
					}
				}

				// append the method name
				string name = UseFullyQualifiedNames ? c.FullyQualifiedName : c.Name;
				if (c.Unit != null) {
					if (c.Unit.IsKeyword(name)) {
						name = String.Format(CultureInfo.InvariantCulture, "[{0}]", name);
					}
				}
				sb.Append('[');

				// append the method parameters
				if (parameters != null) {
					for (int i = 0, len = parameters.Count; i < len; i ++) {
						sb.Append(Convert(parameters[i]));
						if ((i + 1) < len) {
							sb.Append(", ");
						}
					}
				}
				sb.Append(']');

				// append the return type
				if (c.ReturnType != null) {
					sb.Append(" As ");
					sb.Append(Convert(c.ReturnType, c.Unit));
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// Converts an <see cref="TalreLio.CodeObjectModel.Reflection.IEvent"/> object to a string
		/// representation.
		/// </summary>
		/// <param name="c">An <see cref="TalreLio.CodeObjectModel.Reflection.IEvent"/> implementation.</param>
		/// <param name="modifiers"><see cref="TalreLio.CodeObjectModel.Reflection.MemberModifiers"/> to use for the method declaration.</param>
		/// <param name="parameters"><see cref="TalreLio.CodeObjectModel.Reflection.ParameterCollection"/> to use in the method declaration.</param>
		/// <returns>A string representation of the parameter.</returns>
		private string Convert(IEvent c, MemberModifiers modifiers, ParameterCollection parameters)
		{
			StringBuilder sb = new StringBuilder();
			if (c != null) {
				// append the method modifiers
				if (ShowModifiers) {
					if (!Compacted) {
						sb.Append(ConvertModifiers(modifiers));
					}
				}

				if (sb.Length > 0) {
					if (sb[sb.Length - 1] != ' ') {
						sb.Append(' ');
					}
				}
				
				// append the event name
				sb.Append("Event ");
				// Keyword names are escaped with brackets, as for other members.
				string name = UseFullyQualifiedNames ? c.FullyQualifiedName : c.Name;
				if (c.Unit != null) {
					if (c.Unit.IsKeyword(name)) {
						name = String.Format(CultureInfo.InvariantCulture, "[{0}]", name);
					}
				}
				sb.Append(name);

				// append the parameters
				if (parameters != null) {
					// An event with no parameters gets no parentheses.
					if (parameters.Count > 0) {
						sb.Append('(');
						for (int i = 0; i < parameters.Count; i ++) {
							sb.Append(Convert(parameters[i]));
							if ((i + 1) < parameters.Count) {
								sb.Append(", ");
							}
						}
						sb.Append(')');
					}
				}

				// append the return type
				if (c.ReturnType != null) {
					sb.Append(" As ");
					sb.Append(Convert(c.ReturnType, c.Unit));
				}

				if (Compacted) {
					sb.Append(Environment.NewLine);
				}
			}
			return sb.ToString();
		}
		#endregion // Private Convert Methods

	}
}
