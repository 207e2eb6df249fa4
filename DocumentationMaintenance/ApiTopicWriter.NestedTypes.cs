/*
 * Locates documents in a solution by file path, works out a symbol's effective accessibility,
 * cleans up documentation comment text and orders members. All of it works through reflection over
 * values typed as object. Solution, project, document, symbol and syntax node members are reached
 * only through the reflection accessor classes. The two name comparers need an ApiTopicWriter
 * registered in ServiceManager to work, while MemberSource just leaves its Symbol null without
 * one.
 */
namespace DocumentationMaintenance
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using TalreLio.CodeObjectModel.Reflection;
	using TalreLio.Core.Services;
	using TalreLio.GhostDoc;

	internal partial class ApiTopicWriter : AbstractService
	{
		/// <summary>
		/// Walks the solution's projects in order and returns the first document whose path
		/// matches. Returns null when the solution or its project list is null, or when nothing
		/// matches.
		/// </summary>
		private static object FindNodeInTree(object solution, string filePath)
		{
			if (solution != null)
			{
				IEnumerable projects = SolutionReflection.GetProjects().GetValue(solution, null) as IEnumerable;
				if (projects != null)
				{
					foreach (object project in projects)
					{
						object document = FindNodeByName(project, filePath);
						if (document != null)
						{
							return document;
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Performs the same search as FindNodeInTree and returns the first matching document
		/// across the projects, or null.
		/// </summary>
		private static object FindNodeInSubtree(object solution, string filePath)
		{
			if (solution != null)
			{
				IEnumerable projects = SolutionReflection.GetProjects().GetValue(solution, null) as IEnumerable;
				if (projects != null)
				{
					foreach (object project in projects)
					{
						object document = FindNodeByName(project, filePath);
						if (document != null)
						{
							return document;
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the project that owns the first matching document, not the document itself, or
		/// null when none matches.
		/// </summary>
		private static object FindParentOfNode(object solution, string filePath)
		{
			if (solution != null)
			{
				IEnumerable projects = SolutionReflection.GetProjects().GetValue(solution, null) as IEnumerable;
				if (projects != null)
				{
					foreach (object project in projects)
					{
						if (FindNodeByName(project, filePath) != null)
						{
							return project;
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Scans the project's documents for a path equal to filePath, ignoring case under the
		/// current culture. A document with a null path never matches, and neither does a null
		/// filePath.
		/// </summary>
		private static object FindNodeByName(object project, string filePath)
		{
			IEnumerable documents = ProjectReflection.GetDocuments().GetValue(project, null) as IEnumerable;
			if (documents != null)
			{
				foreach (object document in documents)
				{
					string documentPath = DocumentReflection.GetFilePath().GetValue(document, null) as string;
					if (documentPath != null && filePath != null)
					{
						// Only paths of equal length reach the culture-aware comparison.
						if (documentPath.Length == filePath.Length)
						{
							if (string.Compare(documentPath, filePath, StringComparison.CurrentCultureIgnoreCase) == 0)
							{
								return document;
							}
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Combines the symbol's declared accessibility with that of each enclosing type. It
		/// recurses outward through ContainingType until it reaches a type with no container,
		/// narrowing the result at every level through MergeModifiers. A null symbol yields the
		/// default value.
		/// </summary>
		private MemberModifiers ResolveModifiers(object symbol)
		{
			if (symbol != null)
			{
				MemberModifiers modifiers = GetMemberModifiers(symbol, (int)SymbolReflection.DeclaredAccessibilityProperty().GetValue(symbol, null));
				object containingType = SymbolReflection.ContainingTypeProperty().GetValue(symbol, null);
				if (containingType != null)
				{
					MemberModifiers containingModifiers = ResolveModifiers(containingType);
					return MergeModifiers(modifiers, containingModifiers);
				}
				return modifiers;
			}
			return default(MemberModifiers);
		}

		/// <summary>
		/// Narrows a, the member's modifiers, by b, the containing type's. For example, a Public
		/// member in an Internal type gives Internal, and a Protected member in a ProtectedInternal
		/// type gives ProtectedInternal. When the two are equal, or a matches none of the listed
		/// cases (as with Private), a is returned unchanged.
		/// </summary>
		private static MemberModifiers MergeModifiers(MemberModifiers a, MemberModifiers b)
		{
			if (b != a)
			{
				if ((a & MemberModifiers.Public) == MemberModifiers.Public)
				{
					if ((b & MemberModifiers.Private) == MemberModifiers.Private)
					{
						return MemberModifiers.Private;
					}

					if ((b & (MemberModifiers.Protected | MemberModifiers.Internal)) == (MemberModifiers.Protected | MemberModifiers.Internal))
					{
						return MemberModifiers.Protected | MemberModifiers.Internal;
					}

					if ((b & MemberModifiers.Protected) == MemberModifiers.Protected)
					{
						return MemberModifiers.Protected;
					}

					if ((b & MemberModifiers.Internal) == MemberModifiers.Internal)
					{
						return MemberModifiers.Internal;
					}
				}
				else if ((a & (MemberModifiers.Protected | MemberModifiers.Internal)) == (MemberModifiers.Protected | MemberModifiers.Internal))
				{
					if ((b & MemberModifiers.Private) == MemberModifiers.Private)
					{
						return MemberModifiers.Private;
					}

					if ((b & MemberModifiers.Internal) == MemberModifiers.Internal)
					{
						return MemberModifiers.Internal;
					}
				}
				else if ((a & MemberModifiers.Internal) == MemberModifiers.Internal)
				{
					if ((b & MemberModifiers.Private) == MemberModifiers.Private)
					{
						return MemberModifiers.Private;
					}
				}
				else if ((a & MemberModifiers.Protected) == MemberModifiers.Protected)
				{
					if ((b & MemberModifiers.Private) == MemberModifiers.Private)
					{
						return MemberModifiers.Private;
					}

					if ((b & (MemberModifiers.Protected | MemberModifiers.Internal)) == (MemberModifiers.Protected | MemberModifiers.Internal))
					{
						return MemberModifiers.Protected | MemberModifiers.Internal;
					}

					if ((b & MemberModifiers.Internal) == MemberModifiers.Internal)
					{
						return MemberModifiers.Internal;
					}
				}
			}

			return a;
		}

		/// <summary>
		/// Strips the C# or VB doc-comment prefix from each line and rejoins the lines with
		/// Environment.NewLine. It can also wrap the result in a doc element, with a line break
		/// after the opening tag and before the closing one. Null or empty input returns an empty
		/// string.
		/// </summary>
		private static string NormalizeDocComment(string comment, CodeLanguage language, bool wrapInDocElement)
		{
			if (!string.IsNullOrEmpty(comment))
			{
				// Environment.NewLine is listed first, so where it matches, Split uses it instead
				// of a shorter separator that starts at the same position.
				string[] lines = comment.Split(new string[] {
					Environment.NewLine,
					"\n",
					"\r"
				}, StringSplitOptions.None);
				if (lines != null)
				{
					for (int index = 0; index < lines.Length; index++)
					{
						string line = lines[index].Trim();
						switch (language)
						{
							case CodeLanguage.CSharp:
								// A trimmed line of three characters or fewer, such as a bare
								// "///", keeps its original untrimmed text.
								if (line.Length <= 3)
								{
									continue;
								}

								// Lines without the prefix also keep their original untrimmed
								// text.
								if (!line.StartsWith("///"))
								{
									continue;
								}

								// "///   <summary>" becomes "<summary>". Any language other than
								// C# or VB leaves every line untouched.
								lines[index] = line.Substring(3).Trim();
								continue;
							case CodeLanguage.Basic:
								{
									// Visual Basic follows the same rule: only trimmed lines
									// longer than three characters that start with ''' are
									// rewritten.
									if (line.Length > 3)
									{
										if (line.StartsWith("'''"))
										{
											lines[index] = line.Substring(3).Trim();
										}
									}

									continue;
								}
						}
					}

					comment = string.Join(Environment.NewLine, lines);
				}

				if (wrapInDocElement)
				{
					return string.Format("<doc>{0}{1}{2}</doc>", Environment.NewLine, comment, Environment.NewLine);
				}

				return comment;
			}

			return string.Empty;
		}

		/// <summary>
		/// Keeps only the members whose runtime type is assignable to the type-symbol type and
		/// returns them sorted by full name. A null input is returned as is.
		/// </summary>
		private IEnumerable FilterAndSortMembers(IEnumerable members)
		{
			if (members != null)
			{
				List<object> result = new List<object>();
				foreach (object member in members)
				{
					if (TypeSymbolAccessor.TypeSymbolType().IsAssignableFrom(member.GetType()))
					{
						result.Add(member);
					}
				}

				result.Sort(new SymbolSortComparer());
				return result;
			}
			return members;
		}

		/// <summary>
		/// Nothing is set up when the service starts, and nothing is released when it unloads.
		/// </summary>
		public override void InitializeService()
		{
		}

		public override void UnloadService()
		{
		}

		/// <summary>
		/// Orders syntax nodes by their Span values, calling the span's CompareTo through
		/// reflection.
		/// </summary>
		internal class MemberComparer : IComparer<object>
		{
			public MemberComparer()
			{
			}

			public int Compare(object member1, object member2)
			{
				object span1 = SyntaxNodeAccessor.SpanProperty().GetValue(member1, null);
				object span2 = SyntaxNodeAccessor.SpanProperty().GetValue(member2, null);
				return (int)TextSpanReflection.GetCompareTo().Invoke(span1, new object[] {
					span2
				});
			}
		}

		/// <summary>
		/// Orders symbols by the full name that the registered ApiTopicWriter builds, using
		/// culture-sensitive string comparison.
		/// </summary>
		internal class SymbolNameComparer : IComparer<object>
		{
			public SymbolNameComparer()
			{
			}

			public int Compare(object symbol1, object symbol2)
			{
				ApiTopicWriter writer = (ApiTopicWriter)ServiceManager.Services.GetService(typeof(ApiTopicWriter));
				string name1 = writer.BuildFullName(symbol1);
				string name2 = writer.BuildFullName(symbol2);
				return string.Compare(name1, name2);
			}
		}

		/// <summary>
		/// Used by FilterAndSortMembers to order symbols. It compares the full names built by the
		/// registered ApiTopicWriter with culture-sensitive comparison.
		/// </summary>
		internal class SymbolSortComparer : IComparer<object>
		{
			public SymbolSortComparer()
			{
			}

			public int Compare(object symbol1, object symbol2)
			{
				ApiTopicWriter writer = (ApiTopicWriter)ServiceManager.Services.GetService(typeof(ApiTopicWriter));
				string name1 = writer.BuildFullName(symbol1);
				string name2 = writer.BuildFullName(symbol2);
				return string.Compare(name1, name2);
			}
		}

		/// <summary>
		/// Pairs a semantic model with the symbol that the writer resolves from a node through that
		/// model.
		/// </summary>
		internal class MemberSource
		{
			private object semanticModel;
			private object symbol;

			public MemberSource()
			{
			}

			/// <summary>
			/// The model is stored even when null. Symbol stays null when no model is given or when
			/// no ApiTopicWriter is registered.
			/// </summary>
			public MemberSource(object node, object model)
			{
				SemanticModel = model;
				if (model != null)
				{
					ApiTopicWriter writer = (ApiTopicWriter)ServiceManager.Services.GetService(typeof(ApiTopicWriter));
					if (writer != null)
					{
						Symbol = writer.ResolveValue(node, model);
					}
				}
			}

			public object SemanticModel
			{
				get
				{
					return semanticModel;
				}
				set
				{
					semanticModel = value;
				}
			}

			public object Symbol
			{
				get
				{
					return symbol;
				}
				set
				{
					symbol = value;
				}
			}
		}

		private class IValueResolver<T>
		{
			public IValueResolver()
			{
			}

			public object Resolve(object first, object second, object third)
			{
				return null;
			}
		}

		private class ICommentRenderer<T>
		{
			public ICommentRenderer()
			{
			}

			public object ResolveWithFlag(object source, string text, bool flag)
			{
				return null;
			}
		}
	}
}
