/*
 * Looks up documentation comments for code members so that a member can inherit the comment of the
 * member it overrides or implements. The public entry points find the base member through
 * CodeModelHelper and fetch its raw XML comment through the object overload of
 * GetBaseMemberDocComment. They then pass that comment to NormalizeDocComment, which wraps it in a
 * single <doc> root and strips the line markers. The raw text comes from one of three places: the
 * parsed source unit's XML comments, a DocCommentLocator built for an assembly or project file, or
 * the EnvDTE DocComment property. When an inherited constructor comment lands on an
 * Exception-derived class, its type crefs are rewritten to that class's name.
 */
using System;
using System.Xml;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections.Generic;

using EnvDTE;
using EnvDTE80;

using TalreLio.GhostDoc;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Parser.Services;
using TalreLio.Refactoring.Utils;

namespace DocComments
{
	internal static class DocCommentHelper
	{
		#region Fields

		/// <summary>
		/// One static dictionary is handed to every DocCommentLocator this class creates, so they
		/// all share the same XmlDocument store for as long as the class is loaded. Nothing here
		/// ever clears it.
		/// </summary>
		private static Dictionary<string, XmlDocument> loadedXmlDocuments =
			new Dictionary<string, XmlDocument>();

		#endregion

		#region Methods

		public static string GetInheritedDocComment(IMember member,
			CodeLanguage codeLanguage)
		{
			#region Suppress inherited comments preference

			IPropertyService propertyService =
				(IPropertyService)ServiceManager.Services.GetService(
				typeof(IPropertyService));

			// The preference defaults to false, so the base lookup runs unless the property is set
			// explicitly.
			bool skipInheritedComments = propertyService.GetProperty(
				"SkipInheritedComments", false);

			if (skipInheritedComments) return string.Empty;

			#endregion

			// The cast keeps the static type IMember, so this calls the private overload that
			// searches for the base member. It does not call the object overload, which would read
			// the member's own comment.
			return GetBaseMemberDocComment(member as IMember, codeLanguage);
		}

		public static string GetDocCommentFromCodeElement(object member,
			CodeLanguage codeLanguage)
		{
			string baseComment = null;
			try
			{
				CodeElement codeMember = CodeModelHelper.FindBaseMemberOfObject(member, codeLanguage);
				// A member with no resolvable base member yields an empty string, not null.
				if(codeMember == null) return string.Empty;

				string xmlComment = GetBaseMemberDocComment(
					codeMember, codeLanguage);
				
				// NormalizeDocComment returns null for an empty comment, so callers can get null
				// as well as empty. Any exception along the way becomes an empty string.
				baseComment = NormalizeDocComment(xmlComment, codeLanguage);
			}
			catch
			{
				baseComment = string.Empty;
			}

			return baseComment;
		}

		public static string GetDocCommentFromCodeEvent(object member, CodeLanguage codeLanguage)
		{
			string baseComment = null;
			try
			{
				// A base member that is not an event fails the cast and gives an empty result.
				CodeEvent codeEvent = CodeModelHelper.FindBaseMemberOfObject(member, codeLanguage) as CodeEvent;
				if(codeEvent == null)
				{
					return string.Empty;
				}

				string xmlComment = GetBaseMemberDocComment(
					codeEvent, codeLanguage);

				baseComment = NormalizeDocComment(xmlComment, codeLanguage);
			}
			catch
			{
				baseComment = string.Empty;
			}

			return baseComment;
		}

		public static string GetXmlCommentText(ICompilationUnit unit, object member,
			out IRegion commentRegion)
		{
			// The out region stays null when the unit is null, when no comments are found, or when
			// every comment has null text.
			commentRegion = null;

			StringBuilder sb = new StringBuilder();

			if(unit != null)
			{
				CommentCollection comments = unit.GetXmlComment(member);
				if(comments != null)
				{
					for(int i = 0, count = comments.Count; i < count; i++)
					{
						IComment comment = comments[i];

						string commentText = comment.Text;
						if(commentText == null) continue;

						// The region starts as a copy of the first comment that has one, so the
						// shared region of the comment object itself is not modified.
						if(commentRegion == null && comment.Region != null)
						{
							commentRegion = comment.Region.Clone();
						}

						if(i == count - 1)
						{
							if(comment.Region != null)
							{
								commentRegion.EndLine = comment.Region.EndLine;
								commentRegion.EndColumn = comment.Region.EndColumn;
								commentRegion.EndOffset = comment.Region.EndOffset;
							}
						}

						// Each non-null comment text is trimmed and joined to the others with
						// newlines, and no marker is added.
						if(sb.Length > 0)
						{
							// add new line
							sb.Append(Environment.NewLine);
						}

						sb.Append(commentText.Trim());
					}
				}
			}

			return sb.ToString();
		}

