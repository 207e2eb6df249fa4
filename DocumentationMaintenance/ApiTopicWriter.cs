/*
 * Reads syntax trees, symbols and semantic models through reflection accessors and turns them into
 * plain objects, regions and flags. LookupDocument resolves a project file to a syntax tree and
 * semantic model through the ProjectLookupService. GetProjectFileItems walks that tree's
 * descendants and keeps the nodes that IsSearchableElement accepts. FlattenMembers expands a type,
 * enum or delegate declaration node into one flat list of itself and its members, recursing into
 * nested types. The other helpers convert spans to one-based regions, read parameter modifiers,
 * test for nullable types and trim names. Most syntax and symbol members are read by reflection,
 * so each cast depends on the runtime types those accessors return.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;
using ParameterModifier = TalreLio.CodeObjectModel.Reflection.ParameterModifier;

namespace DocumentationMaintenance
{
	/// <summary>
	/// Parses the source code.
	/// </summary>
	internal partial class ApiTopicWriter : AbstractService
	{
		/// <summary>
		/// Returns an empty list when LookupDocument finds no tree or the descendant sequence is
		/// not enumerable. semanticModel comes straight from LookupDocument, so it can be set even
		/// when the list is empty.
		/// </summary>
		public List<object> GetProjectFileItems(IProjectFile file, out object semanticModel)
		{
			List<object> result = new List<object>();

			var tree = LookupDocument(file, out semanticModel);
			if (tree != null)
			{
				// GetRoot and DescendantNodes are invoked by reflection with argument arrays sized
				// to their parameter lists. The null and false values fill those parameters.
				var root = SyntaxTreeAccessor.GetRootMethod().Invoke(tree, new object[1]);
				var nodes = SyntaxNodeAccessor.DescendantNodesMethod().Invoke(root, new object[] { null, false }) as IEnumerable;
				if (nodes != null)
				{
					foreach (object node in nodes)
					{
						// Kept nodes stay in the tree's descendant order.
						if (IsSearchableElement(node))
						{
							result.Add(node);
						}
					}
				}
			}

			return result;
		}

		/// <summary>
		/// The declaration node itself comes first, followed by its members in declaration order.
		/// Nested type and enum declarations are expanded in place by recursion. A node of any
		/// unrecognized type yields an empty list.
		/// </summary>
		public List<object> FlattenMembers(object syntax)
		{
			List<object> result = new List<object>();

			Type type = syntax.GetType();
			// FirstNonNull is called on the ApiTopicWriter registered in the service manager
			// rather than on this instance.
			var service = (ApiTopicWriter)ServiceManager.Services.GetService(typeof(ApiTopicWriter));

			if (type == DelegateDeclarationCache.NodeType() ||
				type == DelegateStatementReflector.SyntaxType())
			{
				result.Add(syntax);
			}
			else if (type == CSharpEnumDeclarationSyntaxReflection.NodeType())
			{
				result.Add(syntax);

				var members = CSharpEnumDeclarationSyntaxReflection.MembersProperty().GetValue(syntax, null) as IEnumerable;

				if (members != null)
				{
					foreach (object item in members)
					{
						result.Add(item);
					}
				}
			}
			else if (type == EnumStatementReflector.SyntaxType())
			{
				result.Add(syntax);

				// In this statement form the members live on the parent enum block, so they are
				// read from the parent. A statement whose parent is not an enum block yields only
				// itself.
				var parent = SyntaxNodeAccessor.ParentProperty().GetValue(syntax, null);

				if (parent != null && parent.GetType() == EnumBlockSyntaxAccessor.EnumBlockSyntaxType())
				{
					var members = EnumBlockSyntaxAccessor.MembersProperty().GetValue(parent, null) as IEnumerable;

					if (members != null)
					{
						foreach (object item in members)
						{
							result.Add(item);
						}
					}
				}
			}
			else if (type == TypeDeclarationCache.NodeType() || type.IsSubclassOf(TypeDeclarationCache.NodeType()))
			{
				// The subclass test lets types derived from the declaration node type take this
				// branch as well.
				result.Add(syntax);

				var members = TypeDeclarationCache.Members().GetValue(syntax, null) as IEnumerable;

				if (members != null)
				{
					foreach (object item in members)
					{
						Type childType = item.GetType();

						// Nested enum and type declarations are recursed into, so their members
						// follow them in the list. All other members are added as they are.
						if (childType == CSharpEnumDeclarationSyntaxReflection.NodeType() ||
							childType == TypeDeclarationCache.NodeType() ||
							childType.IsSubclassOf(TypeDeclarationCache.NodeType()))
						{
							result.AddRange(FlattenMembers(item));
						}
						else
						{
							result.Add(item);
						}
					}
				}
			}
			else if (type == TypeStatementReflector.SyntaxType() || type.IsSubclassOf(TypeStatementReflector.SyntaxType()))
			{
				result.Add(syntax);

				// Here too the members belong to the parent block. Nothing beyond the statement is
				// added unless that parent is a type block or derives from one.
				var parent = SyntaxNodeAccessor.ParentProperty().GetValue(syntax, null);

				if (parent != null)
				{
					Type parentType = parent.GetType();

					if (parentType == TypeBlockReflector.SyntaxType() || parentType.IsSubclassOf(TypeBlockReflector.SyntaxType()))
					{
						var members = TypeBlockReflector.Members().GetValue(parent, null) as IEnumerable;

						if (members != null)
						{
							foreach (object item in members)
							{
								Type childType = item.GetType();

								if (childType == EnumBlockSyntaxAccessor.EnumBlockSyntaxType())
								{
									// Nested enum and type blocks are reduced by FirstNonNull to a
									// node that is then flattened recursively. A null result drops
									// the block.
									var statement = service.FirstNonNull(item);
									if (statement != null)
									{
										result.AddRange(FlattenMembers(statement));
									}
								}
								else if (childType == TypeBlockReflector.SyntaxType() ||
										 childType.IsSubclassOf(TypeBlockReflector.SyntaxType()))
								{
									var statement = service.FirstNonNull(item);
									if (statement != null)
									{
										result.AddRange(FlattenMembers(statement));
									}
								}
								else if (childType == EnumStatementReflector.SyntaxType() ||
										 childType == TypeStatementReflector.SyntaxType() ||
										 childType.IsSubclassOf(TypeStatementReflector.SyntaxType()))
								{
									result.AddRange(FlattenMembers(item));
								}
								else if (childType == VbMethodBlockSyntaxReflection.NodeType() ||
										 childType.IsSubclassOf(VbMethodBlockSyntaxReflection.NodeType()) ||
										 childType == VbConstructorBlockSyntaxReflection.NodeType() ||
										 childType.IsSubclassOf(VbConstructorBlockSyntaxReflection.NodeType()) ||
										 childType == VbPropertyBlockSyntaxReflection.NodeType() ||
										 childType.IsSubclassOf(VbPropertyBlockSyntaxReflection.NodeType()) ||
										 childType == EventBlockReflector.SyntaxType() ||
										 childType.IsSubclassOf(EventBlockReflector.SyntaxType()))
								{
									// Method, constructor, property and event blocks contribute
									// only the node FirstNonNull picks from them, not the block
									// itself. They add nothing when it returns null.
									var statement = service.FirstNonNull(item);
									if (statement != null)
									{
										result.Add(statement);
									}
								}
								else
								{
									result.Add(item);
								}
							}
						}
					}
				}
			}

			return result;
		}

		public object GetFirstElement(object symbol)
		{
			// Returns the first declaring syntax reference, or null when the property is not
			// enumerable or its Length is zero.
			var references = SymbolReflection.DeclaringSyntaxReferencesProperty().GetValue(symbol, null) as IEnumerable;

			if (references != null)
			{
				// Length is read by reflection, so the reference collection must expose an int
				// Length property.
				if ((int)ReflectionUtility.GetProperty("Length", references) > 0)
				{
					foreach (object item in references)
					{
						return item;
					}
				}
			}

			return null;
		}

		public IRegion GetRegion(object node)
		{
			// The node's own tree and span are used, so the region refers to the file that tree
			// belongs to.
			var syntaxTree = SyntaxNodeAccessor.SyntaxTreeProperty().GetValue(node, null);
			var span = SyntaxNodeAccessor.SpanProperty().GetValue(node, null);

			return GetRegion(syntaxTree, span);
		}

		public IRegion GetRegion(object syntaxTree, object span)
		{
			// GetLineSpan yields zero-based line and character positions for both ends of the
			// span.
			var location = SyntaxTreeAccessor.GetLineSpanMethod().Invoke(syntaxTree, new object[] { span, null });
			var startLocation = FileLinePositionSpanAccessor.StartLinePositionProperty().GetValue(location, null);
			var endLocation = FileLinePositionSpanAccessor.EndLinePositionProperty().GetValue(location, null);

			int startLine = (int)LinePositionAccessor.LineProperty().GetValue(startLocation, null);
			int startColumn = (int)LinePositionAccessor.CharacterProperty().GetValue(startLocation, null);
			int endLine = (int)LinePositionAccessor.LineProperty().GetValue(endLocation, null);
			int endColumn = (int)LinePositionAccessor.CharacterProperty().GetValue(endLocation, null);

			var parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));

			return parserService.CreateRegion(startLine + 1, startColumn + 1, -1, endLine + 1, endColumn + 1, -1);
		}

		/// <summary>
		/// Returns false for any object that is not a type symbol. Otherwise it returns true when
		/// the special type value equals 32 or the metadata name is Nullable`1.
		/// </summary>
		public bool IsNullableType(object type)
		{
			if (TypeSymbolAccessor.TypeSymbolType().IsAssignableFrom(type.GetType()))
			{
				if (((sbyte)TypeSymbolAccessor.SpecialTypeProperty().GetValue(type, null)) == 32)
				{
					return true;
				}
				if (((string)SymbolReflection.MetadataNameProperty().GetValue(type, null)) == "Nullable`1")
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Returns an empty string for a null reference. Otherwise it returns the reference's
		/// ToString text with one trailing "[missing]" removed.
		/// </summary>
		public string GetTrimmedName(object reference)
		{
			if (reference != null)
			{
				string owner = reference.ToString();
				if (owner != null)
				{
					// The length check leaves text that is exactly "[missing]" unchanged, while
					// "Foo[missing]" becomes "Foo".
					if (owner.Length > "[missing]".Length)
					{
						if (owner.EndsWith("[missing]"))
						{
							owner = owner.Substring(0, owner.Length - "[missing]".Length);
						}
					}
				}

				return owner;
			}

			return String.Empty;
		}

		/// <summary>
		/// Builds a flag set from the parameter symbol and returns it as an int; objects that are
		/// not parameter symbols yield None. Ref kind 1 maps to Ref and 2 maps to Out. The This,
		/// Optional and Params flags are added independently, so ref kind 2 with IsParams true
		/// gives Out | Params.
		/// </summary>
		public int GetParameterModifiers(object parameter)
		{
			ParameterModifier modifier = ParameterModifier.None;

			if (ParameterSymbolReflection.GetParameterSymbolType().IsAssignableFrom(parameter.GetType()))
			{
				byte refKind = (byte)ParameterSymbolReflection.GetRefKind().GetValue(parameter, null);

				if (refKind == 1)
				{
					modifier |= ParameterModifier.Ref;
				}

				if (refKind == 2)
				{
					modifier |= ParameterModifier.Out;
				}

				if ((bool)ParameterSymbolReflection.GetIsThis().GetValue(parameter, null))
				{
					modifier |= ParameterModifier.This;
				}

				if ((bool)ParameterSymbolReflection.GetIsOptional().GetValue(parameter, null))
				{
					modifier |= ParameterModifier.Optional;
				}

				if ((bool)ParameterSymbolReflection.GetIsParams().GetValue(parameter, null))
				{
					modifier |= ParameterModifier.Params;
				}
			}

			return (int)modifier;
		}

		/// <summary>
		/// Gets the document syntax tree.
		/// </summary>
		/// <param name="file">The project file to parse.</param>
		/// <param name="semanticModel">The semantic model of this file.</param>
		/// <returns>The syntax tree.</returns>
		public object LookupDocument(IProjectFile file, out object semanticModel)
		{
			// Each guard below returns null with semanticModel still null. Only a missing project
			// or document is logged.
			object result = null;
			semanticModel = null;

			var lookupService = (ProjectLookupService)ServiceManager.Services.GetService(typeof(ProjectLookupService));

			if (lookupService == null)
			{
				return result;
			}

			if (lookupService.GetOpenSolution() == null || file == null)
			{
				return result;
			}

			if (file.Project == null)
			{
				return result;
			}

			// The project is matched by name in the open solution, and the document by the file's
			// full name within that project.
			var project = lookupService.FindProjectByName(lookupService.GetOpenSolution(), file.Project.Name);
			if (project == null)
			{
				UnhandledExceptionManager.LogHandler("GetDocumentSyntaxTree: project is Null.");
				return result;
			}

			var document = lookupService.FindProjectByUniqueName(project, file.FullName);
			if (document == null)
			{
				UnhandledExceptionManager.LogHandler("GetDocumentSyntaxTree: document is Null.");
				return result;
			}

			// Reflection copies out-parameter values back into the argument array, so treeArgs[0]
			// and compilationArgs[0] hold the results after a true return.
			var treeArgs = new object[1];
			if ((bool)DocumentReflection.GetTryGetSyntaxTree().Invoke(document, treeArgs))
			{
				result = treeArgs[0];

				var compilationArgs = new object[1];
				if ((bool)ProjectReflection.GetTryGetCompilation().Invoke(project, compilationArgs))
				{
					var compilation = compilationArgs[0];
					// The semantic model is first taken from the project's compilation for this
					// tree. The false argument fills the method's second parameter.
					semanticModel = CompilationReflection.GetGetSemanticModel().Invoke(compilation, new object[] { result, false });
				}
			}

			// The fallbacks run whenever no model was obtained, including when no syntax tree was
			// found. In that case semanticModel may be set while the returned tree is null.
			if (semanticModel == null)
			{
				var modelArgs = new object[1];
				if ((bool)DocumentReflection.GetTryGetSemanticModel().Invoke(document, modelArgs))
				{
					semanticModel = modelArgs[0];
				}

				if (semanticModel == null)
				{
					// As a last step, a resolver generic over the semantic model type is
					// instantiated. Its first public method with three parameters is then invoked
					// with the document and two nulls.
					Type resolverType = typeof(IValueResolver<>).MakeGenericType(new Type[] { SemanticModelAccessor.SemanticModelType() });
					var resolver = Activator.CreateInstance(resolverType);

					foreach (MethodInfo method in resolverType.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod))
					{
						ParameterInfo[] parameters = method.GetParameters();
						if (parameters != null && parameters.Length == 3)
						{
							semanticModel = method.Invoke(resolver, new object[] { document, null, null });
							break;
						}
					}
				}
			}

			// Returns the syntax tree, or null when any guard fails or TryGetSyntaxTree returns
			// false.
			return result;
		}
	}
}
