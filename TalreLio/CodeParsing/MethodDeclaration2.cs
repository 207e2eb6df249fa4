/*
 * Models a parsed method, constructor or destructor as a reflection member. It holds the body,
 * parameters, locals, constants, type parameters and implements/handles lists, and derives names,
 * identifiers and orderings from them. Collection getters create empty collections on first read,
 * while Identifiers reads the raw fields and so adds nothing that was never set. Cleanup and
 * Serialize drop the body and locals after saving the body's source region; Deserialize
 * re-analyzes that region, and Cleanup and Deserialize act only when the parser service optimizes
 * for memory. The reflection-name and Write*ReflectionInfo members produce documentation ids and
 * XML elements, and the Compare* methods order this method against other methods, interface
 * members or EnvDTE code functions.
 */
using System;
using System.IO;
using System.Xml;
using System.Text;
using System.Collections;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Generic;
using TalreLio.Core.Services;

using TalreLio.CodeObjectModel.Reflection;

namespace CodeParsing {
	/// <summary>
	/// Represents methods and constructors of a class, structure, or interface.
	/// </summary>
	internal abstract class MethodDeclaration2 :
		ReflectionMemberBase, TalreLio.CodeObjectModel.Reflection.IMethod, TalreLio.CodeObjectModel.Reflection.IMember, TalreLio.CodeObjectModel.Reflection.IDecoration, System.IComparable, TalreLio.CodeObjectModel.Reflection.IClassContent, TalreLio.CodeObjectModel.Reflection.IReturnTypeContent, TalreLio.CodeObjectModel.Reflection.IDeclarationIdentifier, TalreLio.CodeObjectModel.Reflection.IScope, TalreLio.CodeObjectModel.Reflection.IRoutine, TalreLio.CodeObjectModel.Reflection.IInitExpression, TalreLio.CodeObjectModel.Reflection.IParameters, TalreLio.CodeObjectModel.Reflection.ISelectAdapter, TalreLio.CodeObjectModel.Reflection.IImplementsIdentifiers, TalreLio.CodeObjectModel.Reflection.IHandlesIdentifiers, TalreLio.CodeObjectModel.Reflection.ITypeParameters
	{
		/// <summary>
		/// Method body; Cleanup and Serialize set it to null, so every reader here checks for null
		/// first.
		/// </summary>
		protected IBlock statementBlock;
		protected IRegion parameterSpan;
		protected IExpression initValue;
		protected Boolean selectedFlag;

		private IdentifierCollection ImplementedIdentifierList;
		/// <summary>
		/// Each entry is itself an identifier collection; Identifiers flattens all entries into one
		/// list.
		/// </summary>
		private IdentifierCollectionList handlesIdentifierList;
		
		/// <summary>
		/// The parameter, constant and variable collections start null and are created by their
		/// property getters on first read; Cleanup and Serialize may reset the locals and constants
		/// to null again.
		/// </summary>
		private ParameterCollection parameterCollection = null;
		private LocalConstantCollection constantCollection = null;
		private VariableCollection variableCollection = null;
		
		protected ClassBaseCollection typeParameterList;
		
		/// <summary>
		/// Body region stretched to the member's end, saved before the body is dropped; Deserialize
		/// re-analyzes the body only when this is non-null.
		/// </summary>
		private IRegion SerializedRegion;
		
		/// <summary>
		/// Filled on the first read of Name and DisplayName and never cleared in this class, so a
		/// later change to FullyQualifiedNameStore is not seen.
		/// </summary>
		private string cachedName;
		private string cachedDisplayName;

		protected MethodDeclaration2()
		{}

		#region TalreLio.CodeObjectModel.Reflection.IMethod implementation and others
		
		public override String Name
		{
			get 
			{
				// Takes the text after the last dot, for example "N.C.Foo" gives "Foo"; a name
				// with no dot is used whole.
				if(cachedName == null)
				{
					if(FullyQualifiedNameStore == null)
					{
						// Returns without caching, so a later read can still compute the name once
						// the store is set.
						return null;
					}

					Int32 index = FullyQualifiedNameStore.LastIndexOf('.');
					cachedName = index < 0 ? FullyQualifiedNameStore : FullyQualifiedNameStore.Substring(index + 1);
				}

				return cachedName;
			}
		}

		public override IdentifierCollection Identifiers
		{
			get
			{
				// Builds a fresh collection on every read, so callers may modify the result
				// without touching this method.
				IdentifierCollection ids = new IdentifierCollection();
				ids.Add(DeclarationIdentifierStore);
				
				if(ReturnTypeStore != null)
				{
					ids.AddRange(ReturnTypeStore.GetAllIdentifiers());
				}

				if(this.initValue != null)
				{
					ids.AddRange(GetExpressionIdentifiers(this.initValue));
				}
				
				if(this.ImplementedIdentifierList != null)
				{
					ids.AddRange(this.ImplementedIdentifierList);
				}
				
				if(this.handlesIdentifierList != null)
				{
					// Flattens every handles entry into the single result list.
					for(int count = this.handlesIdentifierList.Count, i = 0; i < count; i++)
					{
						ids.AddRange(this.handlesIdentifierList[i]);
					}
				}
				
				// After Cleanup or Serialize the body and locals are null, so the result then
				// holds only declaration-level identifiers.
				if(this.statementBlock != null)
				{
					ids.AddRange(GetBlockIdentifiers(this.statementBlock));
				}

				if(this.parameterCollection != null)
				{
					ids.AddRange(GetParameterIdentifiers(this.parameterCollection));
				}
				
				if(this.variableCollection != null)
				{
					ids.AddRange(GetVariableIdentifiers(this.variableCollection));
				}
				
				if(this.constantCollection != null)
				{
					ids.AddRange(GetLocalConstantIdentifiers(this.constantCollection));
				}

				return ids;
			}
		}

		public IdentifierCollection ImplementsIdentifiers
		{
			get
			{
				// Created on demand so callers can add to the list without a null check;
				// Identifiers reads the field directly and sees null until this runs.
				if(this.ImplementedIdentifierList == null)
				{
					this.ImplementedIdentifierList = new IdentifierCollection();
				}
				
				return this.ImplementedIdentifierList;
			}
		}

		public IdentifierCollectionList HandlesIdentifiers
		{
			get
			{
				if(this.handlesIdentifierList == null)
				{
					this.handlesIdentifierList = new IdentifierCollectionList();
				}
				
				return this.handlesIdentifierList;
			}
		}
		
		public Boolean Selected
		{
			get
			{
				return this.selectedFlag;
			}
			set
			{
				this.selectedFlag = value;
			}
		}
		
		// implements IParameters
		public virtual IRegion ParameterRegion
		{
			get
			{
				return this.parameterSpan;
			}
			set
			{
				this.parameterSpan = value;
			}
		}
		
		// implements IRoutine
		public virtual IBlock Block
		{
			get
			{
				return this.statementBlock;
			}
			set
			{
				this.statementBlock = value;
			}
		}
		
		public virtual IExpression InitExpression
		{
			get
			{
				return this.initValue;
			}
			set
			{
				this.initValue = value;
			}
		}

		public Boolean IsConstructor
		{
			get
			{
				String methodName = this.Name;
				// A null return type alone makes this true, which also covers destructors; that is
				// why callers pair IsConstructor with !IsDestructor. A name of exactly "#ctor"
				// counts only outside anonymous methods and destructors, and the length test is a
				// shortcut before the ordinal compare.
				if(ReturnTypeStore == null || (methodName != null && methodName.Length == "#ctor".Length &&
					String.Compare(methodName, "#ctor", StringComparison.Ordinal) == 0 && !(this is IAnonymousMethod) && !this.IsDestructor))
				{
					return true;
				}
				
				return false;
			}
		}
		
		public Boolean IsDestructor
		{
			get
			{
				String methodName = this.Name;
				// A destructor is recognized by a null return type plus a name starting with '~',
				// such as "~Foo".
				if(ReturnTypeStore == null && methodName.Length > 0)
				{
					return methodName[0] == '~';
				}
				
				return false;
			}
		}

		public virtual ParameterCollection Parameters
		{
			get
			{
				if(this.parameterCollection == null)
				{
					this.parameterCollection = new ParameterCollection();
				}

				return this.parameterCollection;
			}
			set
			{
				this.parameterCollection = value;
			}
		}

		public virtual LocalConstantCollection Constants
		{
			get
			{
				if(this.constantCollection == null)
				{
					this.constantCollection = new LocalConstantCollection();
				}

				return this.constantCollection;
			}
			set
			{
				this.constantCollection = value;
			}
		}

		public virtual VariableCollection Variables
		{
			get
			{
				if(this.variableCollection == null)
				{
					this.variableCollection = new VariableCollection();
				}

				return this.variableCollection;
			}
			set
			{
				this.variableCollection = value;
			}
		}

		public virtual String DisplayName
		{
			get
			{
				if(this.cachedDisplayName == null)
				{
					String methodName = this.Name;
					if(methodName != null)
					{
						// Drops the generic arity suffix, for example "Foo`1" gives "Foo"; the
						// result is cached on first read like Name.
						Int32 index = methodName.IndexOf('`');
						if(index >= 0)
						{
							methodName = methodName.Substring(0, index);
						}
					}
					
					this.cachedDisplayName = methodName;
				}

				return this.cachedDisplayName;
			}
		}
		
		public ClassBaseCollection TypeParameters
		{
			get
			{
				if(this.typeParameterList == null)
				{
					this.typeParameterList = new ClassBaseCollection();
				}
				
				return this.typeParameterList;
			}
		}
		
		public IExpression SearchForExpression(ExpressionEnumeratorDelegate expressionEnumerator)
		{
			// Returns null when there is no body or the body has no statements; otherwise returns
			// the first expression FindFirstExpression matches in the statements.
			if(this.statementBlock != null)
			{
				if(this.statementBlock.Statements != null)
				{
					if(this.statementBlock.Statements.Count > 0)
					{
						return ReflectionMemberBase.FindFirstExpression(this.statementBlock.Statements, expressionEnumerator);
					}
				}
			}
			
			return null;
		}

		/// <summary>
		/// Compare signature of the given method with this method.
		/// </summary>
		/// <param name="method">The method to compare.</param>
		/// <returns><b>true</b> if the two methods have the same signature, otherwise <b>false</b>.</returns>
		public Boolean CompareSignature(IMethod method)
		{
			if(method != null)
			{
				String methodName = this.Name;
				String compareMethodName = method.Name;
				
				if(methodName != null && compareMethodName != null)
				{
					// Length check is a quick reject before the full string comparison.
					if(methodName.Length != compareMethodName.Length)
					{
						return false;
					}
				}

				if(!methodName.Equals(compareMethodName))
				{
					return false;
				}

				ParameterCollection implParams = this.Parameters;
				ParameterCollection clsParams = method.Parameters;

				if(implParams.Count != clsParams.Count)
				{
					return false;
				}

				// Parameters must match position by position: equal modifiers, and, where this
				// side's parameter has a type, types comparing equal; case sensitivity comes from
				// this method's project and is false without one.
				for(int count = implParams.Count, i = 0; i < count; i++)
				{
					if(!implParams[i].Modifier.Equals(clsParams[i].Modifier))
					{
						return false;
					}

					if(implParams[i].ReturnType != null && implParams[i].ReturnType.CompareTo(clsParams[i], clsParams[i].ReturnType, this.ProjectFileStore.Project != null && this.ProjectFileStore.Project.CaseSensitive) != 0)
					{
						return false;
					}
				}

				return true;
			}

			return false;
		}
		
		public Int32 CompareToInterfaceMember(IMethod method)
		{
			if(method != null)
			{
				// Case sensitivity comes from this method's project first, then the other
				// method's, and defaults to false.
				Boolean caseSensitive = false;
				if(this.ProjectFileStore.Project != null)
				{
					caseSensitive = this.ProjectFileStore.Project.CaseSensitive;
				}
				else if(method.ProjectFile.Project != null)
				{
					caseSensitive = method.ProjectFile.Project.CaseSensitive;
				}
										
				Int32 result;
				// A dotted name such as "IFoo.Bar" matches when one full name ends with the other:
				// "IFoo.Bar" against "Bar" has lengthA 8 > lengthB 3 and ends with it, so the
				// result is 0.
				if(FullyQualifiedNameStore.IndexOf('.') > 0)
				{
					Int32 lengthA = FullyQualifiedNameStore.Length;
					Int32 lengthB = method.FullyQualifiedName.Length;
					
					if(caseSensitive)
					{
						if(lengthA > lengthB)
						{
							if(FullyQualifiedNameStore.EndsWith(method.FullyQualifiedName))
							{
								return 0;
							}
						}

						if(lengthA < lengthB)
						{
							if(method.FullyQualifiedName.EndsWith(FullyQualifiedNameStore))
							{
								return 0;
							}
						}
					}
					else
					{
						if(lengthA > lengthB)
						{
							if(FullyQualifiedNameStore.EndsWith(method.FullyQualifiedName, StringComparison.CurrentCultureIgnoreCase))
							{
								return 0;
							}
						}
						
						if(lengthA < lengthB)
						{
							if(method.FullyQualifiedName.EndsWith(FullyQualifiedNameStore, StringComparison.CurrentCultureIgnoreCase))
							{
								return 0;
							}
						}
					}

					// Without a suffix match, shorter names order first; for equal lengths an
					// ordinal comparison decides.
					result = lengthA - lengthB;
					if(result == 0)
					{
						result = String.Compare(FullyQualifiedNameStore, method.FullyQualifiedName, caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase);
					}
					
					if(result != 0)
					{
						return result;
					}
				}
				else
				{
					// An undotted name is ordered by the simple names, length first and then
					// ordinal text.
					String currentMember = this.Name;
					String compareMember = method.Name;

					if(currentMember != null && compareMember != null)
					{
						result = currentMember.Length - compareMember.Length;
						if(result == 0)
						{
							result = String.Compare(currentMember, compareMember, caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase);
						}

						if(result != 0)
						{
							return result;
						}
					}
				}

				if(this.ReturnType != null)
				{
					if((result = this.ReturnType.CompareTo(method, method.ReturnType, caseSensitive)) != 0)
					{
						return result;
					}
				}
				
				ParameterCollection implParams = this.Parameters;
				ParameterCollection clsParams = method.Parameters;
				
				// Only the common prefix of both parameter lists is compared, and case sensitivity
				// here comes from each parameter's own project; a remaining difference in count
				// decides last.
				for(int count = implParams.Count < clsParams.Count ? implParams.Count : clsParams.Count, i = 0; i < count; i++)
				{
					if(implParams[i].ReturnType != null)
					{
						if((result = implParams[i].ReturnType.CompareTo(clsParams[i], clsParams[i].ReturnType, implParams[i].Parent.ProjectFile.Project.CaseSensitive)) != 0)
						{
							return result;
						}
					}
				}

				// Returns a negative value when this method has fewer parameters, for example 1
				// against 3 gives -2.
				return implParams.Count - clsParams.Count;
			}

			return -1;
		}
		
		public virtual Int32 CompareTo5(IMethod method)
		{
			if(method != null)
			{
				Int32 result;
				// Order of keys: decorations, full name length, full name text, return type,
				// parameters pairwise, then parameter count. For example "A.Go" against "A.Run"
				// stops at the length step with 4 - 5 = -1.
				if((result = base.CompareDecorations(method)) != 0)
				{
					return result;
				}

				Boolean caseSensitive = false;
				if(this.ProjectFileStore.Project != null)
				{
					caseSensitive = this.ProjectFileStore.Project.CaseSensitive;
				}
				else if(method.ProjectFile.Project != null)
				{
					caseSensitive = method.ProjectFile.Project.CaseSensitive;
				}

				String fullyQualifiedA = this.FullyQualifiedName;
				String fullyQualifiedB = method.FullyQualifiedName;

				if(fullyQualifiedA != null && fullyQualifiedB != null)
				{
					result = fullyQualifiedA.Length - fullyQualifiedB.Length;
					if(result != 0)
					{
						return result;
					}
				}

				result = String.Compare(fullyQualifiedA, fullyQualifiedB, caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase);
				if(result != 0)
				{
					return result;
				}

				if(this.ReturnType != null)
				{
					if((result = this.ReturnType.CompareTo(method, method.ReturnType, caseSensitive)) != 0)
					{
						return result;
					}
				}

				ParameterCollection implParams = this.Parameters;
				ParameterCollection clsParams = method.Parameters;
				System.Collections.IComparer comparer = System.Collections.Comparer.Default;

				// Parameters are compared through their own IComparable implementations via
				// Comparer.Default.
				for(int count = implParams.Count < clsParams.Count ? implParams.Count : clsParams.Count, i = 0; i < count; i++)
				{
					result = comparer.Compare(implParams[i], clsParams[i]);
					if(result != 0)
					{
						return result;
					}
				}
				
				return implParams.Count - clsParams.Count;
			}

			return -1;
		}
		
		public virtual Int32 CompareTo6(EnvDTE.CodeFunction codeFunction)
		{
			if(codeFunction != null)
			{
				// Any code function whose full name does not end with this method's full name
				// sorts before it as -1.
				if(!codeFunction.FullName.EndsWith(this.FullyQualifiedName))
				{
					return -1;
				}

				Int32 result;
				String returnTypeB = this.ReturnType != null ? this.ReturnType.FullyQualifiedName : null;
				// A void return type becomes the empty string, and every string ends with "", so
				// the return type check then accepts any code function type.
				if(String.Compare(returnTypeB, "System.Void") == 0)
				{
					returnTypeB = String.Empty;
				}

				if(this.ReturnType != null)
				{
					if(!codeFunction.Type.AsFullName.EndsWith(returnTypeB))
					{
						return -1;
					}
				}

				ParameterCollection clsParams = this.Parameters;
				EnvDTE.CodeElements exaParams = codeFunction.Parameters;
				System.Collections.IComparer comparer = System.Collections.Comparer.Default;
				
				// EnvDTE code element collections are 1-based, hence Item(i + 1) for the i-th
				// parameter.
				for(int count = clsParams.Count < exaParams.Count ? clsParams.Count : exaParams.Count, i = 0; i < count; i++)
				{
					result = comparer.Compare(clsParams[i], exaParams.Item(i + 1));
					if(result != 0)
					{
						return result;
					}
				}
				
				return clsParams.Count - exaParams.Count;
			}

			return -1;
		}

		public virtual String GetMethodName(IProject project)
		{
			return this.DisplayName;
		}

		#endregion
		
		#region Cleanup, Deserialize, Serialize
		/// <summary>
		/// Frees the method body, locals and constants to save memory, keeping the body's source
		/// region in SerializedRegion. Does so only when the parser service is set to
		/// OptimizeFor.Memory; under any other setting bodies stay in memory.
		/// </summary>
		public override void Cleanup()
		{
			// Releasing the body happens only under OptimizeFor.Memory; with any other setting the
			// body, locals and constants stay in memory.
			IParserService ps = (IParserService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(IParserService));
			if(OptimizeFor.Memory != ps.Optimization)
			{
				return;
			}

			base.Cleanup();
			
			if(this.statementBlock != null)
			{
				// The saved region starts where the body starts and ends where the whole member
				// ends, so Deserialize re-analyzes the full body text.
				this.SerializedRegion = this.statementBlock.Region;
				if(this.SerializedRegion != null)
				{
					this.SerializedRegion.EndLine = RegionStore.EndLine;
					this.SerializedRegion.EndColumn = RegionStore.EndColumn;
					this.SerializedRegion.EndOffset = RegionStore.EndOffset;

					ProjectLanguage language = CompilationUnitStore.Language;
					// For Visual Basic, an end that is not at column 1 is moved to column 1 of the
					// next line, so the saved region takes in the rest of the member's last line.
					if(language.Equals(ProjectLanguage.VisualBasic))
					{
						if(this.SerializedRegion.EndColumn != 1)
						{
							this.SerializedRegion.EndLine++;
							this.SerializedRegion.EndColumn = 1;
						}
					}
				}
				
				this.statementBlock.Cleanup();
				this.statementBlock = null;
			}
			
			if(this.variableCollection != null)
			{
				this.variableCollection.Cleanup();
				this.variableCollection = null;
			}
			
			if(this.constantCollection != null)
			{
				this.constantCollection.Cleanup();
				this.constantCollection = null;
			}
			
			// Parameters and the init expression stay attached and get only PartialCleanup,
			// because the signature and reflection names still read them after the body is gone.
			if(this.parameterCollection != null)
			{
				this.parameterCollection.PartialCleanup();
			}
			
			if(this.initValue != null)
			{
				this.initValue.PartialCleanup();
			}
		}
		
		public override void Deserialize()
		{
			IParserService ps = (IParserService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(IParserService));
			if(OptimizeFor.Memory != ps.Optimization)
			{
				return;
			}

			// Re-creates the body only if a body region was saved; Cleanup runs first so any
			// partial state is dropped before base.Deserialize and AnalyzeRegion rebuild it.
			if(CompilationUnitStore != null)
			{
				if(this.SerializedRegion != null)
				{
					this.Cleanup();
					base.Deserialize();

					this.AnalyzeRegion(this.SerializedRegion);
				}
			}
		}
		
		public override void Serialize()
		{
			// The writer wraps a new in-memory stream, and the finally block closes it whether or
			// not a write throws.
			BinaryWriter writer = new BinaryWriter(new MemoryStream());
			try
			{
				base.SerializeChildren(writer);
				
				if(this.statementBlock != null)
				{
					this.SerializedRegion = this.statementBlock.Region;
					if(this.SerializedRegion != null)
					{
						this.SerializedRegion.EndLine = RegionStore.EndLine;
						this.SerializedRegion.EndColumn = RegionStore.EndColumn;
						this.SerializedRegion.EndOffset = RegionStore.EndOffset;
					}
					
					// Locals and constants are written and dropped only when a body exists;
					// without a body they are left in place.
					this.statementBlock.Serialize(writer);
					
					if(this.variableCollection != null)
					{
						this.variableCollection.Serialize(writer);
						this.variableCollection = null;
					}
					
					if(this.constantCollection != null)
					{
						this.constantCollection.Serialize(writer);
						this.constantCollection = null;
					}

					// Dropping the body after writing leaves the saved region as the only link to
					// its source text.
					this.statementBlock = null;
				}
			}
			finally
			{
				if(writer != null)
				{
					writer.Close();
				}
			}
		}
		#endregion
		
		#region GetReflectionName
		internal override String GetInternalReflectionName()
		{
			StringBuilder sb = new StringBuilder();
			// Builds a "M:" id without a parameter list; ReflectionName builds the same id and
			// appends parameters.
			sb.Append("M:");
			
			// method name
			String methodName = this.Name;
			// Constructors are named "#ctor"; destructors keep their own name because
			// IsConstructor is also true for them.
			if(this.IsConstructor && !this.IsDestructor)
			{
				methodName = "#ctor";
			}

			if(methodName != null)
			{
				// Doubles the arity marker, for example "Foo`1" becomes "Foo``1"; a backtick at
				// index 0 is left as it is.
				if(methodName.IndexOf('`') > 0)
				{
					methodName = methodName.Replace("`", "``");
				}
			}
			
			// qualified name
			String typeName = String.Empty;
			if(ExplicitInterfaceTypeStore != null)
			{
				IType type = ExplicitInterfaceTypeStore.FindType(this, null);
				if(type != null)
				{
					typeName = type.FullyQualifiedName;
					if(typeName != null)
					{
						if(typeName.Length > 0)
						{
							// An explicit interface type "N.IBar" becomes the prefix "N#IBar#",
							// giving for example "M:N.C.N#IBar#Foo" for parent type "N.C".
							typeName = typeName.Replace(".", "#") + "#";
						}
					}
				}
			}

			if(parentType != null)
			{
				sb.Append(parentType.FullyQualifiedName);
				sb.Append(".");
			}
			
			sb.Append(typeName);
			sb.Append(methodName);
			
			return DocReflectionUtility.EscapeReflectionTypeName(sb.ToString());
		}

		public override String ReflectionName
		{
			get
			{
				StringBuilder sb = new StringBuilder();
				sb.Append("M:");
				
				// method name
				String methodName = this.Name;
				if(this.IsConstructor && !this.IsDestructor)
				{
					methodName = "#ctor";
				}

				if(methodName != null)
				{
					if(methodName.IndexOf('`') > 0)
					{
						methodName = methodName.Replace("`", "``");
					}
				}

				// qualified name
				String typeName = String.Empty;
				if(ExplicitInterfaceTypeStore != null)
				{
					IType type = ExplicitInterfaceTypeStore.FindType(this, null);
					if(type != null)
					{
						typeName = type.FullyQualifiedName;
						if(typeName != null)
						{
							if(typeName.Length > 0)
							{
								typeName = typeName.Replace(".", "#") + "#";
							}
						}
					}
				}
				
				if(parentType != null)
				{
					sb.Append(parentType.FullyQualifiedName);
					sb.Append(".");
				}

				sb.Append(typeName);
				sb.Append(methodName);

				// method parameters
				ParameterCollection parameters = this.Parameters;
				// Parameters is never null because its getter creates the collection; a
				// parameterless method gets no "()", for example "M:N.C.Foo" against
				// "M:N.C.Foo(System.Int32,System.String)".
				if(parameters != null)
				{
					if(parameters.Count > 0)
					{
						sb.Append("(");
						for(int i = 0, count = parameters.Count; i < count; i++)
						{
							IParameter param = parameters[i];
							if(param != null)
							{
								sb.Append(param.ReflectionName);
								// A comma follows every parameter except the last; a null
								// parameter adds nothing.
								if(i < count - 1)
								{
									sb.Append(",");
								}
							}
						}
						sb.Append(")");
					}
				}
				
				return DocReflectionUtility.EscapeReflectionTypeName(sb.ToString());
			}
		}
		#endregion
		
		#region WriteReflectionInfo

		/// <summary>
		/// Writes the reflection information of members which are inherited from other types.
		/// </summary>
		/// <param name="writer">The xml output stream</param>
		public override void WriteInheritedReflectionInfo(HelpFileNamingMethod method, XmlWriter writer)
		{
			writer.WriteAttributeString("api", this.ReflectionName);
			
			writer.WriteStartElement("apidata");
			
			// Constructors are named ".ctor" here; other names lose the arity suffix, so "Foo`1"
			// is written as "Foo".
			if(this.IsConstructor && !this.IsDestructor)
			{
				writer.WriteAttributeString("name", ".ctor");
			}
			else
			{
				writer.WriteAttributeString("name", this.Name != null && this.Name.IndexOf('`') > 0 ? this.Name.Substring(0, this.Name.IndexOf('`')) : this.Name);
			}
			
			writer.WriteAttributeString("group", "member");
			
			if(this.IsConstructor && !this.IsDestructor)
			{
				writer.WriteAttributeString("subgroup", "constructor");
			}
			else
			{
				if(this.IsDestructor)
				{
					writer.WriteAttributeString("subgroup", "method");
				}
				else
				{
					writer.WriteAttributeString("subgroup", "method");
				}
			}
			
			writer.WriteEndElement();
			
			writer.WriteStartElement("memberdata");
			
			writer.WriteAttributeString("visibility", this.modifiers.ToString());

			if(this.IsStatic)
			{
				writer.WriteAttributeString("static", "true");
			}

			// Unlike the name and subgroup checks, this test is not paired with !IsDestructor.
			if(this.IsConstructor)
			{
				writer.WriteAttributeString("special", "true");
			}
			writer.WriteEndElement();

			writer.WriteStartElement("proceduredata");
			
			// Members of an interface are always written as abstract and virtual, whatever their
			// own modifiers are.
			if(this.IsAbstract || this.parentType is IInterface)
			{
				writer.WriteAttributeString("abstract", "true");
			}

			writer.WriteAttributeString("virtual", (this.IsVirtual || this.parentType is IInterface).ToString().ToLower());
			
			if(this.ExplicitInterfaceTypeStore != null)
			{
				writer.WriteAttributeString("eii", "true");
			}
			writer.WriteEndElement();
			
			if(null != this.TypeParameters)
			{
				if(this.TypeParameters.Count > 0)
				{
					writer.WriteStartElement("templates");
					this.TypeParameters.WriteReflectionInfo(method, writer, false);
					writer.WriteEndElement();
				}
			}

			if(null != this.Parameters)
			{
				this.Parameters.WriteReflectionInfo(writer);
			}
			
			if(this.ReturnType != null)
			{
				// A void return type gets no returns element.
				if(this.ReturnType.FullyQualifiedName != "System.Void")
				{
					writer.WriteStartElement("returns");
					this.ReturnType.WriteReflectionInfo(writer, this, this.parentType as ITypeParameters, true);
					writer.WriteEndElement();
				}
			}

			if(this.ExplicitInterfaceTypeStore != null)
			{
				// When the implemented interface members are unknown, the parser service is asked
				// to update the parent's interface bases and members first, and the store is
				// checked again afterwards; case sensitivity defaults to true without a project.
				if(this.InterfaceMemberStore == null)
				{
					Boolean caseSensitive = true;
					if(this.ProjectFileStore != null)
					{
						if(this.ProjectFileStore.Project != null)
						{
							caseSensitive = this.ProjectFileStore.Project.CaseSensitive;
						}
					}

					IParserService ps = (IParserService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(IParserService));
					ps.UpdateClassInterfaceBaseTypesAndMembers(this.Parent as IClassInterface, caseSensitive, true);
				}

				if(this.InterfaceMemberStore != null)
				{
					writer.WriteStartElement("implements");
					// Writes one member element per implemented interface member, with a type
					// reference to its parent when it has one.
					for(int count = this.InterfaceMemberStore.Count, i = 0; i < count; i++)
					{
						IMember member = this.InterfaceMemberStore[i];
						writer.WriteStartElement("member");
						writer.WriteAttributeString("api", member.ReflectionName);
						if(member.Parent != null)
						{
							writer.WriteStartElement("type");
							writer.WriteAttributeString("api", ((IClassBase)member.Parent).ReflectionName);
							writer.WriteAttributeString("ref", "true");
							writer.WriteEndElement();
						}
						
						writer.WriteEndElement();
					}
					
					writer.WriteEndElement();
				}
			}
			
			base.WriteInheritedReflectionInfo(method, writer);
		}
		
		// write this element reflection info (the element is documented)
		public override void WriteReflectionInfo(Hashtable fileNameHashtable, HelpFileNamingMethod method, XmlWriter writer)
		{
			writer.WriteAttributeString("id", this.ReflectionName);
			
			writer.WriteStartElement("topicdata");
			writer.WriteAttributeString("group", "api");
			
			// Explicit interface implementations add an eiiName attribute holding the simple name
			// prefixed with a dot.
			if(ExplicitInterfaceTypeStore != null)
			{
				writer.WriteAttributeString("eiiName", "." + this.Name);
			}
			writer.WriteEndElement();
			
			writer.WriteStartElement("apidata");
			
			if(this.IsConstructor && !this.IsDestructor)
			{
				writer.WriteAttributeString("name", ".ctor");
			}
			else
			{
				writer.WriteAttributeString("name", this.Name != null && this.Name.IndexOf('`') > 0 ? this.Name.Substring(0, this.Name.IndexOf('`')) : this.Name);
			}
			
			writer.WriteAttributeString("group", "member");
			
			if(this.IsConstructor && !this.IsDestructor)
			{
				writer.WriteAttributeString("subgroup", "constructor");
			}
			else
			{
				if(this.IsDestructor)
				{
					writer.WriteAttributeString("subgroup", "method");
				}
				else
				{
					writer.WriteAttributeString("subgroup", "method");
				}
			}
			
			writer.WriteEndElement();
			
			writer.WriteStartElement("memberdata");
			
			writer.WriteAttributeString("visibility", this.modifiers.ToString());

			if(this.IsStatic)
			{
				writer.WriteAttributeString("static", "true");
			}

			if(this.IsConstructor)
			{
				writer.WriteAttributeString("special", "true");
			}

			// write overloads tag
			if(this.parentType is IClassInterface)
			{
				// The overload attribute is written only for members of a class or interface type,
				// and only when HasOverloads finds a second method.
				if(this.HasOverloads())
				{
					// The id strips the arity suffix, for example parent "N.C" and name "Foo`1"
					// give "Overload:N.C.Foo".
					writer.WriteAttributeString("overload", "Overload:" + this.parentType.FullyQualifiedName + "." + (this.Name.IndexOf('`') <= 0 ? this.Name : this.Name.Substring(0, this.Name.IndexOf('`'))));
				}
			}

			writer.WriteEndElement();

			writer.WriteStartElement("proceduredata");

			
			if(this.IsAbstract || this.parentType is IInterface)
			{
				writer.WriteAttributeString("abstract", "true");
			}

			writer.WriteAttributeString("virtual", (this.IsVirtual || this.parentType is IInterface).ToString().ToLower());
			
			if(this.ExplicitInterfaceTypeStore != null)
			{
				writer.WriteAttributeString("eii", "true");
			}
			writer.WriteEndElement();
			
			if(null != this.TypeParameters)
			{
				if(this.TypeParameters.Count > 0)
				{
					writer.WriteStartElement("templates");
					this.TypeParameters.WriteReflectionInfo(method, writer, false);
					writer.WriteEndElement();
				}
			}

			if(null != this.Parameters)
			{
				this.Parameters.WriteReflectionInfo(writer);
			}
			
			if(this.ReturnType != null)
			{
				if(this.ReturnType.FullyQualifiedName != "System.Void")
				{
					writer.WriteStartElement("returns");
					this.ReturnType.WriteReflectionInfo(writer, this, this.parentType as ITypeParameters, true);
					writer.WriteEndElement();
				}
			}

			if(this.ExplicitInterfaceTypeStore != null)
			{
				if(this.InterfaceMemberStore == null)
				{
					Boolean caseSensitive = true;
					if(this.ProjectFileStore != null)
					{
						if(this.ProjectFileStore.Project != null)
						{
							caseSensitive = this.ProjectFileStore.Project.CaseSensitive;
						}
					}

					IParserService ps = (IParserService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(IParserService));
					ps.UpdateClassInterfaceBaseTypesAndMembers(this.Parent as IClassInterface, caseSensitive, true);
				}

				if(this.InterfaceMemberStore != null)
				{
					writer.WriteStartElement("implements");
					for(int count = this.InterfaceMemberStore.Count, i = 0; i < count; i++)
					{
						IMember member = this.InterfaceMemberStore[i];
						writer.WriteStartElement("member");
						writer.WriteAttributeString("api", member.ReflectionName);
						if(member.Parent != null)
						{
							writer.WriteStartElement("type");
							writer.WriteAttributeString("api", ((IClassBase)member.Parent).ReflectionName);
							writer.WriteAttributeString("ref", "true");
							writer.WriteEndElement();
						}
						
						writer.WriteEndElement();
					}
					
					writer.WriteEndElement();
				}
			}
			
			base.WriteReflectionInfo(fileNameHashtable, method, writer);
		}
		#endregion
		
		#region Interface implementations
		
		Int32 IComparable.CompareTo(Object obj)
		{
			// EnvDTE code functions go to CompareTo6; anything else goes to CompareTo5 as an
			// IMethod, and a non-method becomes null there, which sorts before this as -1.
			EnvDTE.CodeFunction codeFunction = obj as EnvDTE.CodeFunction;
			if(codeFunction != null)
			{
				return CompareTo6(codeFunction);
			}
			
			return CompareTo5(obj as IMethod);
		}

		#endregion

		/// <summary>
		/// Determines whether more than one method of the parent type has the same name
		/// </summary>
		private Boolean HasOverloads()
		{
			Boolean caseSensitive = true;
			if(CompilationUnitStore != null)
			{
				// Visual Basic matches names ignoring case; any other language, or a missing
				// compilation unit, matches case-sensitively.
				caseSensitive = (CompilationUnitStore.Language != ProjectLanguage.VisualBasic);
			}

			MemberCollection members = ((IClassInterface)this.parentType).InnerMembers.Filter(this, caseSensitive);
			if(members != null)
			{
				if (members.Count > 1)
				{
					int counter = 0;
					// Counts only methods without an explicit interface declaration type and
					// returns true as soon as two have been counted.
					for (int count = members.Count, i = 0; i < count; i++)
					{
						if (members[i] is IMethod)
						{
							if (((IMethod)members[i]).ExplicitDeclarationInterfaceType == null)
							{
								counter++;
							}
						}

						if (counter > 1)
						{
							return true;
						}
					}
				}
			}

			return false;
		}
	}
}