		#endregion

		#region Utilities

		internal static string NormalizeDocComment(string comment, CodeLanguage codeLanguage)
		{
			// Empty input gives null rather than an empty string.
			if(comment == null || comment.Length == 0) return null;

			string outerXml = comment.Trim();
			// Wraps the text in one <doc> root. For example, in C# "/// <summary>x</summary>"
			// becomes "<doc>", newline, "<summary>x</summary>", newline, "</doc>". C++ text keeps
			// its markers.
			if(!outerXml.StartsWith("<doc>", StringComparison.InvariantCultureIgnoreCase))
			{
				outerXml = outerXml.Insert(0, "<doc>" + Environment.NewLine);
			}
			if(!outerXml.EndsWith("</doc>"))
			{
				outerXml = outerXml.Insert(outerXml.Length, Environment.NewLine + "</doc>");
			}
			// C++ text keeps its markers. C# removes each "///" and the whitespace after it, and
			// every other language removes "'''" the same way, anywhere in the text.
			if(codeLanguage != CodeLanguage.CPlusPlus)
			{
				outerXml = Regex.Replace(outerXml,
					codeLanguage == CodeLanguage.CSharp ? @"///\s*" : @"'''\s*", string.Empty);
			}
			return outerXml;
		}

		/// <summary>
		/// Gets the comment from code element object.
		/// </summary>
		/// <param name="member">If member is member ect.</param>
		internal static string GetBaseMemberDocComment(object member,
			CodeLanguage codeLanguage)
		{
			// Sources are tried in order: a referenced assembly's documentation, then the source
			// unit's XML comments, then the DocComment property of an EnvDTE function, event or
			// property. Anything else gives an empty string.
			IMember ciMember = member as IMember;
			if(ciMember != null)
			{
				if(ciMember.Parent != null)
				{
					if(ciMember.Parent is ISystemClass)
					{
						IReferenceService referenceService =
							(IReferenceService)ServiceManager.Services.GetService(
							typeof(IReferenceService));

						if(referenceService != null)
						{
							string asmLocation =
								referenceService.GetSystemClassAssembly(ciMember.Parent);

							// If the reference service or the assembly location is missing,
							// control falls past the unit check, because the parent is a system
							// class, and on to the EnvDTE checks.
							if(asmLocation != null)
							{
								DocCommentLocator docGen = new DocCommentLocator(asmLocation, loadedXmlDocuments);

								string currentXmlComment = docGen.GetDocId(ciMember,
									codeLanguage);

								return currentXmlComment;
							}
						}
					}
				}

				if (ciMember.Unit != null && !(ciMember.Parent is ISystemClass))
				{
					IRegion commentRegion;
					string currentXmlComment = GetXmlCommentText(ciMember.Unit,
						ciMember, out commentRegion);

					return currentXmlComment;
				}
			}

			// Reading DocComment can throw. The fallback then builds a locator from the first file
			// name of the element's project item.
			CodeFunction func = member as CodeFunction;
			if(func != null)
			{
				string inheritedComment;
				try
				{
					inheritedComment = func.DocComment;
				}
				catch(Exception ex)
				{
					LoggingService.LogError("GetBaseMemberDocComment function", ex);
					DocCommentLocator docGen = new DocCommentLocator(
						func.ProjectItem.FileNames[0], loadedXmlDocuments);

					inheritedComment = docGen.GetDocId(func,
						codeLanguage);
				}

				return inheritedComment;
			}

			CodeEvent ev = member as CodeEvent;
			if(ev != null)
			{
				string inheritedComment;
				try
				{
					inheritedComment = ev.DocComment;
				}
				catch(Exception err)
				{
					LoggingService.LogError("GetBaseMemberDocComment event", err);
					DocCommentLocator docGen = new DocCommentLocator(ev.ProjectItem.FileNames[0],
						loadedXmlDocuments);

					inheritedComment = docGen.GetDocId(ev, codeLanguage);
				}

				return inheritedComment;
			}

			CodeProperty codeProperty = member as CodeProperty;
			if(codeProperty != null)
			{
				string inheritedComment;
				try
				{
					inheritedComment = codeProperty.DocComment;
				}
				catch(Exception err)
				{
					LoggingService.LogError("GetBaseMemberDocComment property", err);
					DocCommentLocator docGen = new DocCommentLocator(codeProperty.ProjectItem.FileNames[0],
						loadedXmlDocuments);

					inheritedComment = docGen.GetDocId(codeProperty, codeLanguage);
				}

				return inheritedComment;
			}

			return string.Empty;
		}

