/*
 * Builds documentation comments for one code element. An abstract base holds the element, its
 * project file, its language and any comment already found for it, and subclasses supply the
 * default, type and member comments and insert them through a text selection. The constructor
 * looks up an existing comment through the object resolver service. It then clears that comment
 * when it is judged an ordinary comment near the top of the file, or when keepExisting is set.
 * Helpers collect XML or script comment text with a merged region, wrap doc text in a doc element,
 * read attributes from the target by reflection through marker types, and map access levels and
 * return types.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.LorvoLor;
using TalreLio.GhostDoc;
using T4 = TalreLio.GhostDoc.T4;

namespace Singletons
{
	internal abstract class DocCommentBase
	{
		public DocCommentBase()
		{
		}

		/// <summary>
		/// The order of steps matters: SearchForComment fills this.region before IsDocCommentLine
		/// runs, and that check reads the field. If the found text counts as a plain comment, both
		/// the text and the region are dropped. With keepExisting, only the text is cleared and the
		/// region stays. member must not be null, because its ProjectFile is read at once.
		/// </summary>
		public DocCommentBase(DocumentContext member, object target, CodeLanguage language, bool keepExisting)
		{
			this.comment = string.Empty;
			this.member = member;
			this.projectFile = member.ProjectFile;
			this.language = language;
			this.keepExisting = keepExisting;
			// The resolver is cast and used without a null check, so the service has to be
			// registered before any instance is built this way.
			IObjectResolver objectResolver = (IObjectResolver)ServiceManager.Services.GetService(typeof(IObjectResolver));
			this.comment = objectResolver.SearchForComment(target, language, true, out this.region);
			if (this.IsDocCommentLine(this.comment, this.language))
			{
				this.region = null;
				this.comment = string.Empty;
			}
			else if (keepExisting)
			{
				this.comment = string.Empty;
			}
			this.target = target;
		}

		public abstract string GetDefaultComment();

		public abstract string GetTypeComment(bool overwrite);

		public abstract string GetMemberComment(bool overwrite);

		public abstract void InsertComment(EnvDTE.TextSelection selection);

		public bool IsComplete
		{
			get
			{
				return this.isComplete;
			}
			set
			{
				this.isComplete = value;
			}
		}

		public IProjectFile ProjectFile
		{
			get
			{
				return this.projectFile;
			}
		}

		public IRegion Region
		{
			get
			{
				return this.region;
			}
		}

		public string Name
		{
			get
			{
				return this.name;
			}
		}

		public string Comment
		{
			get
			{
				return this.comment;
			}
			set
			{
				this.comment = value;
			}
		}

		public virtual string Prefix
		{
			get
			{
				return this.textPrefix;
			}
		}

		public string PreparedText
		{
			get
			{
				return this.preparedText;
			}
			set
			{
				this.preparedText = value;
			}
		}

		public int Indent
		{
			get
			{
				return this.indent;
			}
		}

		public CodeLanguage Language
		{
			get
			{
				return this.language;
			}
		}

		/// <summary>
		/// Loaded lazily on the first read from the package's rule configuration file. It stays
		/// null, and is tried again on the next read, when the package service, its service
		/// provider or the file is missing. A value given through the setter is returned as it is.
		/// </summary>
		public RuleConfiguration RuleConfiguration
		{
			get
			{
				if (this.ruleConfiguration == null)
				{
					IPackageService packageService = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
					if (packageService != null && packageService.ServiceProvider != null)
					{
						RuleConfigurationFile ruleConfigurationFile = ((VsPackage)packageService.Package).RuleConfigurationFile;
						if (ruleConfigurationFile != null)
						{
							this.ruleConfiguration = RuleConfigurationFile.GetConfiguration(ruleConfigurationFile);
						}
					}
				}
				return this.ruleConfiguration;
			}
			set
			{
				this.ruleConfiguration = value;
			}
		}

		/// <summary>
		/// Joins the text of every XML comment attached to element, trimming each piece and putting
		/// a newline between pieces. Text comes from buffer when the buffer has content, and
		/// otherwise from each comment's own Text. Pieces with null text are skipped and add no
		/// separator. A null script or no comments gives an empty string, not null.
		/// </summary>
		public static string GetXmlCommentText(ICompilationUnit script, StringBuilder buffer, object element)
		{
			StringBuilder stringBuilder = new StringBuilder();
			if (script != null)
			{
				CommentCollection xmlComment = script.GetXmlComment(element);
				if (xmlComment != null)
				{
					for (int i = 0; i < xmlComment.Count; i++)
					{
						IComment comment = xmlComment[i];
						string text;
						if (buffer != null && buffer.Length > 0)
						{
							text = comment.GetTextFromBuffer(buffer);
						}
						else
						{
							text = comment.Text;
						}
						if (text != null)
						{
							if (stringBuilder.Length > 0)
							{
								stringBuilder.Append(Environment.NewLine);
							}
							stringBuilder.Append(text.Trim());
						}
					}
				}
			}
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Returns true at the first comment whose region has some extent, and ignores comments
		/// with no region. A region is empty only when both the line and column tests hold. For
		/// example, start (5,4) and end (5,4) is skipped, while start (5,10) and end (5,12) counts
		/// because 10 is less than 12.
		/// </summary>
		public static bool HasXmlComment(ICompilationUnit script, object element)
		{
			if (script != null)
			{
				CommentCollection xmlComment = script.GetXmlComment(element);
				if (xmlComment != null)
				{
					for (int i = 0; i < xmlComment.Count; i++)
					{
						IComment comment = xmlComment[i];
						if (comment.Region != null)
						{
							if (comment.Region.StartLine >= comment.Region.EndLine && comment.Region.StartColumn >= comment.Region.EndColumn)
							{
								continue;
							}
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Tests the target's runtime type against the marker types in a fixed order, and the first
		/// match wins. Some tests use exact equality and others use IsSubclassOf, which is false
		/// for the type itself, so changing the order can change which branch a type takes. Returns
		/// null when nothing matches, while the helper it calls returns an empty array.
		/// </summary>
		public T4.Attribute[] GetAttributes()
		{
			Type type = this.target.GetType();
			if (type.IsSubclassOf(ElementMarker01.ElementType))
			{
				return DocCommentBase.GetAttributesFromEnumerable(ElementMarker01.AttributesProperty.GetValue(this.target, null) as IEnumerable);
			}
			if (type == ElementMarker02.ElementType)
			{
				return DocCommentBase.GetAttributesFromEnumerable(ElementMarker02.AttributesProperty.GetValue(this.target, null) as IEnumerable);
			}
			if (type.IsSubclassOf(ElementMarker03.ElementType))
			{
				return DocCommentBase.GetAttributesFromEnumerable(ElementMarker03.AttributesProperty.GetValue(this.target, null) as IEnumerable);
			}
			if (type.IsSubclassOf(PropertyKindMarker.ElementType))
			{
				return DocCommentBase.GetAttributesFromEnumerable(PropertyKindMarker.AttributesProperty.GetValue(this.target, null) as IEnumerable);
			}
			if (type.IsSubclassOf(ClassKindMarker.ElementType))
			{
				return DocCommentBase.GetAttributesFromEnumerable(ClassKindMarker.AttributesProperty.GetValue(this.target, null) as IEnumerable);
			}
			if (type.IsSubclassOf(ElementMarker06.ElementType))
			{
				return DocCommentBase.GetAttributesFromEnumerable(ElementMarker06.AttributesProperty.GetValue(this.target, null) as IEnumerable);
			}
			if (type == ElementMarker07.ElementType)
			{
				return DocCommentBase.GetAttributesFromEnumerable(ElementMarker07.AttributesProperty.GetValue(this.target, null) as IEnumerable);
			}
			if (type == ElementMarker08.ElementType)
			{
				return DocCommentBase.GetAttributesFromEnumerable(ElementMarker08.AttributesProperty.GetValue(this.target, null) as IEnumerable);
			}
			if (type == ElementMarker09.ElementType || type.IsSubclassOf(ElementMarker09.ElementType))
			{
				return DocCommentBase.GetAttributesFromEnumerable(ElementMarker09.AttributesProperty.GetValue(this.target, null) as IEnumerable);
			}
			if (type.IsSubclassOf(ElementMarker10.ElementType))
			{
				return DocCommentBase.GetAttributesFromEnumerable(ElementMarker10.AttributesProperty.GetValue(this.target, null) as IEnumerable);
			}
			if (type.IsSubclassOf(MethodKindMarker.ElementType))
			{
				return DocCommentBase.GetAttributesFromEnumerable(MethodKindMarker.AttributesProperty.GetValue(this.target, null) as IEnumerable);
			}
			// For these three kinds, the attributes are read with MethodKindMarker's attribute
			// property from a linked, nested or related element, not from the target itself.
			if (type == CodeTypeKindHelper.ElementType || type.IsSubclassOf(CodeTypeKindHelper.ElementType))
			{
				return DocCommentBase.GetAttributesFromEnumerable(MethodKindMarker.AttributesProperty.GetValue(CodeTypeKindHelper.LinkedElementProperty.GetValue(this.target, null), null) as IEnumerable);
			}
			if (type == ClassTypeMarker.ElementType || type.IsSubclassOf(ClassTypeMarker.ElementType))
			{
				return DocCommentBase.GetAttributesFromEnumerable(MethodKindMarker.AttributesProperty.GetValue(ClassTypeMarker.NestedElementProperty.GetValue(this.target, null), null) as IEnumerable);
			}
			if (type == MethodTypeMarker.ElementType || type.IsSubclassOf(MethodTypeMarker.ElementType))
			{
				return DocCommentBase.GetAttributesFromEnumerable(MethodKindMarker.AttributesProperty.GetValue(MethodTypeMarker.RelatedElementProperty.GetValue(this.target, null), null) as IEnumerable);
			}
			// The exact ElementMarker10 type only gets this far because the earlier IsSubclassOf
			// test on it excludes the type itself.
			if (type == ElementMarker10.ElementType)
			{
				return DocCommentBase.GetAttributesFromEnumerable(ElementMarker10.AttributesProperty.GetValue(this.target, null) as IEnumerable);
			}
			return null;
		}

		/// <summary>
		/// Flattens attribute blocks of two shapes into T4.Attribute values, each holding a name
		/// and its argument strings. Items whose name is null are skipped. Any exception stops the
		/// reading, and the attributes gathered up to that point are returned. The result is never
		/// null: no input or no attributes gives an empty array.
		/// </summary>
		private static T4.Attribute[] GetAttributesFromEnumerable(IEnumerable attributes)
		{
			T4.Attribute[] array = new T4.Attribute[0];
			List<T4.Attribute> list = new List<T4.Attribute>();
			if (attributes != null)
			{
				try
				{
					foreach (object obj in attributes)
					{
						Type type = obj.GetType();
						if (type == AttributeBlockMarker.ElementType)
						{
							IEnumerable enumerable = AttributeBlockMarker.ItemsProperty.GetValue(obj, null) as IEnumerable;
							if (enumerable != null)
							{
								foreach (object obj2 in enumerable)
								{
									object obj3 = AttributeItemMarker.Name.GetValue(obj2, null);
									if (obj3 != null)
									{
										// The attribute goes into the list before its arguments
										// are read, so if reading the arguments throws, it stays
										// in the result with only some of its arguments.
										T4.Attribute attribute = new T4.Attribute
										{
											Name = obj3.ToString(),
											Arguments = new List<string>()
										};
										list.Add(attribute);
										object obj4 = AttributeItemMarker.ArgumentsProperty.GetValue(obj2, null);
										if (obj4 != null)
										{
											IEnumerable enumerable2 = AttributeArgumentsMarker.ElementsProperty.GetValue(obj4, null) as IEnumerable;
											if (enumerable2 != null)
											{
												foreach (object obj5 in enumerable2)
												{
													attribute.Arguments.Add(obj5.ToString());
												}
											}
										}
									}
								}
							}
						}
						else if (type == AttributeBlockMarker2.ElementType)
						{
							IEnumerable enumerable2 = AttributeBlockMarker2.ItemsProperty.GetValue(obj, null) as IEnumerable;
							if (enumerable2 != null)
							{
								foreach (object obj2 in enumerable2)
								{
									object obj6 = AttributeItemMarker2.Name.GetValue(obj2, null);
									if (obj6 != null)
									{
										T4.Attribute attribute2 = new T4.Attribute
										{
											Name = obj6.ToString(),
											Arguments = new List<string>()
										};
										list.Add(attribute2);
										object obj7 = AttributeItemMarker2.ArgumentsProperty.GetValue(obj2, null);
										if (obj7 != null)
										{
											IEnumerable enumerable3 = AttributeArgumentsMarker2.ElementsProperty.GetValue(obj7, null) as IEnumerable;
											if (enumerable3 != null)
											{
												foreach (object obj8 in enumerable3)
												{
													attribute2.Arguments.Add(obj8.ToString());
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
			}
			if (list != null && list.Count > 0)
			{
				array = list.ToArray();
			}
			return array;
		}

		protected internal string GetXmlCommentTextWithRegion(ICompilationUnit script, StringBuilder buffer, object element, out IRegion region)
		{
			region = null;
			StringBuilder stringBuilder = new StringBuilder(200);
			if (script != null)
			{
				CommentCollection xmlComment = script.GetXmlComment(element);
				if (xmlComment != null)
				{
					for (int i = 0; i < xmlComment.Count; i++)
					{
						IComment comment = xmlComment[i];
						string text;
						if (buffer != null && buffer.Length > 0)
						{
							text = comment.GetTextFromBuffer(buffer);
						}
						else
						{
							text = comment.Text;
						}
						if (text != null)
						{
							if (region == null && comment.Region != null)
							{
								// Cloned so that moving the end does not change the comment's own
								// region.
								region = comment.Region.Clone();
							}
							if (i == xmlComment.Count - 1 && comment.Region != null)
							{
								region.EndLine = comment.Region.EndLine;
								region.EndColumn = comment.Region.EndColumn;
								region.EndOffset = comment.Region.EndOffset;
							}
							if (stringBuilder.Length > 0)
							{
								stringBuilder.Append(Environment.NewLine);
							}
							stringBuilder.Append(text.Trim());
						}
					}
				}
			}
			if (this.IsDocCommentLine(stringBuilder.ToString(), this.language))
			{
				this.region = null;
				return string.Empty;
			}
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Collects the script comments whose parent is element, always reading comment.Text and
		/// never a buffer. The region is merged the same way as for XML comments. A column of -1 is
		/// treated as unknown: a missing start column becomes 1, and a missing end column is worked
		/// out from the editor. The same plain-comment test and field reset apply to the joined
		/// text.
		/// </summary>
		protected internal string GetScriptCommentText(IScript script, object element, out IRegion region)
		{
			region = null;
			StringBuilder stringBuilder = new StringBuilder();
			if (script != null)
			{
				CommentCollection commentCollection = script.ScriptComments.SearchByParent(element);
				if (commentCollection != null)
				{
					for (int i = 0; i < commentCollection.Count; i++)
					{
						IComment comment = commentCollection[i];
						string text = comment.Text;
						if (text != null)
						{
							if (region == null && comment.Region != null)
							{
								region = comment.Region.Clone();
								if (region.StartColumn == -1)
								{
									region.StartColumn = 1;
								}
							}
							if (i == commentCollection.Count - 1 && comment.Region != null)
							{
								region.EndLine = comment.Region.EndLine;
								region.EndColumn = comment.Region.EndColumn;
								region.EndOffset = comment.Region.EndOffset;
								if (region.EndColumn == -1)
								{
									try
									{
										// The end column becomes one past the last cursor column
										// of the end line. For example, a line ending at column 40
										// gives 41. If the editor lookup throws, the end column
										// stays -1.
										Microsoft.VisualStudio.Text.SnapshotPoint point = VsTextHelperService.GetSnapshotPoint(script.ProjectFile, region.EndLine, 1);
										point = VsTextHelperService.GetEndPositionOfLine(point);
										region.EndColumn = VsTextHelperService.GetCursorColumn(script.ProjectFile, point) + 1;
									}
									catch (Exception)
									{
									}
								}
							}
							if (stringBuilder.Length > 0)
							{
								stringBuilder.Append(Environment.NewLine);
							}
							stringBuilder.Append(text.Trim());
						}
					}
				}
			}
			if (this.IsDocCommentLine(stringBuilder.ToString(), this.language))
			{
				this.region = null;
				return string.Empty;
			}
			return stringBuilder.ToString();
		}

		protected internal bool IsDocCommentLine(string comment, CodeLanguage codeLanguage)
		{
			if (this.region != null && this.region.StartLine <= 3)
			{
				// A Visual Basic comment longer than 10 trimmed characters that starts with '''
				// and contains <summary> is kept. Any other comment starting with ' is dropped
				// unless it carries an exclude or inheritdoc tag. That includes ''' comments
				// without <summary>.
				if (codeLanguage == CodeLanguage.VisualBasic && !string.IsNullOrEmpty(comment) && comment.Trim().Length > 10 && comment.Trim().StartsWith("'''") && comment.IndexOf("<summary>") > 0)
				{
					return false;
				}
				if (comment != null && comment.Length > 2)
				{
					string text = comment.Trim();
					if (codeLanguage == CodeLanguage.VisualBasic && text.StartsWith("'"))
					{
						return !DocCommentBase.IsExcludeComment(text) && !DocCommentBase.IsInheritDocComment(text);
					}
					if (text.StartsWith("/*"))
					{
						return true;
					}
					if (text.StartsWith("///"))
					{
						if (text.StartsWith("////"))
						{
							return true;
						}
					}
					if (text.StartsWith("///"))
					{
						return false;
					}
					if (text.StartsWith("//"))
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Null or empty input gives null. The trimmed text is wrapped in an opening and a closing
		/// doc tag where either is missing. The opening check ignores case, while the closing check
		/// does not. For example, "/// &lt;summary&gt;Hi&lt;/summary&gt;" becomes a doc tag, a
		/// newline, "&lt;summary&gt;Hi&lt;/summary&gt;", a newline and a closing doc tag.
		/// </summary>
		protected internal static string NormalizeDocComment(string comment, CodeLanguage codeLanguage)
		{
			if (comment == null || comment.Length == 0)
			{
				return null;
			}
			string text = comment.Trim();
			if (!text.StartsWith("<doc>", StringComparison.InvariantCultureIgnoreCase))
			{
				text = "<doc>" + Environment.NewLine + text;
			}
			if (!text.EndsWith("</doc>"))
			{
				text = text + Environment.NewLine + "</doc>";
			}
			if (codeLanguage != CodeLanguage.Other)
			{
				string text2 = text;
				string text3;
				if (codeLanguage == CodeLanguage.CSharp || codeLanguage == CodeLanguage.CPlusPlus)
				{
					text3 = "///\\s*";
				}
				else
				{
					text3 = "'''\\s*";
				}
				// Every marker and the whitespace after it is removed wherever it appears, not
				// only at line starts. C# and C++ use "///", and every other language except Other
				// uses "'''". Other skips the stripping entirely.
				text = Regex.Replace(text2, text3, string.Empty);
			}
			return text;
		}

		/// <summary>
		/// Turns a return type into the full reflection name used for the comment. For an async
		/// member whose type name contains "Task`" and has generic arguments, the first argument is
		/// used, so async Task&lt;int&gt; gives the name of int. An async method returning plain
		/// Task, written with any of four qualifications and compared with the project's case
		/// sensitivity, is reported as System.Void. A null return type gives an empty string.
		/// context must not be null, because its modifiers are read first.
		/// </summary>
		protected internal string GetReturnTypeName(IReturnType returnType, IMember context)
		{
			if (returnType != null)
			{
				if ((context.Modifiers & MemberModifiers.Async) == MemberModifiers.Async && returnType.Name.IndexOf("Task`") >= 0 && returnType.GenericArguments != null && returnType.GenericArguments.Count > 0)
				{
					returnType = returnType.GenericArguments[0];
				}
				string text = returnType.GetFullReflectionName(context);
				try
				{
					IMethod method = context as IMethod;
					if (method != null && (method.Modifiers & MemberModifiers.Async) == MemberModifiers.Async && (string.Compare(text, "System.Threading.Tasks.Task", !method.ProjectFile.Project.CaseSensitive) == 0 || string.Compare(text, "Threading.Tasks.Task", !method.ProjectFile.Project.CaseSensitive) == 0 || string.Compare(text, "Tasks.Task", !method.ProjectFile.Project.CaseSensitive) == 0 || string.Compare(text, "Task", !method.ProjectFile.Project.CaseSensitive) == 0))
					{
						text = "System.Void";
					}
				}
				catch (Exception ex)
				{
					// A failure here is logged and the reflection name found so far is still
					// returned.
					UnhandledExceptionManager.LogExceptionHandler("GetFullTypeName: ", ex);
				}
				return text;
			}
			return string.Empty;
		}

		/// <summary>
		/// Maps a DTE access level to member modifiers. Default access maps to Private, both
		/// protected-or-internal forms map to ProtectedInternal, and any value not listed gives
		/// None.
		/// </summary>
		protected internal static MemberModifiers ToMemberModifiers(EnvDTE.vsCMAccess access)
		{
			MemberModifiers memberModifiers = MemberModifiers.None;
			switch (access)
			{
			case EnvDTE.vsCMAccess.vsCMAccessPublic:
				memberModifiers = MemberModifiers.Public;
				break;
			case EnvDTE.vsCMAccess.vsCMAccessPrivate:
				memberModifiers = MemberModifiers.Private;
				break;
			case EnvDTE.vsCMAccess.vsCMAccessProject:
				memberModifiers = MemberModifiers.Internal;
				break;
			case EnvDTE.vsCMAccess.vsCMAccessProtected:
				memberModifiers = MemberModifiers.Protected;
				break;
			case EnvDTE.vsCMAccess.vsCMAccessProjectOrProtected:
			case EnvDTE.vsCMAccess.vsCMAccessAssemblyOrFamily:
				memberModifiers = MemberModifiers.ProtectedInternal;
				break;
			case EnvDTE.vsCMAccess.vsCMAccessDefault:
				memberModifiers = MemberModifiers.Private;
				break;
			}
			return memberModifiers;
		}

		/// <summary>
		/// Matches a self-closing exclude tag with optional spaces before the slash, such as
		/// "&lt;exclude/&gt;" or "&lt;exclude /&gt;", anywhere in the text. A separate closing tag
		/// is not matched.
		/// </summary>
		protected internal static bool IsExcludeComment(string comment)
		{
			return !string.IsNullOrEmpty(comment) && DocCommentBase.excludeRegex.IsMatch(comment);
		}

		protected internal static bool IsInheritDocComment(string comment)
		{
			return !string.IsNullOrEmpty(comment) && DocCommentBase.inheritdocRegex.IsMatch(comment);
		}

		/// <summary>
		/// True only when the type providers are loaded and the element's type strictly derives
		/// from the token element type. The base type itself returns false.
		/// </summary>
		protected internal bool IsSupportedElement(object element)
		{
			return element != null && TypeAssemblyProvider.Assembly != null && TypeTokenProvider.ElementType != null && element.GetType().IsSubclassOf(TypeTokenProvider.ElementType);
		}

		/// <summary>
		/// Already in the wrapped form that NormalizeDocComment produces, and it matches
		/// excludeRegex.
		/// </summary>
		protected internal static string ExcludeXml = "<doc><exclude /></doc>";

		private static readonly Regex excludeRegex = new Regex("<exclude\\s*/>", RegexOptions.Compiled);

		private static readonly Regex inheritdocRegex = new Regex("<inheritdoc\\s*/>", RegexOptions.Compiled);

		protected DocumentContext member;

		private RuleConfiguration ruleConfiguration;

		protected object target;

		protected int indent;

		protected string sourceText;

		protected CodeLanguage language;

		/// <summary>
		/// The span of the comment found for the target. IsDocCommentLine reads it, so it has to be
		/// set before that test runs, and it is set back to null when the text is judged to be a
		/// plain comment.
		/// </summary>
		protected IRegion region;

		protected IProjectFile projectFile;

		/// <summary>
		/// When set, the constructor clears any found comment text but keeps its region.
		/// </summary>
		protected bool keepExisting;

		protected string name;

		protected string textPrefix;

		protected bool isReturnTypeRequired;

		protected bool isPreserved;

		protected bool isComplete;

		private string preparedText;

		/// <summary>
		/// Starts empty, so an instance made with the parameterless constructor reports an empty
		/// comment.
		/// </summary>
		protected string comment = string.Empty;
	}
}
