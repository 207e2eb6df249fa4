/*
 * Gathers documentation text for help-file generation into a caller-owned dictionary. The
 * dictionary maps code elements (namespaces, types, type declarations, members or EnvDTE
 * code-model objects) to StringBuilders holding their comment text. CollectFileDocumentation fills
 * it from one parsed compilation unit: it first registers the elements that pass the visibility
 * and tag settings, then appends each XML comment found in the file's source text.
 * CollectCodeElement and CollectCodeElements instead walk the EnvDTE code model and take each
 * element's DocComment. Both routes read the same solution properties for access levels and tags,
 * and a comment containing an exclude tag keeps or removes its element's entry. The static file
 * buffer, the namespace-declaration cache and the lazily built virtual namespace are shared by
 * every call, and the cache keeps its entries until ClearNamespaceCache runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using EnvDTE;
using EnvDTE80;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;
using TalreLio.GhostDoc;
using TalreLio.Refactoring.Commands;
using TalreLio.Spelling.Services;

namespace DocumentationMaintenance
{
	internal static class HelpFileBuilder
	{
		private static INamespace virtualNamespace;
		/// <summary>
		/// Each entry pairs a regex at index 0 with a format string at index 1 for
		/// ReplaceReferenceTags; entries 0 and 2 fill two placeholders from the value and valueText
		/// groups, the others fill one from value.
		/// </summary>
		private static readonly string[][] ReferencePatterns =
		{
		};
		/// <summary>
		/// Same layout as ReferencePatterns, used by ReplaceCodeTags; there only entry 0 fills two
		/// placeholders.
		/// </summary>
		private static readonly string[][] CodePatterns =
		{
		};
		/// <summary>
		/// Matches an empty exclude element with any whitespace inside the brackets, such as
		/// "&lt;exclude/&gt;" or "&lt; exclude /&gt;". A comment containing it keeps its element
		/// out of the dictionary.
		/// </summary>
		private static readonly Regex ExcludeRegex = new Regex("<\\s*exclude\\s*/>", RegexOptions.Compiled);
		/// <summary>
		/// Shared buffer with the full text of the file being processed. CollectFileDocumentation
		/// reloads it on each call, and GetCommentText and the parser-model HasMatchingTag slice
		/// comment text out of it by offset, so it reflects only the most recently loaded file.
		/// </summary>
		private static readonly StringBuilder FileContent = new StringBuilder(1048576);
		/// <summary>
		/// Records, per namespace, the one declaration whose comments are accepted, so a namespace
		/// declared in several places takes its text from a single declaration; entries persist
		/// across files until ClearNamespaceCache.
		/// </summary>
		private static Dictionary<INamespace, INamespaceDeclaration> namespaceDeclarations = new Dictionary<INamespace, INamespaceDeclaration>();

		private static INamespace VirtualNamespace
		{
			get
			{
				// Built once from the parser's global namespace and reused, so every
				// namespace-less type from any call lands in the same virtual namespace.
				if (virtualNamespace == null)
				{
					IParserService parserService = (IParserService)ServiceManager.Services.GetService(
						typeof(IParserService));
					virtualNamespace = parserService.CreateVirtualNamespace(parserService.GlobalNamespace);
				}
				return virtualNamespace;
			}
		}

		internal static void ClearNamespaceCache()
		{
			// Empties the shared per-namespace declaration map so that the next run starts with no
			// recorded declarations.
			if (namespaceDeclarations != null)
			{
				namespaceDeclarations.Clear();
			}
		}

		internal static void AppendMemberComments(IDictionary<object, StringBuilder> documentation,
			IDictionary<IType, ITypeDeclaration> typeDeclarations, ICompilationUnit unit,
			CodeLanguage language, object element)
		{
			// First makes sure each container of the element has an entry: the namespace of a
			// type, the namespace of a declaration's type, or for a member its owning type and
			// that type's namespace. Then it adds the element itself with its stripped XML
			// comment. Existing entries are never overwritten, so a second call for the same
			// element keeps the first text.
			if (unit == null)
			{
				return;
			}
			if (element == null)
			{
				return;
			}
			if (element is IType && ((IType)element).Namespace != null)
			{
				if (!documentation.ContainsKey(((IType)element).Namespace))
				{
					documentation.Add(((IType)element).Namespace, new StringBuilder());
				}
			}
			else if (element is ITypeDeclaration && ((ITypeDeclaration)element).Parent != null
				&& ((ITypeDeclaration)element).Parent.Namespace != null)
			{
				if (!documentation.ContainsKey(((ITypeDeclaration)element).Parent.Namespace))
				{
					documentation.Add(((ITypeDeclaration)element).Parent.Namespace, new StringBuilder());
				}
			}
			else if (element is IMember && ((IMember)element).Parent != null)
			{
				if (!documentation.ContainsKey(((IMember)element).Parent))
				{
					documentation.Add(((IMember)element).Parent, new StringBuilder());
				}
				if (((IMember)element).Parent.Namespace != null)
				{
					if (!documentation.ContainsKey(((IMember)element).Parent.Namespace))
					{
						documentation.Add(((IMember)element).Parent.Namespace, new StringBuilder());
					}
				}
			}
			if (element is ITypeDeclaration)
			{
				// For a declaration of an enum, each enum member also gets an entry seeded with
				// its own XML comment; members that already have an entry are left as they are.
				if (((ITypeDeclaration)element).Parent is IEnum)
				{
					IEnum enumType = (IEnum)((ITypeDeclaration)element).Parent;
					int index = 0;
					while (index < enumType.Members.Count)
					{
						if (!documentation.ContainsKey(enumType.Members[index]))
						{
							string memberText = string.Empty;
							CommentCollection memberComments = unit.GetXmlComment(enumType.Members[index]);
							if (memberComments != null)
							{
								memberText = StripCommentPrefixes(memberComments.GetText(), language);
							}
							documentation.Add(enumType.Members[index], new StringBuilder(memberText));
						}
						index++;
					}
				}
			}
			// The element's own entry starts with its stripped comment text, or empty text when
			// the unit holds no comment for it.
			if (!documentation.ContainsKey(element))
			{
				string text = string.Empty;
				CommentCollection comments = unit.GetXmlComment(element);
				if (comments != null)
				{
					text = StripCommentPrefixes(comments.GetText(), language);
				}
				documentation.Add(element, new StringBuilder(text));
			}
		}

		internal static void CollectFileDocumentation(IDictionary<object, StringBuilder> documentation,
			IDictionary<IType, ITypeDeclaration> typeDeclarations, IDictionary<string, object> properties,
			ICompilationUnit unit, CodeLanguage language, bool documentAll)
		{
			// When tags are on, comments on elements that have no entry yet are dropped instead of
			// creating new entries.
			bool tagsEnabled = ((SolutionPropertyService)ServiceManager.Services.GetService(
				typeof(SolutionPropertyService))).GetProperty("HelpFileTagsEnabled", false);
			// The buffer is cleared and reloaded before CollectTypesAndMembers because tag
			// matching inside it reads comment text from this buffer by offset.
			FileContent.Length = 0;
			FileUtilityService.GetProjectItemContent(unit.ProjectFile, FileContent);
			// Registers the elements this file should document, each with an empty builder, so the
			// comment loop below appends to them.
			CollectTypesAndMembers(documentation, typeDeclarations, properties, unit, language, documentAll);
			CommentCollection comments = unit.XmlComments;
			if (comments == null)
			{
				return;
			}
			// Lists elements whose comment held an exclude tag; once an element is listed, its
			// later comments are skipped so the removed entry is not created again.
			Dictionary<object, object> excluded = new Dictionary<object, object>();
			for (int count = comments.Count, index = 0; index < count; index++)
			{
				IComment comment = comments[index];
				object parent = comment.Parent;
				if (parent == null)
				{
					continue;
				}
				// For a partial type, a comment may sit on a different declaration than the one
				// recorded in typeDeclarations; it is redirected to the recorded declaration so
				// all of the type's text collects in one entry.
				if (parent is ITypeDeclaration)
				{
					if (typeDeclarations.ContainsKey(((ITypeDeclaration)parent).Parent))
					{
						if ((object)typeDeclarations[((ITypeDeclaration)parent).Parent] != parent)
						{
							parent = typeDeclarations[((ITypeDeclaration)parent).Parent];
						}
					}
				}
				// Namespace comments are keyed by the namespace itself. Once a declaration is
				// recorded for a namespace, comments from its other declarations are skipped; a
				// declaration is recorded only when the namespace's entry already has some text.
				if (parent is INamespaceDeclaration)
				{
					INamespaceDeclaration declaration = (INamespaceDeclaration)parent;
					INamespace ns = declaration.GetNamespace(language != CodeLanguage.Basic);
					if (ns != null)
					{
						if (namespaceDeclarations.ContainsKey(ns))
						{
							if (namespaceDeclarations[ns] != declaration)
							{
								continue;
							}
						}
						if (documentation.ContainsKey(ns))
						{
							if (!namespaceDeclarations.ContainsKey(ns))
							{
								if (documentation[ns].Length > 0)
								{
									namespaceDeclarations.Add(ns, declaration);
								}
							}
						}
						parent = ns;
					}
				}
				if (excluded.ContainsKey(parent))
				{
					continue;
				}
				// For an element that already has an entry, two spaces, the comment with its line
				// prefixes removed and a newline are appended. If the comment has an exclude tag,
				// the whole entry is removed instead and the element is listed as excluded.
				if (documentation.ContainsKey(parent))
				{
					StringBuilder text = documentation[parent];
					text.Append("  ");
					string commentText = StripCommentPrefixes(GetCommentText(FileContent, comment), language);
					if (ExcludeRegex.IsMatch(commentText))
					{
						if (!excluded.ContainsKey(parent))
						{
							excluded.Add(parent, null);
						}
						documentation.Remove(parent);
					}
					else
					{
						text.Append(commentText);
						text.Append(Environment.NewLine);
					}
				}
				else if (!tagsEnabled)
				{
					// An element without an entry gets one only when tags are off and its access
					// level is documented; its new text starts with a newline before the same
					// two-space indent.
					if (!IsExcludedByVisibility(parent, documentAll))
					{
						StringBuilder text = new StringBuilder(Environment.NewLine);
						text.Append("  ");
						string commentText = StripCommentPrefixes(GetCommentText(FileContent, comment), language);
						if (ExcludeRegex.IsMatch(commentText))
						{
							if (!excluded.ContainsKey(parent))
							{
								excluded.Add(parent, null);
							}
							documentation.Remove(parent);
						}
						else
						{
							text.Append(commentText);
							text.Append(Environment.NewLine);
							documentation.Add(parent, text);
						}
					}
				}
			}
		}

		internal static void CollectCodeElement(IDictionary<object, StringBuilder> documentation, CodeElement element,
			CodeLanguage language, bool documentAll)
		{
			// Entry point for the EnvDTE code model. Excluded elements are skipped, a type and its
			// namespace get entries through CollectTypeDocumentation, and the element's children
			// are then passed to CollectCodeElements, which calls back here for nested namespaces
			// and types.
			if (element == null)
			{
				return;
			}
			CodeElements members = null;
			// For a class, interface, struct, delegate, property, event, variable or function this
			// check also drops elements whose file is not part of the project.
			if (IsExcludedElement(element, documentAll))
			{
				return;
			}
			CodeNamespace codeNamespace = element as CodeNamespace;
			if (codeNamespace != null)
			{
				members = codeNamespace.Members;
			}
			CodeClass2 codeClass = element as CodeClass2;
			// Types with an external info location are neither documented nor walked.
			if (codeClass != null && codeClass.InfoLocation != vsCMInfoLocation.vsCMInfoLocationExternal)
			{
				// codeNamespace is passed by reference so the call can replace it with the type's
				// own namespace.
				CollectTypeDocumentation(documentation, codeClass, ref codeNamespace,
					() => codeClass.Namespace,
					() =>
					{
						string name = codeClass.FullName;
						// Generic names are cut at the first '<', so "Lib.Box<T>" becomes
						// "Lib.Box"; a name that starts with '<' is kept whole because the index
						// must be above 0.
						if (name.IndexOf('<') > 0)
						{
							name = name.Substring(0, name.IndexOf('<'));
						}
						return name;
					},
					() => codeClass.DocComment);
				members = codeClass.Members;
			}
			CodeInterface2 codeInterface = element as CodeInterface2;
			if (codeInterface != null && codeInterface.InfoLocation != vsCMInfoLocation.vsCMInfoLocationExternal)
			{
				CollectTypeDocumentation(documentation, codeInterface, ref codeNamespace,
					() => codeInterface.Namespace, () => codeInterface.FullName, () => codeInterface.DocComment);
				members = codeInterface.Members;
			}
			CodeStruct2 codeStruct = element as CodeStruct2;
			if (codeStruct != null && codeStruct.InfoLocation != vsCMInfoLocation.vsCMInfoLocationExternal)
			{
				CollectTypeDocumentation(documentation, codeStruct, ref codeNamespace,
					() => codeStruct.Namespace, () => codeStruct.FullName, () => codeStruct.DocComment);
				members = codeStruct.Members;
			}
			CodeDelegate2 codeDelegate = element as CodeDelegate2;
			if (codeDelegate != null && codeDelegate.InfoLocation != vsCMInfoLocation.vsCMInfoLocationExternal)
			{
				CollectTypeDocumentation(documentation, codeDelegate, ref codeNamespace,
					() => codeDelegate.Namespace, () => codeDelegate.FullName, () => codeDelegate.DocComment);
			}
			CodeEnum codeEnum = element as CodeEnum;
			if (codeEnum != null && codeEnum.InfoLocation != vsCMInfoLocation.vsCMInfoLocationExternal)
			{
				CollectTypeDocumentation(documentation, codeEnum, ref codeNamespace,
					() => codeEnum.Namespace, () => codeEnum.FullName, () => codeEnum.DocComment);
				members = codeEnum.Members;
			}
			// A delegate leaves members unset, so nothing below it is walked.
			if (members != null)
			{
				CollectCodeElements(documentation, members, language, documentAll);
			}
		}

		private static void CollectTypeDocumentation(IDictionary<object, StringBuilder> documentation, object codeType,
			ref CodeNamespace codeNamespace, Func<CodeNamespace> getNamespace, Func<string> getTypeName,
			Func<string> getDocComment)
		{
			// A type already in the dictionary is skipped entirely, including its namespace.
			if (documentation.ContainsKey(codeType))
			{
				return;
			}
			try
			{
				// Any exception from getNamespace is swallowed, and codeNamespace keeps the value
				// passed in.
				codeNamespace = getNamespace();
			}
			catch (Exception)
			{
			}
			// A type with no namespace is represented by a virtual type, built from its name,
			// inside the shared virtual namespace, which gets its own empty entry.
			if (codeNamespace == null)
			{
				if (!documentation.ContainsKey(VirtualNamespace))
				{
					documentation.Add(VirtualNamespace, new StringBuilder());
				}
				string typeName = getTypeName();
				IParserService parserService = (IParserService)ServiceManager.Services.GetService(
					typeof(IParserService));
				VirtualNamespace.InnerTypes.Add(parserService.CreateVirtualType(typeName));
			}
			else if (!documentation.ContainsKey(codeNamespace))
			{
				// A namespace whose comment has an exclude tag gets no entry; errors while reading
				// its comment are swallowed the same way.
				try
				{
					string namespaceComment = StripDocElement(codeNamespace.DocComment);
					if (!ExcludeRegex.IsMatch(namespaceComment))
					{
						documentation.Add(codeNamespace, new StringBuilder(namespaceComment));
					}
				}
				catch (Exception)
				{
				}
			}
			try
			{
				// If the comment is null, IsMatch throws ArgumentNullException and the catch
				// absorbs it, so the type gets no entry; an exclude tag gives the same result.
				string comment = StripDocElement(getDocComment());
				if (!ExcludeRegex.IsMatch(comment))
				{
					documentation.Add(codeType, new StringBuilder(comment));
				}
			}
			catch (Exception)
			{
			}
		}

		internal static void CollectCodeElements(IDictionary<object, StringBuilder> documentation, CodeElements elements,
			CodeLanguage language, bool documentAll)
		{
			// Properties, events, variables and functions are cast so that the typed overloads
			// run, while namespaces and types go through the general CollectCodeElement. Children
			// of any other kind are ignored.
			if (elements == null)
			{
				return;
			}
			foreach (CodeElement element in elements)
			{
				if (element is CodeNamespace)
				{
					CollectCodeElement(documentation, element, language, documentAll);
				}
				else if (element is CodeProperty)
				{
					CollectCodeElement(documentation, (CodeProperty)element, language, documentAll);
				}
				else if (element is CodeEvent)
				{
					CollectCodeElement(documentation, (CodeEvent)element, language, documentAll);
				}
				else if (element is CodeVariable2)
				{
					CollectCodeElement(documentation, (CodeVariable2)element, language, documentAll);
				}
				else if (element is CodeFunction2)
				{
					CollectCodeElement(documentation, (CodeFunction2)element, language, documentAll);
				}
				else if (element is CodeClass2)
				{
					CollectCodeElement(documentation, element, language, documentAll);
				}
				else if (element is CodeInterface2)
				{
					CollectCodeElement(documentation, element, language, documentAll);
				}
				else if (element is CodeStruct2)
				{
					CollectCodeElement(documentation, element, language, documentAll);
				}
				else if (element is CodeDelegate2)
				{
					CollectCodeElement(documentation, element, language, documentAll);
				}
				else if (element is CodeEnum)
				{
					CollectCodeElement(documentation, element, language, documentAll);
				}
			}
		}

		internal static string ReplaceCodeTags(string text)
		{
			// Patterns run in turn, each on the output of the previous one. Matches are replaced
			// from last to first, one occurrence at a time starting at that match's index, so
			// earlier matches keep their positions while the text after them changes length.
			if (!string.IsNullOrEmpty(text))
			{
				for (int patternIndex = 0; patternIndex < CodePatterns.GetLength(0); patternIndex++)
				{
					string[] pattern = CodePatterns[patternIndex];
					// The regex is built again on every call and is not cached.
					Regex regex = new Regex(pattern[0], RegexOptions.IgnoreCase);
					MatchCollection matches = regex.Matches(text);
					if (matches != null)
					{
						for (int matchIndex = matches.Count - 1; matchIndex >= 0; matchIndex--)
						{
							Match match = matches[matchIndex];
							int position = match.Index;
							string replacement;
							// Pattern 0 fills two placeholders from the value and valueText
							// groups; any other pattern fills one from value.
							if (patternIndex == 0)
							{
								replacement = string.Format(pattern[1], match.Groups["value"].Value,
									match.Groups["valueText"].Value);
							}
							else
							{
								replacement = string.Format(pattern[1], match.Groups["value"].Value);
							}
							text = regex.Replace(text, replacement, 1, position);
						}
					}
				}
			}
			return text;
		}

		internal static string ReplaceReferenceTags(string text)
		{
			// Applies ReferencePatterns with the same backward, one-at-a-time replacement as
			// ReplaceCodeTags.
			if (!string.IsNullOrEmpty(text))
			{
				for (int patternIndex = 0; patternIndex < ReferencePatterns.GetLength(0); patternIndex++)
				{
					string[] pattern = ReferencePatterns[patternIndex];
					if (patternIndex != 0 || text.IndexOf("</see>") >= 0)
					{
						if (patternIndex != 0 || text.IndexOf("</seealso>") >= 0)
						{
							Regex regex = new Regex(pattern[0], RegexOptions.IgnoreCase);
							MatchCollection matches = regex.Matches(text);
							if (matches != null)
							{
								for (int matchIndex = matches.Count - 1; matchIndex >= 0; matchIndex--)
								{
									Match match = matches[matchIndex];
									int position = match.Index;
									string replacement;
									if (patternIndex == 0 || patternIndex == 2)
									{
										replacement = string.Format(pattern[1], match.Groups["value"].Value,
											match.Groups["valueText"].Value);
									}
									else
									{
										replacement = string.Format(pattern[1], match.Groups["value"].Value);
									}
									text = regex.Replace(text, replacement, 1, position);
								}
							}
						}
					}
				}
			}
			return text;
		}

		internal static void RemoveEmptyXmlMembers(string path)
		{
			// Loads the documentation XML file, deletes every member element that has no child
			// elements, and writes the result back to the same path. A member holding only text
			// counts as empty, since child::* counts elements only.
			XmlDocument document = new XmlDocument();
			// With no resolver, external references such as a DTD are not fetched while the file
			// loads.
			document.XmlResolver = null;
			using (FileStream input = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				document.Load(input);
			}
			XmlNodeList emptyMembers = document.SelectNodes("//member[count(child::*) = 0]");
			if (emptyMembers != null)
			{
				foreach (XmlNode member in emptyMembers)
				{
					member.ParentNode.RemoveChild(member);
				}
			}
			// The read stream is closed before this one opens. The file is truncated first so that
			// bytes from a longer earlier version cannot remain after the saved document.
			using (FileStream output = new FileStream(path, FileMode.Open, FileAccess.Write, FileShare.None))
			{
				output.SetLength(0L);
				document.Save(output);
			}
		}

		private static void CollectCodeElement(IDictionary<object, StringBuilder> documentation, CodeProperty property,
			CodeLanguage language, bool documentAll)
		{
			// Properties that are external, excluded by the settings or not directly inside a code
			// type get no entry. COM errors while reading the comment are swallowed, and an outer
			// catch absorbs any other failure.
			if (property.InfoLocation == vsCMInfoLocation.vsCMInfoLocationExternal)
			{
				return;
			}
			if (IsExcludedElement(property, documentAll))
			{
				return;
			}
			try
			{
				if (CodeDomHelper.IsCodeType(property.Parent))
				{
					if (!documentation.ContainsKey(property))
					{
						try
						{
							string comment = StripDocElement(property.DocComment);
							if (!ExcludeRegex.IsMatch(comment))
							{
								documentation.Add(property, new StringBuilder(comment));
							}
						}
						catch (System.Runtime.InteropServices.COMException)
						{
						}
					}
				}
			}
			catch (Exception)
			{
			}
		}

		private static void CollectCodeElement(IDictionary<object, StringBuilder> documentation, CodeEvent codeEvent,
			CodeLanguage language, bool documentAll)
		{
			// Same rules as the property overload but without the outer catch: only COM errors
			// from reading the comment are swallowed.
			if (codeEvent.InfoLocation == vsCMInfoLocation.vsCMInfoLocationExternal)
			{
				return;
			}
			if (IsExcludedElement(codeEvent, documentAll))
			{
				return;
			}
			if (CodeDomHelper.IsCodeType(codeEvent.Parent))
			{
				if (!documentation.ContainsKey(codeEvent))
				{
					try
					{
						string comment = StripDocElement(codeEvent.DocComment);
						if (!ExcludeRegex.IsMatch(comment))
						{
							documentation.Add(codeEvent, new StringBuilder(comment));
						}
					}
					catch (System.Runtime.InteropServices.COMException)
					{
					}
				}
			}
		}

		private static void CollectCodeElement(IDictionary<object, StringBuilder> documentation, CodeFunction2 function,
			CodeLanguage language, bool documentAll)
		{
			// Functions follow the event overload's rules, and an existing entry is never
			// replaced.
			if (function.InfoLocation == vsCMInfoLocation.vsCMInfoLocationExternal)
			{
				return;
			}
			if (IsExcludedElement(function, documentAll))
			{
				return;
			}
			if (CodeDomHelper.IsCodeType(function.Parent))
			{
				if (!documentation.ContainsKey(function))
				{
					try
					{
						string comment = StripDocElement(function.DocComment);
						if (!ExcludeRegex.IsMatch(comment))
						{
							documentation.Add(function, new StringBuilder(comment));
						}
					}
					catch (System.Runtime.InteropServices.COMException)
					{
					}
				}
			}
		}

		private static void CollectCodeElement(IDictionary<object, StringBuilder> documentation, CodeVariable2 variable,
			CodeLanguage language, bool documentAll)
		{
			// Variables follow the same rules, so an exclude tag in the comment leaves the
			// variable out.
			if (variable.InfoLocation == vsCMInfoLocation.vsCMInfoLocationExternal)
			{
				return;
			}
			if (IsExcludedElement(variable, documentAll))
			{
				return;
			}
			if (CodeDomHelper.IsCodeType(variable.Parent))
			{
				if (!documentation.ContainsKey(variable))
				{
					try
					{
						string comment = StripDocElement(variable.DocComment);
						if (!ExcludeRegex.IsMatch(comment))
						{
							documentation.Add(variable, new StringBuilder(comment));
						}
					}
					catch (System.Runtime.InteropServices.COMException)
					{
					}
				}
			}
		}

		private static string StripCommentPrefixes(string text, CodeLanguage language)
		{
			// Turns raw comment source into text lines. Each non-blank line is trimmed and loses
			// one leading comment prefix, and blank lines are dropped, including those inside code
			// blocks.
			if (string.IsNullOrEmpty(text))
			{
				return string.Empty;
			}
			string prefix = string.Empty;
			// C# uses the triple slash; any other language, Basic included, uses three
			// apostrophes.
			if (language == CodeLanguage.CSharp)
			{
				prefix = "///";
			}
			else
			{
				prefix = "'''";
			}
			List<string> lines = new List<string>();
			// Counts open code elements so that nested blocks are tracked; code lasts from the
			// line that opens a block through the line that closes it.
			Stack<string> codeBlocks = new Stack<string>();
			// The split uses the exact Environment.NewLine sequence, so text with other line
			// endings is not split here.
			string[] sourceLines = Regex.Split(text, Environment.NewLine);
			if (sourceLines != null)
			{
				for (int count = sourceLines.Length, index = 0; index < count; index++)
				{
					string line = sourceLines[index];
					if (line == null)
					{
						continue;
					}
					bool inCode = false;
					if (line.IndexOf("<code>", StringComparison.CurrentCultureIgnoreCase) >= 0
						|| line.IndexOf("<code ", StringComparison.CurrentCultureIgnoreCase) >= 0)
					{
						codeBlocks.Push(line);
					}
					// Set after the push and before the pop below, so both the opening and the
					// closing line of a block count as code.
					if (codeBlocks.Count > 0)
					{
						inCode = true;
					}
					if (line.IndexOf("</code>") >= 0)
					{
						if (codeBlocks.Count > 0)
						{
							codeBlocks.Pop();
						}
					}
					if (line.Trim().Length > 0)
					{
						string trimmed = line.Trim();
						if (trimmed.Length >= prefix.Length)
						{
							if (trimmed.StartsWith(prefix))
							{
								trimmed = trimmed.Substring(prefix.Length);
							}
						}
						// Inside code, one space after the prefix is removed and deeper
						// indentation is kept: "    ///     x = 1;" becomes "    x = 1;". Outside
						// code that space stays, so "/// Gets" becomes " Gets".
						if (inCode)
						{
							if (trimmed.Length > 0)
							{
								if (trimmed.StartsWith(" "))
								{
									trimmed = trimmed.Substring(1);
								}
							}
						}
						lines.Add(trimmed);
					}
				}
			}
			string[] result = new string[lines.Count];
			lines.CopyTo(result);
			// Lines are joined again with the platform newline; an input made only of blank lines
			// gives an empty string.
			return string.Join(Environment.NewLine, result);
		}

		private static string GetCommentText(StringBuilder content, IComment comment)
		{
			// Prefers the exact source text from the buffer: end minus start characters, taken
			// from the comment's start offset. It falls back to the comment's own Text when there
			// is no buffer or region, or when the offsets fall outside the buffer.
			if (content != null)
			{
				IRegion region = comment.Region;
				if (region != null)
				{
					if (region.StartOffset >= 0)
					{
						if (region.EndOffset >= region.StartOffset)
						{
							// The end must be strictly below the buffer length. With 100
							// characters, start 10 and end 40 return the 30 characters from offset
							// 10, while an end of 100 falls back to the comment's Text.
							if (region.StartOffset + (region.EndOffset - region.StartOffset) < content.Length)
							{
								return content.ToString(region.StartOffset, region.EndOffset - region.StartOffset);
							}
						}
					}
				}
			}
			return comment.Text;
		}

		private static void CollectTypesAndMembers(IDictionary<object, StringBuilder> documentation,
			IDictionary<IType, ITypeDeclaration> typeDeclarations, IDictionary<string, object> properties,
			ICompilationUnit unit, CodeLanguage language, bool documentAll)
		{
			// Decides which elements of the unit get empty entries, in three passes: namespaces
			// declared in the file, types that have a declaration in this file, then members. The
			// visibility settings decide inclusion. When tags are on, only tagged elements are
			// considered, and an element tagged directly is included even if its access level is
			// switched off.
			SolutionPropertyService propertyService = (SolutionPropertyService)ServiceManager.Services.GetService(
				typeof(SolutionPropertyService));
			// Defaults: public elements are documented; internal, protected and private ones are
			// not unless the solution sets otherwise.
			bool documentPublics = propertyService.GetProperty("HelpFileDocumentPublics", true);
			bool documentInternals = propertyService.GetProperty("HelpFileDocumentInternals", false);
			bool documentProtected = propertyService.GetProperty("HelpFileDocumentProtected", false);
			bool documentPrivates = propertyService.GetProperty("HelpFileDocumentPrivates", false);
			IDictionary<object, int> taggedElements = new Dictionary<object, int>();
			bool tagsEnabled = propertyService.GetProperty("HelpFileTagsEnabled", false);
			if (tagsEnabled)
			{
				string tagList = propertyService.GetProperty("HelpFileTagList", string.Empty);
				if (tagList != null)
				{
					if (tagList.Length > 0)
					{
						// Maps each tagged element to 1 when the tag is in its own comments, or to
						// 0 when only an enclosing element carries it.
						CollectTaggedElements(unit, taggedElements, tagList, language);
					}
				}
			}
			// documentAll turns on every visibility setting, and the checks below also let it
			// bypass tag filtering.
			if (documentAll)
			{
				bool all = true;
				documentPrivates = all;
				documentProtected = all;
				documentInternals = all;
				documentPublics = all;
			}
			IParserService parserService = (IParserService)ServiceManager.Services.GetService(
				typeof(IParserService));
			NamespaceDeclarationCollection namespaceDeclarationList = unit.NamespaceDeclarations;
			if (namespaceDeclarationList != null)
			{
				for (int count = namespaceDeclarationList.Count, index = 0; index < count; index++)
				{
					INamespaceDeclaration declaration = namespaceDeclarationList[index];
					if (declaration != null)
					{
						INamespace ns = declaration.GetNamespace(language != CodeLanguage.Basic);
						if (ns != null)
						{
							string name = declaration.FullyQualifiedName;
							// Lengths are compared first to avoid most string comparisons; the
							// "ASP" namespace is never documented.
							if (name.Length == "ASP".Length)
							{
								if (name.Equals("ASP"))
								{
									continue;
								}
							}
							// The global namespace is skipped only when it holds no types.
							if (name.Length == parserService.GlobalNamespace.Length)
							{
								if (name.Equals(parserService.GlobalNamespace))
								{
									if (ns.InnerTypes != null)
									{
										if (ns.InnerTypes.Count == 0)
										{
											continue;
										}
									}
								}
							}
						}
						// With tags on and documentAll off, a namespace gets an entry only through
						// a documented type in the pass below.
						if ((documentAll || !tagsEnabled) && ns != null)
						{
							if (!documentation.ContainsKey(ns))
							{
								documentation.Add(ns, new StringBuilder());
							}
						}
					}
				}
			}
			ClassBaseCollection types = unit.TypesTable;
			if (types != null)
			{
				for (int count = types.Count, index = 0; index < count; index++)
				{
					IClassBase classBase = types[index];
					if (classBase == null)
					{
						continue;
					}
					IType type = classBase;
					if (type.TypeDeclarations != null)
					{
						if (type.TypeDeclarations.Count > 0)
						{
							// Type parameters are not documented, and a null project file skips
							// every type.
							if (unit.ProjectFile != null && !(classBase is ITypeParameter))
							{
								// A type already recorded by an earlier call is not processed
								// again.
								if (!typeDeclarations.ContainsKey(type))
								{
									bool include = true;
									if (!documentAll)
									{
										if (tagsEnabled)
										{
											// With tags on, an untagged type is skipped outright;
											// a type tagged only through an enclosing type still
											// goes through the visibility checks.
											if (!taggedElements.ContainsKey(classBase))
											{
												continue;
											}
										}
										MemberModifiers modifiers = classBase.Modifiers;
										// Effective modifiers fold in each enclosing type through
										// ResolveModifier, so a nested type is judged by its own
										// modifiers combined with those of every type around it.
										for (IType parent = type.Parent; parent != null; parent = parent.Parent)
										{
											modifiers = AbstractSearchTypeCommand.ResolveModifier(
												((IDecoration)parent).Modifiers, modifiers);
										}
										// Each test pairs an access bit with its setting. When a
										// bit is present but its setting is on, the later tests
										// still run against the remaining bits.
										if ((modifiers & MemberModifiers.Public) == MemberModifiers.Public
											&& !documentPublics)
										{
											include = false;
										}
										else if ((modifiers & (MemberModifiers.Protected | MemberModifiers.Internal))
											== (MemberModifiers.Protected | MemberModifiers.Internal)
											&& !documentInternals && !documentProtected)
										{
											include = false;
										}
										else if ((modifiers & MemberModifiers.Internal) == MemberModifiers.Internal
											&& !documentInternals)
										{
											include = false;
										}
										else if ((modifiers & MemberModifiers.Protected) == MemberModifiers.Protected
											&& !documentProtected)
										{
											include = false;
										}
										else if ((modifiers & MemberModifiers.Private) == MemberModifiers.Private
											&& !documentPrivates)
										{
											include = false;
										}
										// A type excluded by access level is brought back when its
										// own comments carry a listed tag (value 1).
										if (!include && tagsEnabled)
										{
											if (taggedElements.ContainsKey(classBase))
											{
												if (taggedElements[classBase] == 1)
												{
													include = true;
												}
											}
										}
									}
									if (include)
									{
										INamespace ns = type.Namespace;
										if (ns != null)
										{
											if (ns.FullyQualifiedName != null)
											{
												if (ns.FullyQualifiedName.Length == "ASP".Length)
												{
													if (ns.FullyQualifiedName.Equals("ASP"))
													{
														continue;
													}
												}
												if (!documentation.ContainsKey(ns))
												{
													documentation.Add(ns, new StringBuilder());
												}
											}
										}
										// The entry goes to the declaration in this file, and
										// typeDeclarations records it so that comments on other
										// declarations of a partial type are redirected to it.
										ITypeDeclaration declaration = type.TypeDeclarations[unit.ProjectFile.FullName];
										if (declaration != null)
										{
											if (!documentation.ContainsKey(declaration))
											{
												documentation.Add(declaration, new StringBuilder());
												typeDeclarations[type] = declaration;
											}
										}
									}
								}
							}
						}
					}
				}
			}
			MemberCollectionDictionary memberTable = unit.TypeMembersTable;
			if (memberTable != null)
			{
				for (int count = memberTable.Count, index = 0; index < count; index++)
				{
					MemberCollection memberList = memberTable[index];
					if (memberList == null)
					{
						continue;
					}
					for (int memberCount = memberList.Count, memberIndex = 0; memberIndex < memberCount; memberIndex++)
					{
						IMember member = memberList[memberIndex];
						// Members of a type left out in the pass above are skipped unless that
						// type is partial; when the type has no declaration in this file, this
						// check is not applied.
						ITypeDeclaration declaration = member.Parent.TypeDeclarations[unit.ProjectFile.FullName];
						if (declaration != null)
						{
							if (!documentation.ContainsKey(declaration))
							{
								if (declaration.Parent != null)
								{
									if (!documentation.ContainsKey(declaration.Parent))
									{
										if (!((IClassBase)declaration.Parent).IsPartial)
										{
											continue;
										}
									}
								}
							}
						}
						bool include = true;
						if (!documentAll)
						{
							if (tagsEnabled)
							{
								if (!taggedElements.ContainsKey(member))
								{
									continue;
								}
							}
							MemberModifiers modifiers = member.Modifiers;
							for (IType parent = member.Parent; parent != null; parent = parent.Parent)
							{
								modifiers = AbstractSearchTypeCommand.ResolveModifier(
									((IDecoration)parent).Modifiers, modifiers);
							}
							// Unlike the type pass, the first access bit present decides. A member
							// with both Protected and Internal, with only documentInternals on, is
							// included by the second branch and never reaches the Internal or
							// Protected tests.
							if ((modifiers & MemberModifiers.Public) == MemberModifiers.Public)
							{
								if (!documentPublics)
								{
									include = false;
								}
							}
							else if ((modifiers & (MemberModifiers.Protected | MemberModifiers.Internal))
								== (MemberModifiers.Protected | MemberModifiers.Internal))
							{
								if (!documentInternals && !documentProtected)
								{
									include = false;
								}
							}
							else if ((modifiers & MemberModifiers.Internal) == MemberModifiers.Internal)
							{
								if (!documentInternals)
								{
									include = false;
								}
							}
							else if ((modifiers & MemberModifiers.Protected) == MemberModifiers.Protected)
							{
								if (!documentProtected)
								{
									include = false;
								}
							}
							else if ((modifiers & MemberModifiers.Private) == MemberModifiers.Private
								&& !documentPrivates)
							{
								include = false;
							}
							if (!include && tagsEnabled)
							{
								if (taggedElements.ContainsKey(member))
								{
									if (taggedElements[member] == 1)
									{
										include = true;
									}
								}
							}
						}
						if (include)
						{
							IField field = member as IField;
							if (field != null)
							{
								if (field.Name != null)
								{
									// A field with this exact four-character name is never
									// documented.
									if (field.Name.Length == 4)
									{
										if (field.Name.Equals(" _%@"))
										{
											continue;
										}
									}
								}
							}
							if (member != null)
							{
								if (!documentation.ContainsKey(member))
								{
									documentation.Add(member, new StringBuilder());
								}
							}
						}
					}
				}
			}
		}

		internal static bool IsExcludedByVisibility(object element, bool documentAll)
		{
			// Decides whether an element's access level is switched off, without consulting tags.
			// Parser-model elements are judged by their effective modifiers. EnvDTE elements are
			// judged by their Access value and are also excluded when their file is not part of
			// the project.
			SolutionPropertyService propertyService = (SolutionPropertyService)ServiceManager.Services.GetService(
				typeof(SolutionPropertyService));
			bool documentPublics = propertyService.GetProperty("HelpFileDocumentPublics", true);
			bool documentInternals = propertyService.GetProperty("HelpFileDocumentInternals", false);
			bool documentProtected = propertyService.GetProperty("HelpFileDocumentProtected", false);
			bool documentPrivates = propertyService.GetProperty("HelpFileDocumentPrivates", false);
			if (documentAll)
			{
				bool all = true;
				documentPrivates = all;
				documentProtected = all;
				documentInternals = all;
				documentPublics = all;
			}
			// With every level documented nothing can be excluded, so the element is not
			// inspected.
			if (documentPublics && documentInternals && documentProtected && documentPrivates)
			{
				return false;
			}
			IDecoration decoration = element as IDecoration;
			// A type declaration that is not itself decorated is judged by its type's modifiers.
			if (decoration == null && element is ITypeDeclaration)
			{
				decoration = ((ITypeDeclaration)element).Parent as IDecoration;
			}
			if (decoration != null)
			{
				MemberModifiers modifiers = decoration.Modifiers;
				IType parent = null;
				if (decoration is IMember)
				{
					parent = ((IMember)decoration).Parent;
				}
				else if (decoration is IType)
				{
					parent = ((IType)decoration).Parent;
				}
				while (parent != null)
				{
					modifiers = AbstractSearchTypeCommand.ResolveModifier(((IDecoration)parent).Modifiers, modifiers);
					parent = parent.Parent;
				}
				// Each switched-off level is tested on its own, so any matching bit excludes: a
				// Protected-and-Internal element is excluded when either documentInternals or
				// documentProtected is off.
				if (!documentPublics)
				{
					if ((modifiers & MemberModifiers.Public) == MemberModifiers.Public)
					{
						return true;
					}
				}
				if (!documentInternals && !documentProtected)
				{
					if ((modifiers & (MemberModifiers.Protected | MemberModifiers.Internal))
						== (MemberModifiers.Protected | MemberModifiers.Internal))
					{
						return true;
					}
				}
				if (!documentInternals)
				{
					if ((modifiers & MemberModifiers.Internal) == MemberModifiers.Internal)
					{
						return true;
					}
				}
				if (!documentProtected)
				{
					if ((modifiers & MemberModifiers.Protected) == MemberModifiers.Protected)
					{
						return true;
					}
				}
				if (!documentPrivates)
				{
					if ((modifiers & MemberModifiers.Private) == MemberModifiers.Private)
					{
						return true;
					}
				}
				return false;
			}
			else
			{
				// At most one of the code-model kinds below applies; an element of none of them
				// keeps the default access and is not excluded.
				vsCMAccess access = vsCMAccess.vsCMAccessDefault;
				CodeClass2 codeClass = element as CodeClass2;
				if (codeClass != null)
				{
					access = codeClass.Access;
					if (!IsInProject(codeClass.ProjectItem))
					{
						return true;
					}
				}
				else
				{
					CodeInterface2 codeInterface = element as CodeInterface2;
					if (codeInterface != null)
					{
						access = codeInterface.Access;
						if (!IsInProject(codeInterface.ProjectItem))
						{
							return true;
						}
					}
					else
					{
						CodeStruct2 codeStruct = element as CodeStruct2;
						if (codeStruct != null)
						{
							access = codeStruct.Access;
							if (!IsInProject(codeStruct.ProjectItem))
							{
								return true;
							}
						}
						else
						{
							CodeDelegate2 codeDelegate = element as CodeDelegate2;
							if (codeDelegate != null)
							{
								access = codeDelegate.Access;
								if (!IsInProject(codeDelegate.ProjectItem))
								{
									return true;
								}
							}
							else
							{
								CodeProperty property = element as CodeProperty;
								if (property != null)
								{
									access = property.Access;
									if (!IsInProject(property.ProjectItem))
									{
										return true;
									}
								}
								else
								{
									CodeEvent codeEvent = element as CodeEvent;
									if (codeEvent != null)
									{
										access = codeEvent.Access;
										if (!IsInProject(codeEvent.ProjectItem))
										{
											return true;
										}
									}
									else
									{
										CodeVariable2 variable = element as CodeVariable2;
										if (variable != null)
										{
											access = variable.Access;
											if (!IsInProject(variable.ProjectItem))
											{
												return true;
											}
										}
										else
										{
											CodeFunction2 function = element as CodeFunction2;
											if (function != null)
											{
												access = function.Access;
												if (!IsInProject(function.ProjectItem))
												{
													return true;
												}
											}
										}
									}
								}
							}
						}
					}
				}
				// Access values map onto the settings: Project and AssemblyOrFamily count as
				// internal, and Protected and ProjectOrProtected count as protected.
				if (access != vsCMAccess.vsCMAccessDefault)
				{
					if (!documentPublics)
					{
						if (access == vsCMAccess.vsCMAccessPublic)
						{
							return true;
						}
					}
					if (!documentInternals)
					{
						if (access == vsCMAccess.vsCMAccessProject || access == vsCMAccess.vsCMAccessAssemblyOrFamily)
						{
							return true;
						}
					}
					if (!documentProtected)
					{
						if (access == vsCMAccess.vsCMAccessProtected || access == vsCMAccess.vsCMAccessProjectOrProtected)
						{
							return true;
						}
					}
					if (!documentPrivates)
					{
						if (access == vsCMAccess.vsCMAccessPrivate)
						{
							return true;
						}
					}
				}
				return false;
			}
		}

		/// <summary>
		/// Indicates whether the specified member should not be documented.
		/// </summary>
		internal static bool IsExcludedElement(object element, bool documentAll)
		{
			// Tag filtering runs first and is not bypassed by documentAll. An element with no
			// matching tag on itself or any enclosing element is excluded. One tagged directly is
			// kept whatever its access, and one tagged only through an enclosing element falls
			// through to the visibility checks. Namespaces skip the tag step.
			SolutionPropertyService propertyService = (SolutionPropertyService)ServiceManager.Services.GetService(
				typeof(SolutionPropertyService));
			bool documentPublics = propertyService.GetProperty("HelpFileDocumentPublics", true);
			bool documentInternals = propertyService.GetProperty("HelpFileDocumentInternals", false);
			bool documentProtected = propertyService.GetProperty("HelpFileDocumentProtected", false);
			bool documentPrivates = propertyService.GetProperty("HelpFileDocumentPrivates", false);
			bool tagsEnabled = propertyService.GetProperty("HelpFileTagsEnabled", false);
			if (tagsEnabled)
			{
				string tagList = propertyService.GetProperty("HelpFileTagList", string.Empty);
				if (tagList != null)
				{
					if (tagList.Length > 0)
					{
						if (!(element is CodeNamespace))
						{
							int tagType = 0;
							if (HasMatchingTag(element, tagList, ref tagType))
							{
								if (tagType == 1)
								{
									return false;
								}
							}
							else
							{
								return true;
							}
						}
					}
				}
			}
			if (documentAll)
			{
				bool all = true;
				documentPrivates = all;
				documentProtected = all;
				documentInternals = all;
				documentPublics = all;
			}
			if (documentPublics && documentInternals && documentProtected && documentPrivates)
			{
				return false;
			}
			// The remaining checks match the code-model branch of IsExcludedByVisibility.
			vsCMAccess access = vsCMAccess.vsCMAccessDefault;
			CodeClass2 codeClass = element as CodeClass2;
			if (codeClass != null)
			{
				access = codeClass.Access;
				if (!IsInProject(codeClass.ProjectItem))
				{
					return true;
				}
			}
			else
			{
				CodeInterface2 codeInterface = element as CodeInterface2;
				if (codeInterface != null)
				{
					access = codeInterface.Access;
					if (!IsInProject(codeInterface.ProjectItem))
					{
						return true;
					}
				}
				else
				{
					CodeStruct2 codeStruct = element as CodeStruct2;
					if (codeStruct != null)
					{
						access = codeStruct.Access;
						if (!IsInProject(codeStruct.ProjectItem))
						{
							return true;
						}
					}
					else
					{
						CodeDelegate2 codeDelegate = element as CodeDelegate2;
						if (codeDelegate != null)
						{
							access = codeDelegate.Access;
							if (!IsInProject(codeDelegate.ProjectItem))
							{
								return true;
							}
						}
						else
						{
							CodeProperty property = element as CodeProperty;
							if (property != null)
							{
								access = property.Access;
								if (!IsInProject(property.ProjectItem))
								{
									return true;
								}
							}
							else
							{
								CodeEvent codeEvent = element as CodeEvent;
								if (codeEvent != null)
								{
									access = codeEvent.Access;
									if (!IsInProject(codeEvent.ProjectItem))
									{
										return true;
									}
								}
								else
								{
									CodeVariable2 variable = element as CodeVariable2;
									if (variable != null)
									{
										access = variable.Access;
										if (!IsInProject(variable.ProjectItem))
										{
											return true;
										}
									}
									else
									{
										CodeFunction2 function = element as CodeFunction2;
										if (function != null)
										{
											access = function.Access;
											if (!IsInProject(function.ProjectItem))
											{
												return true;
											}
										}
									}
								}
							}
						}
					}
				}
			}
			if (access != vsCMAccess.vsCMAccessDefault)
			{
				if (!documentPublics)
				{
					if (access == vsCMAccess.vsCMAccessPublic)
					{
						return true;
					}
				}
				if (!documentInternals)
				{
					if (access == vsCMAccess.vsCMAccessProject || access == vsCMAccess.vsCMAccessAssemblyOrFamily)
					{
						return true;
					}
				}
				if (!documentProtected)
				{
					if (access == vsCMAccess.vsCMAccessProtected || access == vsCMAccess.vsCMAccessProjectOrProtected)
					{
						return true;
					}
				}
				if (!documentPrivates)
				{
					if (access == vsCMAccess.vsCMAccessPrivate)
					{
						return true;
					}
				}
			}
			return false;
		}

		private static bool IsInProject(ProjectItem item)
		{
			// A null item, or one without a file path, counts as in the project. Otherwise the
			// path must match at least one file known to the project service, and a null result
			// counts as not in the project.
			if (item != null)
			{
				string path = FileUtilityService.GetProjectItemFilePath(item);
				if (!string.IsNullOrEmpty(path))
				{
					ProjectFileCollection files = ((IProjectService)ServiceManager.Services.GetService(
						typeof(IProjectService))).GetProjectFilesByFileName(path);
					if (files != null)
					{
						return files.Count > 0;
					}
					return false;
				}
			}
			return true;
		}

		private static void CollectTaggedElements(ICompilationUnit unit, IDictionary<object, int> taggedElements,
			string tagList, CodeLanguage language)
		{
			// Tags may be separated by semicolons or commas; an empty list leaves taggedElements
			// untouched.
			string[] tags = tagList.Split(new char[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries);
			if (tags != null)
			{
				if (tags.Length == 0)
				{
					return;
				}
			}
			else
			{
				return;
			}
			// Groups the unit's XML comments by the element they document, so an element with
			// several comments is tested on their joined text; comments on a type declaration are
			// grouped under the type itself.
			IDictionary<object, CommentCollection> commentsByElement = new Dictionary<object, CommentCollection>();
			CommentCollection comments = unit.XmlComments;
			if (comments != null)
			{
				for (int count = comments.Count, index = 0; index < count; index++)
				{
					IComment comment = comments[index];
					object parent = comment.Parent;
					if (parent != null)
					{
						if (parent is ITypeDeclaration)
						{
							parent = ((ITypeDeclaration)parent).Parent;
						}
						if (!commentsByElement.ContainsKey(parent))
						{
							CommentCollection elementComments = new CommentCollection();
							elementComments.Add(comment);
							commentsByElement.Add(parent, elementComments);
						}
						else
						{
							commentsByElement[parent].Add(comment);
						}
					}
				}
			}
			foreach (KeyValuePair<object, CommentCollection> pair in commentsByElement)
			{
				int tagType = 0;
				// Each element is added once because the keys come from a dictionary; its value is
				// 1 for a tag in its own comments and 0 for a tag found only on an enclosing
				// element.
				if (HasMatchingTag(commentsByElement, pair.Key, pair.Value, tags, language, ref tagType))
				{
					taggedElements.Add(pair.Key, tagType);
				}
			}
		}

		private static bool HasMatchingTag(object element, string tagList, ref int tagType)
		{
			// Tests an EnvDTE element's DocComment, read by reflection, against the configured
			// tags. A direct match sets tagType to 1. Otherwise the search climbs to the parent of
			// a property, variable, event, function, class, interface, struct, enum or delegate,
			// passing a separate variable so the caller's tagType stays 0 when only an ancestor
			// matches.
			if (element != null)
			{
				if (element is CodeElement)
				{
					string[] tags = tagList.Split(new char[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries);
					if (tags != null)
					{
						if (tags.Length != 0)
						{
							// Any exception while reading comments or parents ends the search with
							// false, and the climb also stops with false at a parent that is not a
							// code element.
							try
							{
								string docComment = ReflectionUtility.GetProperty("DocComment", element) as string;
								if (docComment != null)
								{
									if (ContainsTag(docComment, tags))
									{
										tagType = 1;
										return true;
									}
								}
								int parentTagType = 0;
								if (element is CodeProperty)
								{
									return HasMatchingTag(((CodeProperty)element).Parent, tagList, ref parentTagType);
								}
								if (element is CodeVariable2)
								{
									return HasMatchingTag(((CodeVariable2)element).Parent, tagList, ref parentTagType);
								}
								if (element is CodeEvent)
								{
									return HasMatchingTag(((CodeEvent)element).Parent, tagList, ref parentTagType);
								}
								if (element is CodeFunction)
								{
									return HasMatchingTag(((CodeFunction)element).Parent, tagList, ref parentTagType);
								}
								if (element is CodeClass)
								{
									return HasMatchingTag(((CodeClass)element).Parent, tagList, ref parentTagType);
								}
								if (element is CodeInterface)
								{
									return HasMatchingTag(((CodeInterface)element).Parent, tagList, ref parentTagType);
								}
								if (element is CodeStruct)
								{
									return HasMatchingTag(((CodeStruct)element).Parent, tagList, ref parentTagType);
								}
								if (element is CodeEnum)
								{
									return HasMatchingTag(((CodeEnum)element).Parent, tagList, ref parentTagType);
								}
								if (element is CodeDelegate)
								{
									return HasMatchingTag(((CodeDelegate)element).Parent, tagList, ref parentTagType);
								}
							}
							catch (Exception)
							{
							}
						}
					}
				}
			}
			return false;
		}

		private static bool HasMatchingTag(IDictionary<object, CommentCollection> commentsByElement, object element,
			CommentCollection comments, string[] tags, CodeLanguage language, ref int tagType)
		{
			// Parser-model counterpart: the element's comments are read from the shared file
			// buffer, stripped of prefixes, joined and tested together, and a match sets tagType
			// to 1. Otherwise the search moves to a member's type, a nested type's enclosing type,
			// or a parent found through the topic writer service. The climb stops at the first
			// ancestor that has no comments in this file.
			if (comments != null)
			{
				StringBuilder text = new StringBuilder(50);
				for (int count = comments.Count, index = 0; index < count; index++)
				{
					IComment comment = comments[index];
					string commentText = StripCommentPrefixes(GetCommentText(FileContent, comment), language);
					text.Append(commentText);
					text.Append(Environment.NewLine);
				}
				if (ContainsTag(text.ToString(), tags))
				{
					tagType = 1;
					return true;
				}
			}
			IMember member = element as IMember;
			if (member != null)
			{
				if (commentsByElement.ContainsKey(member.Parent))
				{
					int parentTagType = 0;
					return HasMatchingTag(commentsByElement, member.Parent, commentsByElement[member.Parent], tags,
						language, ref parentTagType);
				}
			}
			IType type = element as IType;
			if (type != null)
			{
				if (type.Parent != null)
				{
					if (commentsByElement.ContainsKey(type.Parent))
					{
						int parentTagType = 0;
						return HasMatchingTag(commentsByElement, type.Parent, commentsByElement[type.Parent], tags,
							language, ref parentTagType);
					}
				}
			}
			ApiTopicWriter topicWriter = (ApiTopicWriter)ServiceManager.Services.GetService(typeof(ApiTopicWriter));
			if (topicWriter != null)
			{
				if (topicWriter.IsPropertyLike(element))
				{
					object parent = SyntaxNodeAccessor.ParentProperty().GetValue(element, null);
					if (parent != null)
					{
						if (commentsByElement.ContainsKey(parent))
						{
							int parentTagType = 0;
							return HasMatchingTag(commentsByElement, parent, commentsByElement[parent], tags, language,
								ref parentTagType);
						}
					}
				}
				else if (topicWriter.IsDataMember(element))
				{
					object parent = SyntaxNodeAccessor.ParentProperty().GetValue(element, null);
					if (parent != null)
					{
						// For a data member, the climb continues only when its parent is itself a
						// data member.
						if (topicWriter.IsDataMember(parent))
						{
							if (commentsByElement.ContainsKey(parent))
							{
								int parentTagType = 0;
								return HasMatchingTag(commentsByElement, parent, commentsByElement[parent], tags,
									language, ref parentTagType);
							}
						}
					}
				}
			}
			return false;
		}

		private static bool ContainsTag(string text, string[] tags)
		{
			// Parses the comment text as XML, finds any element named Tags in any letter case,
			// splits its text on semicolons and commas, and compares each entry, trimmed and
			// case-insensitively, with the configured tags. For example, "<Tags>Core; UI</Tags>"
			// matches a configured "ui".
			if (text == null || text.Trim().Length == 0)
			{
				return false;
			}
			// Replaced because &nbsp; is an HTML entity that XML does not define.
			text = text.Replace("&nbsp;", " ");
			// The root wrapper lets a comment with several top-level elements parse as one
			// document.
			XmlTextReader reader = new XmlTextReader(new StringReader("<doc>" + text.Trim() + "</doc>"));
			try
			{
				// A parse error partway through is swallowed and gives false, but a match found
				// before the error has already returned true.
				while (reader.Read())
				{
					if (string.Compare(reader.Name, "Tags", StringComparison.InvariantCultureIgnoreCase) == 0)
					{
						// ReadString returns the text content of the Tags element, which is then
						// split into entries.
						string value = reader.ReadString();
						if (value != null)
						{
							if (value.Trim().Length > 0)
							{
								string[] elementTags = value.Split(new char[] { ';', ',' },
									StringSplitOptions.RemoveEmptyEntries);
								if (elementTags != null)
								{
									if (elementTags.Length != 0)
									{
										foreach (string elementTag in elementTags)
										{
											foreach (string tag in tags)
											{
												if (string.Compare(elementTag.Trim(), tag.Trim(),
													StringComparison.CurrentCultureIgnoreCase) == 0)
												{
													return true;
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
			catch (Exception)
			{
			}
			finally
			{
				if (reader != null)
				{
					((IDisposable)reader).Dispose();
				}
			}
			return false;
		}

		/// <summary>
		/// Gets the text of the specified XML comment.
		/// </summary>
		private static string StripDocElement(string text)
		{
			// Null stays null. Otherwise the text is trimmed, and one <doc> wrapper is removed
			// only when both ends are present, in any case. For example,
			// "<doc><summary>x</summary></doc>" becomes "<summary>x</summary>".
			if (text != null)
			{
				text = text.Trim();
				if (text.Length > 0)
				{
					if (text.StartsWith("<doc>", StringComparison.InvariantCultureIgnoreCase))
					{
						if (text.EndsWith("</doc>", StringComparison.InvariantCultureIgnoreCase))
						{
							// Five characters come off the front and six off the end, so text that
							// is exactly "<doc></doc>" becomes empty.
							text = text.Substring("<doc>".Length, text.Length - "<doc>".Length - "</doc>".Length);
						}
					}
				}
			}
			return text;
		}
	}
}