		private static string GetBaseMemberDocComment(IMember member,
			CodeLanguage codeLanguage)
		{
			// Each failed step below returns this empty string.
			string baseComment = string.Empty;

			IClassInterface parentClass = member.Parent as IClassInterface;
			if(parentClass == null) return baseComment;

			IRegion region = member.Region;
			// The identifier's region is preferred so that the start position falls on the
			// member's name, which GetMemberAtRegion uses to find the element.
			if(member.DeclarationIdentifier != null)
			{
				region = member.DeclarationIdentifier.Region;
			}

			CodeElement codeMember = GetMemberAtRegion(member.ProjectFile, region);
			if(codeMember == null) return baseComment;

			CodeElement baseMember = CodeModelHelper.FindBaseMember(codeMember,
				null, codeLanguage);
			if(baseMember == null) return baseComment;

			try
			{
				string xmlComment = GetBaseMemberDocComment(baseMember, codeLanguage);
				// Only an empty result ends the lookup. A null result starts the search by name
				// below.
				if(!string.IsNullOrEmpty(xmlComment))
				{
					IMethod method = member as IMethod;
					// Only constructors of classes derived from System.Exception get their crefs
					// rewritten, before normalization wraps the text.
					if(method != null && method.IsConstructor
						&& IsSystemExceptionConstructor(member.Parent))
					{
						UpdateCrefTypeForConstructor(ref xmlComment, member.Parent.Name);
					}

					baseComment = NormalizeDocComment(xmlComment, codeLanguage);
				}
				else if(xmlComment == null)
				{
					SolutionParserService parserService =
						(SolutionParserService)ServiceManager.Services.GetService(
						typeof(ParserService));

					// The base member's full name is parsed, with a space appended, into a return
					// type whose parts give the member name and its declaring type.
					IReturnType returnType = parserService.ParseReturnType(
						string.Concat(baseMember.FullName, " "),
						member.ProjectFile.Project.Language);

					if(returnType != null)
					{
						string memberName = returnType.Name;
						// A generic arity suffix is dropped, for example "Method`1" becomes
						// "Method".
						if(memberName.IndexOf('`') >= 0)
						{
							memberName = memberName.Substring(0, memberName.IndexOf('`'));
						}

						string fullName = returnType.FullyQualifiedName;
						string typeFullName;
						// The type's full name is everything before the last dot, and the type
						// name is the segment after it. For example, "NS.Outer.Method" gives
						// "NS.Outer" and "Outer". A name with no dot, or with a dot only at index
						// 0, is left as it is.
						if(string.IsNullOrEmpty(fullName) || fullName.LastIndexOf('.') <= 0)
						{
							typeFullName = fullName;
						}
						else
						{
							typeFullName = fullName.Substring(0, fullName.LastIndexOf('.'));
						}

						string typeName;
						if(string.IsNullOrEmpty(typeFullName) || typeFullName.LastIndexOf('.') <= 0)
						{
							typeName = typeFullName;
						}
						else
						{
							typeName = typeFullName.Substring(typeFullName.LastIndexOf('.') + 1);
						}

						// A parent return type, when present, overrides both derived values.
						if(returnType.ParentReturnType != null)
						{
							typeFullName = returnType.ParentReturnType.FullyQualifiedName;
							typeName = returnType.ParentReturnType.Name;
						}

						if(typeName.IndexOf('`') >= 0)
						{
							typeName = typeName.Substring(0, typeName.IndexOf('`'));
						}

						baseMember = CodeModelHelper.FindMemberInSolution(
							codeMember.ProjectItem.ContainingProject, typeFullName, typeName,
							memberName, member.ProjectFile.Project.Language);

						// If this second member's comment is also empty or null, the method
						// returns the empty string.
						if(baseMember != null)
						{
							xmlComment = GetBaseMemberDocComment(baseMember, codeLanguage);
							if(!string.IsNullOrEmpty(xmlComment))
							{
								IMethod method = member as IMethod;
								if(method != null && method.IsConstructor
									&& IsSystemExceptionConstructor(member.Parent))
								{
									UpdateCrefTypeForConstructor(ref xmlComment, member.Parent.Name);
								}

								baseComment = NormalizeDocComment(xmlComment, codeLanguage);
								return baseComment;
							}
						}
					}
				}
			}
			catch(Exception ex)
			{
				// Errors are logged and an empty comment is returned.
				LoggingService.LogError("GetBaseMemberDocComment error: ", ex);
			}

			return baseComment;
		}

