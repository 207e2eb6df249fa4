/*
 * Collects the exception types that code creates in throw statements, with the text of their
 * constructor arguments, into a dictionary keyed by type name. All syntax and symbols are reached
 * through reflection for both C# and Visual Basic. CollectTopics scans a node (C#) or a collection
 * of nodes (Basic) and records each qualifying throw, directly or through CollectTopic. It then
 * follows each called symbol to its source file and recurses with that file's semantic model. The
 * processedChildren dictionary is shared across the whole recursion, so each called symbol is
 * followed once. The search helpers match descendant nodes by exact runtime type, and
 * ResolveTarget turns a file path into a semantic model.
 */
using System.Collections.Generic;
using System.Collections;
using System;
using System.Reflection;
using System.Text;
using TalreLio.Core.Services;
using TalreLio.GhostDoc;

namespace DocumentationMaintenance
{
	internal partial class ApiTopicWriter : AbstractService
	{
		/// <summary>
		/// A name thrown several times gets one list entry per throw, duplicates included. The
		/// semanticModel must belong to the tree of the nodes passed in, because symbols are looked
		/// up through it. The method returns without doing anything for null input or for a
		/// language other than the two handled.
		/// </summary>
		internal void CollectTopics(object semanticModel, object fileOrFolderOrCollection, CodeLanguage language, Dictionary<string, ICollection<string>> docables, Dictionary<object, object> processedChildren)
		{
			if (fileOrFolderOrCollection == null)
			{
				return;
			}
			if (language == CodeLanguage.CSharp)
			{
				if (fileOrFolderOrCollection != null)
				{
					// In the C# branch the input is one node, and its descendants are searched.
					IEnumerable throwStatements = FindMembersOfType(fileOrFolderOrCollection, ThrowStatementCache.NodeType());
					if (throwStatements != null)
					{
						foreach (object throwStatement in throwStatements)
						{
							object objectCreation = FindFirstOfType(throwStatement, ObjectCreationCache.NodeType());
							// Only the first descendant of the object-creation node type is
							// checked. If its raw kind is not 8649, the whole throw is skipped,
							// even when a later creation would match.
							if (objectCreation != null && (int)SyntaxNodeAccessor.RawKindProperty().GetValue(objectCreation, null) == 8649)
							{
								object typeSyntax = ObjectCreationCache.Type().GetValue(objectCreation, null);
								if (typeSyntax != null)
								{
									// The written type text is the default key. When the symbol
									// bound to that type syntax has kind 9, the key becomes the
									// trimmed name of its containing type.
									string itemName = typeSyntax.ToString();
									object symbolInfo = ModelExtensionsReflection.GetGetSymbolInfo().Invoke(null, new object[] { semanticModel, typeSyntax, null });
									if (symbolInfo != null)
									{
										object symbol = SymbolInfoReflection.GetSymbol().GetValue(symbolInfo, null);
										if (symbol != null)
										{
											if ((int)SymbolReflection.KindProperty().GetValue(symbol, null) == 9)
											{
												itemName = GetTrimmedName(SymbolReflection.ContainingTypeProperty().GetValue(symbol, null));
											}
										}
										// Without an argument list the empty string is still
										// added, so a throw with no arguments is still recorded
										// under its name.
										string exceptions = string.Empty;
										object argumentList = ObjectCreationCache.ArgumentList().GetValue(objectCreation, null);
										if (argumentList != null)
										{
											IEnumerable arguments = ArgumentListCache.Arguments().GetValue(argumentList, null) as IEnumerable;
											if (arguments != null)
											{
												// Each argument is trimmed of whitespace, then of
												// double quotes at both ends, and the results are
												// joined with ", ". For example, the arguments "Bad
												// value" and nameof(x) give Bad value, nameof(x).
												StringBuilder collectedExceptions = new StringBuilder();
												foreach (object e in arguments)
												{
													if (collectedExceptions.Length > 0)
														collectedExceptions.Append(", ");
													string text = e.ToString();
													text = text.Trim();
													text = text.Trim(new char[] { '"', });
													collectedExceptions.Append(text);
												}
												exceptions = collectedExceptions.ToString();
											}
										}
										// The list for an existing key is appended to; a new key
										// gets a fresh List holding this one entry.
										if (docables.ContainsKey(itemName))
										{
											(docables)[itemName].Add(exceptions);
										}
										else
										{
											List<string> documentables = new List<string>();
											documentables.Add(exceptions);
											docables.Add(itemName, documentables);
										}
									}
								}
							}
						}
					}
					// Each invocation whose symbol resolves is followed to the files that declare
					// the called member, and throws there are collected too.
					IEnumerable invocations = FindMembersOfType(fileOrFolderOrCollection, InvocationExpressionCache.NodeType());
					if (invocations != null)
					{
						foreach (object invocation in invocations)
						{
							object symbolInfo = ModelExtensionsReflection.GetGetSymbolInfo().Invoke(null, new object[] { semanticModel, invocation, null });
							if (symbolInfo != null)
							{
								object symbol = SymbolInfoReflection.GetSymbol().GetValue(symbolInfo, null);
								if (symbol != null)
								{
									// The symbol is marked before recursing, so a method that
									// calls itself, or two methods that call each other, do not
									// recurse without end.
									if (!(processedChildren).ContainsKey(symbol))
									{
										(processedChildren).Add(symbol, symbol);
										IEnumerable locations = SymbolReflection.LocationsProperty().GetValue(symbol, null) as IEnumerable;
										if (locations != null)
										{
											foreach (object location in locations)
											{
												object sourceTree = LocationAccessor.SourceTreeProperty().GetValue(location, null);
												if (sourceTree != null)
												{
													// The service is looked up again for each location.
													// When no solution is open, the location is skipped.
													ProjectLookupService projectLookupService = (ProjectLookupService)ServiceManager.Services.GetService(typeof(ProjectLookupService));
													if (projectLookupService.GetOpenSolution() != null)
													{
														string filePath = SyntaxTreeAccessor.FilePathProperty().GetValue(sourceTree, null) as string;
														// The semantic model of the declaring document
														// replaces the caller's model in the recursive call,
														// since the declaration nodes belong to that
														// document's tree.
														object container = ResolveTarget(projectLookupService.GetOpenSolution(), filePath);
														if (container != null)
														{
															IEnumerable references = SymbolReflection.DeclaringSyntaxReferencesProperty().GetValue(symbol, null) as IEnumerable;
															if (references != null)
															{
																foreach (object reference in references)
																{
																	// Each declaring reference yields its declaration
																	// node without cancellation. Only that node is
																	// searched here, not the whole file as in the Basic
																	// branch.
																	object declaration = SyntaxReferenceReflection.GetGetSyntax().Invoke(reference, new object[] { System.Threading.CancellationToken.None });
																	CollectTopics(container, declaration, language, docables, processedChildren);
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			else if (language == CodeLanguage.Basic)
			{
				// In the Basic branch the input must be enumerable, and input that is not does
				// nothing. That is why the recursive call below wraps the root in an array.
				IEnumerable fileCollection = fileOrFolderOrCollection as IEnumerable;
				if (fileCollection != null)
				{
					foreach (object codeFileOrFolder in fileCollection)
					{
						// A top-level node that is itself a throw statement is recorded here,
						// apart from the throws found among its descendants.
						if (codeFileOrFolder.GetType() == ThrowStatementReflector.SyntaxType())
						{
							CollectTopic(semanticModel, docables, codeFileOrFolder);
						}
						IEnumerable children = FindMembersOfType(codeFileOrFolder, ThrowStatementReflector.SyntaxType());
						if (children != null)
						{
							foreach (object codeFile in children)
							{
								CollectTopic(semanticModel, docables, codeFile);
							}
						}
					}
					// This second pass over the same collection follows call statements only after
					// all throws in the collection have been recorded.
					foreach (object codeFileOrFolder in fileCollection)
					{
						IEnumerable callStatements = FindMembersOfType(codeFileOrFolder, CallStatementReflector.SyntaxType());
						if (callStatements != null)
						{
							foreach (object callStatement in callStatements)
							{
								object symbolInfo = ModelExtensionsReflection.GetGetSymbolInfo().Invoke(null, new object[] { semanticModel, callStatement, null });
								if (symbolInfo != null)
								{
									object symbol = SymbolInfoReflection.GetSymbol().GetValue(symbolInfo, null);
									if (symbol != null)
									{
										if (!(processedChildren).ContainsKey(symbol))
										{
											(processedChildren).Add(symbol, symbol);
											IEnumerable locations = SymbolReflection.LocationsProperty().GetValue(symbol, null) as IEnumerable;
											if (locations != null)
											{
												foreach (object location in locations)
												{
													object sourceTree = LocationAccessor.SourceTreeProperty().GetValue(location, null);
													if (sourceTree != null)
													{
														ProjectLookupService projectLookupService = (ProjectLookupService)ServiceManager.Services.GetService(typeof(ProjectLookupService));
														if (projectLookupService.GetOpenSolution() != null)
														{
															string filePath = SyntaxTreeAccessor.FilePathProperty().GetValue(sourceTree, null) as string;
															object container = ResolveTarget(projectLookupService.GetOpenSolution(), filePath);
															if (container != null)
															{
																// TryGetRoot returns the root through its out slot,
																// rootArguments[0]. When it returns false, this call
																// target is skipped.
																object syntaxTree = SemanticModelAccessor.SyntaxTreeProperty().GetValue(container, null);
																object[] rootArguments = new object[1];
																if ((bool)SyntaxTreeAccessor.TryGetRootMethod().Invoke(syntaxTree, rootArguments))
																{
																	object root = rootArguments[0];
																	// The file root is passed on, so throws anywhere
																	// in that file are collected, not only those in
																	// the called method.
																	CollectTopics(container, new object[] { root }, language, docables, processedChildren);
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Handles one Basic throw statement the same way the C# branch does, but with the Basic
		/// reflector types and a raw kind of 297 for the creation node.
		/// </summary>
		private void CollectTopic(object semanticModel, Dictionary<string, ICollection<string>> docables, object item)
		{
			object objectCreation = FindFirstOfType(item, ObjectCreationReflector.SyntaxType());
			if (objectCreation != null)
			{
				if ((int)SyntaxNodeAccessor.RawKindProperty().GetValue(objectCreation, null) == 297)
				{
					object typeSyntax = ObjectCreationReflector.Type().GetValue(objectCreation, null);
					if (typeSyntax != null)
					{
						string itemName = typeSyntax.ToString();
						object symbolInfo = ModelExtensionsReflection.GetGetSymbolInfo().Invoke(null, new object[] { semanticModel, typeSyntax, null });
						if (symbolInfo != null)
						{
							object symbol = SymbolInfoReflection.GetSymbol().GetValue(symbolInfo, null);
							if (symbol != null)
							{
								if ((int)SymbolReflection.KindProperty().GetValue(symbol, null) == 9)
								{
									itemName = GetTrimmedName(SymbolReflection.ContainingTypeProperty().GetValue(symbol, null));
								}
							}
							string exceptions = string.Empty;
							object argumentList = ObjectCreationReflector.ArgumentList().GetValue(objectCreation, null);
							if (argumentList != null)
							{
								IEnumerable arguments = ArgumentListReflector.Arguments().GetValue(argumentList, null) as IEnumerable;
								if (arguments != null)
								{
									StringBuilder collectedExceptions = new StringBuilder();
									foreach (object e in arguments)
									{
										if (collectedExceptions.Length > 0)
											collectedExceptions.Append(", ");
										string text = e.ToString();
										text = text.Trim();
										text = text.Trim(new char[] { '"', });
										collectedExceptions.Append(text);
									}
									exceptions = collectedExceptions.ToString();
								}
							}
							if (docables.ContainsKey(itemName))
							{
								(docables)[itemName].Add(exceptions);
							}
							else
							{
								List<string> documentables = new List<string>();
								documentables.Add(exceptions);
								docables.Add(itemName, documentables);
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Matches on exact runtime type, so a node of a derived type is not returned. Returns an
		/// empty list, not null, when the descendant enumeration is unavailable.
		/// </summary>
		private static List<object> FindMembersOfType(object collection, Type type)
		{
			List<object> items = new List<object>();
			// The descendant method is called with null and false as its two arguments.
			IEnumerable interfaceCollection = SyntaxNodeAccessor.DescendantNodesMethod().Invoke(collection, new object[] { null, false }) as IEnumerable;
			if (interfaceCollection != null)
			{
				foreach (object obj in interfaceCollection)
				{
					if (obj.GetType() == type)
					{
						items.Add(obj);
					}
				}
			}
			return items;
		}
		/// <summary>
		/// Returns the first node in descendant enumeration order whose runtime type equals the
		/// given type, or null when none matches.
		/// </summary>
		private static object FindFirstOfType(object collection, Type type)
		{
			object obj = null;
			IEnumerable interfaceCollection = SyntaxNodeAccessor.DescendantNodesMethod().Invoke(collection, new object[] { null, false }) as IEnumerable;
			if (interfaceCollection != null)
			{
				foreach (object item in interfaceCollection)
				{
					if (item.GetType() == type)
					{
						obj = item;
						break;
					}
				}
			}
			return obj;
		}
		/// <summary>
		/// Returns null when no document in the solution matches the file path.
		/// </summary>
		private static object ResolveTarget(object solution, string filePath)
		{
			object document = FindNodeInTree(solution, filePath);
			if (document != null)
			{
				object[] arguments = new object[1];
				// The semantic model is first sought through the document's try-get method, which
				// fills its out slot, arguments[0].
				if ((bool)DocumentReflection.GetTryGetSemanticModel().Invoke(document, arguments))
				{
					return arguments[0];
				}
				// Otherwise an IValueResolver is closed over the semantic model type and created
				// with its parameterless constructor.
				Type resolverType = typeof(IValueResolver<>).MakeGenericType(new Type[] { SemanticModelAccessor.SemanticModelType(), });
				object resolver = Activator.CreateInstance(resolverType);
				// Only the first public instance method with three parameters is invoked, with the
				// document and two nulls. If that call returns null, the loop stops and null is
				// returned.
				foreach (MethodInfo methodInfo in resolverType.GetMethods(BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance))
				{
					ParameterInfo[] parameters = methodInfo.GetParameters();
					if (parameters != null && parameters.Length == 3)
					{
						object value = methodInfo.Invoke(resolver, new object[] { document, null, null, });
						if (value != null)
						{
							return value;
						}
						else
						{
							break;
						}
					}
				}
			}
			return null;
		}
	}
}