		#region GetMemberAtRegion

		private static CodeElement GetMemberAtRegion(IProjectFile unit, IRegion region)
		{
			// Only the region's start line and column are used, and a null region gives null.
			if(region != null)
			{
				return CodeModelHelper.GetPropertyOrMemberAtPosition(unit, region.StartLine, region.StartColumn);
			}

			return null;
		}

		#endregion


		/// <summary>
		/// Determines whether the specified type inherits from System.Exception.
		/// </summary>
		/// <param name="imember">type to check whether is System Exception.</param>
		/// <issue>Refactoring services</issue>
		/// <returns>Check result</returns>
		private static bool IsSystemExceptionConstructor(IType imember)
		{
			// The type itself is checked, not whether a constructor is involved. Callers test
			// IsConstructor themselves.
			IClassInterface ci = imember as IClassInterface;
			if(ci == null)
			{
				// not class. it can not be system exception. No need to go on :)
				return false;
			}

			IParserService parser =
				(IParserService)ServiceManager.Services.GetService(
				typeof(IParserService));

			IClassInterface seException =
				parser.GetSystemClass("System.Exception", true);

			// If System.Exception cannot be resolved, the answer is false.
			if(seException != null)
			{
				ClassHelper ch = new ClassHelper();
				if(ch.IsInheritedFrom(ci, seException))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Converts the <paramref name="value"/> of XmlElement to new type.
		/// </summary>
		/// <issue>Refactoring services</issue>
		/// <param name="value">xml string</param>
		/// <param name="newType">new value.</param>
		private static void UpdateCrefTypeForConstructor(ref string value,
			string newType)
		{
			try
			{
				XmlDocument xmlDoc = new XmlDocument();
				// With no resolver, external resources such as DTDs are not fetched while loading.
				xmlDoc.XmlResolver = null;
				// LoadXml needs exactly one root element. Text with several top-level elements
				// throws, and the catch below then leaves the value unchanged.
				xmlDoc.LoadXml(value);

				bool isUpdated = false;

				// Only see elements that are direct children of a summary element anywhere in the
				// document are matched.
				XmlNodeList valueNodes = xmlDoc.SelectNodes(
					"//summary/see[@cref]");

				if(valueNodes != null)
				{
					foreach(XmlNode valueNode in valueNodes)
					{
						if(valueNode.Attributes["cref"] != null)
						{
							string cref = valueNode.Attributes["cref"].Value;
							if(cref != null)
							{
								if(cref.Length > 2)
								{
									// A type reference longer than the bare "T:" prefix is
									// replaced by the class name with no prefix. For example,
									// "T:System.Exception" becomes "MyError" when newType is
									// "MyError".
									if(cref.StartsWith("T:"))
									{
										valueNode.Attributes["cref"].Value =
											newType;

										isUpdated = true;
									}
								}
							}
						}
					}
				}

				// The document is serialized back only when a cref changed, so unmatched text
				// keeps its original form.
				if(isUpdated)
				{
					value = xmlDoc.OuterXml;
				}
			}
			catch(Exception ex)
			{
				// A failure is logged and the caller's string is left as it was.
				UnhandledExceptionManager.LogExceptionHandler(
					"UpdateCrefTypeForConstructor: ", ex);
			}
		}

		#endregion
	}
}
