/*
 * Builds a code-model compilation unit from a XAML file or string. The text is first split into
 * per-line records, then tags are read one at a time through a XamlTagParser, which tracks element
 * nesting and resolves namespace prefixes. The root tag supplies the x:Class name, the base type
 * and the clr-namespace mappings. From these come a namespace declaration, using directives, a
 * partial class and a constructor. The instance fields hold per-parse state: the public entry
 * points reset the counters, ParseXaml fills the remaining fields, and ParseWithErrorHandling
 * clears most of them and writes line counts back to the project file.
 */
namespace CodeParsing
{
	using System.Collections;
	using System;
	using System.IO;
	using System.Xml;
	using TalreLio.CodeObjectModel.Reflection;
	using TalreLio.Core.Services;

	internal sealed class XamlFileParser : IParser
	{
		/// <summary>
		/// Number of lines found by GetLineInfos; copied to the project file's Lines in
		/// ParseWithErrorHandling's finally block.
		/// </summary>
		private int lineOffset;

		/// <summary>
		/// Count of lines holding only white space, incremented in GetLineInfos. It is reset at the
		/// start of each Parse so counts from an earlier parse do not carry over.
		/// </summary>
		private int emptyLinesOffset;

		/// <summary>
		/// Set by ParseXaml only while null and cleared in ParseWithErrorHandling's finally block,
		/// so it refers to the scanner of the parse in progress.
		/// </summary>
		private XamlTagParser currentScanner;

		private IProjectFile projectFile;

		/// <summary>
		/// Set by ParseXaml once the unit exists, so that if a later step throws, the error handler
		/// can still return that partial unit with its error flag set.
		/// </summary>
		private ICompilationUnit compilationUnitAnonymous;

		private IClass classAnonymous;

		/// <summary>
		/// Unlike the other per-parse fields, this is not cleared after a parse, so it keeps the
		/// constructor from the most recent parse that built a class.
		/// </summary>
		private IMethod methodAnonymous;

		/// <summary>
		/// Reads the file twice: once through a StreamReader to build line records, and again
		/// through LineTrackingXmlReader for tags. A null project file returns null.
		/// </summary>
		public ICompilationUnit Parse(IProjectFile projectFile)
		{
			this.lineOffset = 0;
			this.emptyLinesOffset = 0;
			if (projectFile == null)
			{
				return null;
			}
			string fullName = projectFile.FullName;
			LineTrackingXmlReader charArrayFileReader = null;
			XamlTagParser currentScanner = null;
			ProjectLanguage language = ProjectLanguage.Unknown;
			ICompilationUnit result;
			try
			{
				// The line records must exist before the scanner is built, because they are passed
				// to its constructor.
				Point[] lineInfos = this.GetLineInfos(projectFile);
				charArrayFileReader = new LineTrackingXmlReader(fullName);
				// Without a project the language stays Unknown, and ParseXaml then returns null
				// before reading any tag.
				if (projectFile != null && projectFile.Project != null)
				{
					language = projectFile.Project.Language;
				}
				currentScanner = new XamlTagParser(charArrayFileReader, language, lineInfos);
				result = this.ParseWithErrorHandling(projectFile, currentScanner);
			}
			finally
			{
				// This also runs when GetLineInfos or the reader constructor throws, for example
				// on a missing file. Such exceptions reach the caller, whereas errors inside
				// parsing are caught and logged by ParseWithErrorHandling.
				if (charArrayFileReader != null)
				{
					charArrayFileReader.Close();
					charArrayFileReader = null;
				}
				if (currentScanner != null)
				{
					currentScanner.Reset();
					currentScanner = null;
				}
			}
			return result;
		}

		/// <summary>
		/// Passes Languages.All as the language set.
		/// </summary>
		public ICompilationUnit Parse(IProjectFile projectFile, string fileContent)
		{
			return this.Parse(projectFile, fileContent, Languages.All);
		}

		/// <summary>
		/// Follows the same flow as the file overload, but both the line records and the tag reader
		/// read from the given string.
		/// </summary>
		public ICompilationUnit Parse(IProjectFile projectFile, string fileContent, Languages languages)
		{
			this.lineOffset = 0;
			this.emptyLinesOffset = 0;
			LineTrackingXmlReader charArrayFileReader = null;
			StringReader stringReader = null;
			XamlTagParser currentScanner = null;
			ProjectLanguage language = ProjectLanguage.Unknown;
			ICompilationUnit result;
			try
			{
				if (projectFile != null && projectFile.Project != null)
				{
					language = projectFile.Project.Language;
				}
				Point[] lineInfos = this.GetLineInfos(fileContent);
				stringReader = new StringReader(fileContent);
				charArrayFileReader = new LineTrackingXmlReader(stringReader);
				currentScanner = new XamlTagParser(charArrayFileReader, language, lineInfos);
				result = this.ParseWithErrorHandling(projectFile, currentScanner);
			}
			finally
			{
				// Closes the string reader, then the XML reader built on it, then resets the
				// scanner, whether or not parsing threw.
				if (stringReader != null)
				{
					stringReader.Close();
					stringReader = null;
				}
				if (charArrayFileReader != null)
				{
					charArrayFileReader.Close();
					charArrayFileReader = null;
				}
				if (currentScanner != null)
				{
					currentScanner.Reset();
					currentScanner = null;
				}
			}
			return result;
		}

		public ICompilationUnit ParseMembers(IProjectFile projectFile, string fileContent, IClass inheritedClass)
		{
			throw new NotImplementedException("The method or operation is not implemented.");
		}

		/// <summary>
		/// Turns parse failures into a logged ParserException plus a flagged result instead of an
		/// exception for the caller. Only OutOfMemoryException is rethrown. Inside the catch
		/// blocks, result is still null because the assignment never completed. The fallback is
		/// therefore compilationUnitAnonymous, which exists whenever ParseXaml threw after creating
		/// the unit, for example inside CreateClass.
		/// </summary>
		private ICompilationUnit ParseWithErrorHandling(IProjectFile projectFileLocal, XamlTagParser currentScannerLocal)
		{
			ICompilationUnit result = null;
			try
			{
				result = this.ParseXaml(projectFileLocal, currentScannerLocal);
			}
			catch (OutOfMemoryException)
			{
				throw;
			}
			catch (ParserException ex)
			{
				if (result == null && this.compilationUnitAnonymous != null)
				{
					result = this.compilationUnitAnonymous;
				}
				if (result != null)
				{
					result.SetErrorFlag();
				}
				// Keeps the wrapped exception's stack trace when there is one, so the log points
				// at the original failure rather than at the wrapper.
				ex.InnerCallStack = ((ex.InnerException != null) ? ex.InnerException.StackTrace : ex.StackTrace);
				IHandledExceptionService handledExceptionService = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
				handledExceptionService.LogExceptionHandler(ex);
			}
			catch (Exception exception)
			{
				if (result == null && this.compilationUnitAnonymous != null)
				{
					result = this.compilationUnitAnonymous;
				}
				if (result != null)
				{
					result.SetErrorFlag();
				}
				// Any other exception is wrapped in a ParserException that carries the partial
				// unit, which may be null, and is then logged the same way.
				ParserException ex2 = new ParserException(exception.Message, result);
				ex2.InnerCallStack = exception.StackTrace;
				IHandledExceptionService handledExceptionService2 = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
				handledExceptionService2.LogExceptionHandler(ex2);
			}
			finally
			{
				// Line counts are written back after every outcome, as long as a project file was
				// given, including after failures.
				if (currentScannerLocal != null && projectFileLocal != null)
				{
					projectFileLocal.Lines = this.lineOffset;
					projectFileLocal.EmptyLines = this.emptyLinesOffset;
				}
				if (this.currentScanner != null)
				{
					this.currentScanner = null;
				}
				// When the unit derives from ParserBase, its parse state is reset before the field
				// is dropped.
				ParserBase parserBase = this.compilationUnitAnonymous as ParserBase;
				if (parserBase != null)
				{
					parserBase.ResetParseState();
				}
				// Clearing these matters because ParseXaml only fills them while they are null.
				// Without this, the next parse would reuse this parse's objects.
				this.projectFile = null;
				this.compilationUnitAnonymous = null;
				this.classAnonymous = null;
			}
			return result;
		}

		/// <summary>
		/// Works in two phases. First it reads every tag into a TagCollection, linking each tag to
		/// its parent. Then it builds the model. An XmlException ends the reading but keeps the
		/// tags read so far, and the resulting unit gets the error flag and the exception message.
		/// </summary>
		private ICompilationUnit ParseXaml(IProjectFile projectFileLocal, XamlTagParser currentScannerLocal)
		{
			ICompilationUnit result = null;
			if (this.currentScanner == null)
			{
				this.currentScanner = currentScannerLocal;
			}
			if (this.projectFile == null)
			{
				this.projectFile = projectFileLocal;
			}
			ProjectLanguage language = currentScannerLocal.Language;
			if (language == ProjectLanguage.Unknown)
			{
				return null;
			}
			// These stay empty if no root tag is found or the root has no x:Class attribute.
			string xamlClass = string.Empty;
			string baseType = string.Empty;
			TagAttributeCollection tagAttributeCollection = new TagAttributeCollection();
			Hashtable xmlNamespaces = new Hashtable();
			bool rootTagRead = false;
			IRegion identifierRegion = null;
			bool isResourceDictionary = false;
			TagCollection tagCollection = new TagCollection();
			IXamlTag parentTag = null;
			Stack parentTags = new Stack();
			XamlTag xamlTag = null;
			bool hasXmlError = false;
			string xmlErrorMessage = string.Empty;
			try
			{
				xamlTag = (XamlTag)this.currentScanner.ReadNextTag();
				while (xamlTag.Type != TagType.EOF)
				{
					// An open or empty tag keeps the enclosing element as its parent. A close tag
					// is reassigned below: for <A><B/></A>, A gets null, B gets A, and the close
					// of A pops back to null, the same parent as its open tag.
					xamlTag.Parent = parentTag;
					if (!rootTagRead)
					{
						// Only the first open or empty tag is treated as the root. Tags of other
						// types that come before it are collected without being read as the root.
						if (xamlTag.Type == TagType.OpenTag || xamlTag.Type == TagType.EmptyTag)
						{
							if (string.Equals(xamlTag.Name, "ResourceDictionary", StringComparison.OrdinalIgnoreCase))
							{
								isResourceDictionary = true;
							}
							baseType = this.ReadRootTag(xamlTag, tagAttributeCollection, xmlNamespaces, ref xamlClass, ref identifierRegion);
							// An unqualified class name is prefixed with the project's root
							// namespace, so "MainWindow" with root namespace "App" becomes
							// "App.MainWindow". Without a project the name is kept as is.
							if (xamlClass.IndexOf('.') == -1 && projectFileLocal.Project != null)
							{
								xamlClass = projectFileLocal.Project.RootNamespace + "." + xamlClass;
							}
							rootTagRead = true;
						}
					}
					// Only namespaces declared on the root tag are known, because only ReadRootTag
					// fills xmlNamespaces. The default namespace is stored under "xmlns:", so a
					// tag with an empty prefix finds it here.
					if (xmlNamespaces.Count > 0)
					{
						string namespaceKey = "xmlns:" + xamlTag.Prefix;
						string namespaceUri = (string)xmlNamespaces[namespaceKey];
						if (namespaceUri != null)
						{
							xamlTag.SetNamespace(namespaceUri, xmlNamespaces);
						}
					}
					if (xamlTag.Type == TagType.OpenTag)
					{
						// The previous parent is pushed so that the matching close tag can restore
						// it.
						parentTags.Push(parentTag);
						parentTag = xamlTag;
					}
					else if (xamlTag.Type == TagType.CloseTag)
					{
						// If close tags outnumber open tags, the stack is empty and the current
						// parent is kept rather than popping.
						if (parentTags.Count > 0)
						{
							parentTag = (IXamlTag)parentTags.Pop();
						}
						xamlTag.Parent = parentTag;
					}
					tagCollection.Add(xamlTag);
					xamlTag = (XamlTag)this.currentScanner.ReadNextTag();
				}
			}
			catch (XmlException ex)
			{
				hasXmlError = true;
				xmlErrorMessage = ex.Message;
			}
			// The unit is created even after an XmlException, so a malformed file still yields a
			// unit holding the tags read so far.
			result = CreateCompilationUnit(projectFileLocal, null, language);
			if (hasXmlError && result != null)
			{
				result.SetErrorFlag();
				result.XamlValidationMessage = xmlErrorMessage;
			}
			if (this.compilationUnitAnonymous == null)
			{
				this.compilationUnitAnonymous = result;
			}
			this.compilationUnitAnonymous.ServerTags = tagCollection;
			// A ResourceDictionary root gets no class or constructor; its unit holds only the
			// tags.
			if (!isResourceDictionary)
			{
				IClass classLocal = CreateClass(projectFileLocal, language, result, xamlClass, baseType, identifierRegion, tagAttributeCollection);
				if (this.classAnonymous == null)
				{
					this.classAnonymous = classLocal;
				}
				this.methodAnonymous = this.CreateConstructor(language, result, classLocal);
				// Hands the new class and constructor to the scanner as its context, together with
				// the unit.
				currentScannerLocal.SetContext(classLocal, this.methodAnonymous);
				currentScannerLocal.CompilationUnit = result;
			}
			return result;
		}

		/// <summary>
		/// Null or empty content returns null and leaves both line counters unchanged.
		/// </summary>
		private Point[] GetLineInfos(string content)
		{
			Point[] result = null;
			if (content != null)
			{
				if (content.Length > 0)
				{
					TextReader textReader = new StringReader(content);
					try
					{
						result = this.GetLineInfos(textReader);
						textReader.Close();
					}
					finally
					{
						if (textReader != null)
						{
							textReader.Dispose();
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// A null project file or an empty path returns null without opening anything.
		/// </summary>
		private Point[] GetLineInfos(IProjectFile projectFile)
		{
			Point[] result = null;
			if (projectFile != null)
			{
				string fullName = projectFile.FullName;
				if (fullName != null)
				{
					if (fullName.Length > 0)
					{
						TextReader textReader = new StreamReader(fullName);
						try
						{
							result = this.GetLineInfos(textReader);
							textReader.Close();
						}
						finally
						{
							if (textReader != null)
							{
								textReader.Dispose();
							}
						}
					}
				}
			}
			return result;
		}

		private Point[] GetLineInfos(TextReader contentReader)
		{
			Point[] result = null;
			if (contentReader != null)
			{
				// Each Point holds (line length, start offset). Offsets follow each line's actual
				// terminator, e.g. with "\r\n" lines of length 3 and 5 start at 0 and 5.
				ArrayList arrayList = new ArrayList(10000);
				string text = contentReader.ReadToEnd();
				char[] lineEnds = new char[] { '\r', '\n' };
				int offset = 0;
				while (offset < text.Length)
				{
					// IndexOfAny finds the next '\r' or '\n'. When neither remains, the final line
					// runs to the end of the text.
					int end = text.IndexOfAny(lineEnds, offset);
					int lineLength = ((end < 0) ? text.Length : end) - offset;
					Point value = new Point(lineLength, offset);
					arrayList.Add(value);
					// The same pass counts the lines for the project file; a line of only white
					// space counts as empty.
					if (text.Substring(offset, lineLength).Trim().Length == 0)
					{
						this.emptyLinesOffset++;
					}
					if (end < 0)
					{
						break;
					}
					// "\r\n" is skipped as one terminator; a lone '\r' or '\n' skips one
					// character. Text ending in a terminator adds no trailing empty line, so "a\n"
					// yields one record of (1, 0).
					offset = end + ((text[end] == '\r' && end + 1 < text.Length && text[end + 1] == '\n') ? 2 : 1);
				}
				result = new Point[arrayList.Count];
				arrayList.CopyTo(result);
				this.lineOffset = result.Length;
			}
			return result;
		}

		/// <summary>
		/// Uses a CSharpParser or VisualBasicParser as the unit. It adds a root namespace
		/// declaration, named after the project's root namespace or, with no project, the parser
		/// service's global namespace. That declaration gets a using directive whose empty-alias
		/// member refers to the namespace itself.
		/// </summary>
		private static ICompilationUnit CreateCompilationUnit(IProjectFile projectFileLocal, IAnalyzer analyzerLocal, ProjectLanguage language)
		{
			ICompilationUnit compilationUnit = null;
			if (language == ProjectLanguage.CSharp)
			{
				compilationUnit = new CSharpParser(projectFileLocal, analyzerLocal);
			}
			else if (language == ProjectLanguage.VisualBasic)
			{
				compilationUnit = new VisualBasicParser(projectFileLocal, analyzerLocal);
			}
			IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
			INamespaceDeclaration namespaceDeclaration = new NamespaceResolver(projectFileLocal, null, (projectFileLocal.Project != null) ? projectFileLocal.Project.RootNamespace : parserService.GlobalNamespace, compilationUnit, null);
			compilationUnit.NamespaceDeclarations.Add(namespaceDeclaration);
			IUsing @using = new UsingDirective(null, compilationUnit, namespaceDeclaration);
			IUsingMember usingMember = new UsingMember(@using, namespaceDeclaration.FullyQualifiedName);
			@using.Aliases.Add(string.Empty, usingMember);
			namespaceDeclaration.Using = @using;
			compilationUnit.UsingDirectives.Add(namespaceDeclaration, namespaceDeclaration.Using);
			return compilationUnit;
		}

		/// <summary>
		/// The class's namespace is the x:Class text before its last dot. It is declared under the
		/// unit's first namespace declaration, which CreateCompilationUnit created.
		/// </summary>
		private static IClass CreateClass(IProjectFile projectFileLocal, ProjectLanguage language, ICompilationUnit compilationUnitLocal, string xamlClass, string baseType, IRegion identifierRegion, TagAttributeCollection tagAttributeCollectionLocal)
		{
			IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
			string name = GetNamespace(xamlClass);
			if (name.Length == 0)
			{
				name = "";
			}
			INamespaceDeclaration namespaceDeclaration = new NamespaceResolver(projectFileLocal, compilationUnitLocal.NamespaceDeclarations[0], name, compilationUnitLocal, null);
			AddUsings(compilationUnitLocal, tagAttributeCollectionLocal, namespaceDeclaration);
			IClass @class = null;
			bool staticClass = false;
			if (language == ProjectLanguage.CSharp)
			{
				staticClass = true;
				@class = new ClassDeclaration2(identifierRegion, namespaceDeclaration, null, compilationUnitLocal, null, MemberModifiers.Partial, null);
			}
			else if (language == ProjectLanguage.VisualBasic)
			{
				@class = new ClassDeclarationParser(identifierRegion, namespaceDeclaration, null, compilationUnitLocal, null, MemberModifiers.Partial, null);
			}
			if (@class != null)
			{
				@class.FullyQualifiedName = xamlClass;
				ITypeDeclaration currentTypeDeclaration = @class.CurrentTypeDeclaration;
				@class.TypeDeclarations.Add(currentTypeDeclaration);
				compilationUnitLocal.NamespaceDeclarations.Add(namespaceDeclaration);
				string projectName;
				if (compilationUnitLocal != null && compilationUnitLocal.Project != null)
				{
					projectName = compilationUnitLocal.Project.Name;
				}
				else
				{
					projectName = null;
				}
				// If the parser service already knows a class with this name, the new declaration
				// is merged into it. The existing model is then returned, so all partial
				// declarations share one class object.
				ClassModel existingClass = (ClassModel)parserService.GetClass(projectName, xamlClass, staticClass);
				if (existingClass != null)
				{
					existingClass.AddDeclaration(currentTypeDeclaration, @class.Attributes, @class.Parent, compilationUnitLocal);
					existingClass.TypeDeclarations.Add(currentTypeDeclaration);
					@class = (IClass)existingClass;
				}
				if (compilationUnitLocal != null)
				{
					// The base type taken from the root tag is recorded only for Visual Basic
					// units.
					if (compilationUnitLocal.Language == ProjectLanguage.VisualBasic && baseType != null)
					{
						if (baseType.Length > 0)
						{
							IReturnType returnType = new TypeReference(baseType);
							currentTypeDeclaration.BaseTypes.Add(returnType);
							@class.BaseTypes.Add(returnType);
						}
					}
				}
				compilationUnitLocal.TypesTable.Add(@class);
			}
			return @class;
		}

		/// <summary>
		/// Returns the root element's local name, qualified when an attribute with the element's
		/// prefix declares a clr-namespace. For example, "clr-namespace:App.Views;assembly=App" cut
		/// after its 14-character "clr-namespace:" prefix and at ';' turns "MyWindow" into
		/// "App.Views.MyWindow".
		/// </summary>
		private string ReadRootTag(IXamlTag tag, TagAttributeCollection tagAttributeCollectionTree, Hashtable xmlNamespaces, ref string xamlClass, ref IRegion identifierRegion)
		{
			string result = tag.Name;
			string prefix = string.Empty;
			int index = result.IndexOf(':');
			if (index > 0)
			{
				prefix = result.Substring(0, index);
				result = result.Substring(index + 1);
			}
			int count = tag.Attributes.Count;
			IXamlTagAttribute xamlTagAttribute = null;
			string attributeName = string.Empty;
			string attributeValue = string.Empty;
			for (int i = 0; i < count; i++)
			{
				xamlTagAttribute = (IXamlTagAttribute)tag.Attributes[i];
				attributeName = xamlTagAttribute.FullName;
				attributeValue = xamlTagAttribute.Value;
				if (string.Equals(attributeName, "x:Class", StringComparison.OrdinalIgnoreCase))
				{
					xamlClass = attributeValue;
					identifierRegion = xamlTagAttribute.ValueRegion;
				}
				else if (attributeName.StartsWith("xmlns", StringComparison.OrdinalIgnoreCase) && attributeValue != null)
				{
					string key = attributeName;
					// The default namespace is keyed as "xmlns:", matching the "xmlns:" + prefix
					// lookup that ParseXaml builds for unprefixed tags. A later declaration with
					// the same key overwrites an earlier one.
					if (string.Equals(attributeName, "xmlns", StringComparison.OrdinalIgnoreCase))
					{
						key = key + ":";
					}
					xmlNamespaces[key] = attributeValue;
					if (attributeValue.Length > 0)
					{
						if (attributeValue.StartsWith("clr-namespace:", StringComparison.OrdinalIgnoreCase))
						{
							// Every clr-namespace declaration is kept for AddUsings, whether or
							// not the root tag uses its prefix.
							tagAttributeCollectionTree.Add(xamlTagAttribute);
							if (prefix.Length > 0 && string.Equals(xamlTagAttribute.Prefix, prefix, StringComparison.OrdinalIgnoreCase))
							{
								attributeValue = attributeValue.Substring(14);
								index = attributeValue.IndexOf(';');
								if (index > 0)
								{
									attributeValue = attributeValue.Substring(0, index);
								}
								result = attributeValue + "." + result;
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Returns "App.Views" for "App.Views.Main", and an empty string when there is no dot.
		/// </summary>
		private static string GetNamespace(string xClass)
		{
			if (xClass == null || xClass.Length == 0)
			{
				return string.Empty;
			}
			int index = xClass.LastIndexOf('.');
			if (index < 0)
			{
				return string.Empty;
			}
			return xClass.Substring(0, index);
		}

		/// <summary>
		/// Creates one identifier per dotted part, each named with the qualified text up to that
		/// part. Each part's region is cloned from the base and shifted by the text before it. With
		/// base start S, "App.Views" gives "App" starting at S and "App.Views" spanning S+4 to S+9.
		/// </summary>
		private static IdentifierCollection CreateIdentifiers(IUsingMember usingMember, string name, IRegion members2)
		{
			IdentifierCollection identifierCollection = new IdentifierCollection();
			char[] separator = new char[]
			{
				'.'
			};
			string[] members;
			if ((members = name.Split(separator)) != null && members.Length > 0)
			{
				string left = string.Empty;
				string[] array = members;
				for (int i = 0; i < array.Length; i++)
				{
					string part = array[i];
					IRegion region = members2.Clone();
					int shift = (left.Length == 0) ? 0 : (left.Length + ".".Length);
					region.StartColumn += shift;
					region.StartOffset += shift;
					region.EndOffset = region.StartOffset + part.Length;
					left = ((left.Length == 0) ? part : left + "." + part);
					ITypeIdentifier identifier = TypeIdentifierFactory.Create(left, part, region, IdentifierType.Type, usingMember);
					identifierCollection.Add(identifier);
				}
			}
			return identifierCollection;
		}

		/// <summary>
		/// Gives the declaration its own using directive, with an empty alias for its own namespace
		/// and one member per clr-namespace attribute. The directive's region comes from the first
		/// attribute that has a region.
		/// </summary>
		private static void AddUsings(ICompilationUnit compilationUnitLocal, TagAttributeCollection tagAttributeCollectionLocal, INamespaceDeclaration namespaceDeclaration)
		{
			IUsing @using = new UsingDirective(null, compilationUnitLocal, namespaceDeclaration);
			namespaceDeclaration.Using = @using;
			@using.Aliases.Add(string.Empty, new UsingMember(@using, namespaceDeclaration.FullyQualifiedName));
			IRegion region = null;
			int count = tagAttributeCollectionLocal.Count;
			for (int i = 0; i < count; i++)
			{
				ITagAttribute tagAttribute = tagAttributeCollectionLocal[i];
				if (tagAttribute != null)
				{
					IRegion identifierRegion = null;
					string text = GetClrNamespace(tagAttribute, ref identifierRegion);
					IUsingMember usingMember = new UsingMember(@using, text);
					if (region == null && identifierRegion != null)
					{
						region = identifierRegion;
					}
					IdentifierCollection idnts = CreateIdentifiers(usingMember, text, identifierRegion);
					usingMember.DeclarationIdentifiers.AddRange(idnts);
					@using.Usings.Add(usingMember);
				}
			}
			if (region != null)
			{
				@using.Region = region;
			}
		}

		/// <summary>
		/// 14 is the length of "clr-namespace:"; the value region is moved past that prefix. When a
		/// ';' follows, the name and the region end there; otherwise the region's end is left
		/// unchanged.
		/// </summary>
		private static string GetClrNamespace(ITagAttribute namespaceTagAttribute, ref IRegion trestRegion)
		{
			string clrNamespace = namespaceTagAttribute.Value.Substring(14);
			trestRegion = namespaceTagAttribute.ValueRegion;
			trestRegion.StartColumn += 14;
			trestRegion.StartOffset += 14;
			int separatorIndex = clrNamespace.IndexOf(';');
			if (separatorIndex > 0)
			{
				clrNamespace = clrNamespace.Substring(0, separatorIndex);
				trestRegion.EndColumn = trestRegion.StartColumn + separatorIndex;
				trestRegion.EndOffset = trestRegion.StartOffset + separatorIndex;
			}
			return clrNamespace;
		}

		/// <summary>
		/// Builds a language-specific constructor with a region of all -1 values and a new block.
		/// It registers the constructor in the class's methods, the class's inner members and the
		/// unit's member table. For any other language nothing is added and null is returned.
		/// </summary>
		private IMethod CreateConstructor(ProjectLanguage language, ICompilationUnit compilationUnitLocal, IClassInterface cls)
		{
			IMethod method = null;
			IBlock block = null;
			if (language == ProjectLanguage.CSharp)
			{
				method = new ConstructorDeclaration(RegionFactory.CreateRegion(-1, -1, -1, -1, -1, -1), cls, compilationUnitLocal, null, MemberModifiers.Partial, null);
				block = new BlockParser(method, compilationUnitLocal);
			}
			else if (language == ProjectLanguage.VisualBasic)
			{
				method = new ConstructorParser(RegionFactory.CreateRegion(-1, -1, -1, -1, -1, -1), cls, compilationUnitLocal, null, MemberModifiers.Partial, null);
				block = new BlockParser3(method, compilationUnitLocal);
			}
			if (method != null)
			{
				method.Block = block;
				cls.Methods.Add(method);
				cls.InnerMembers.Add(method);
				compilationUnitLocal.TypeMembersTable.Add(method);
			}
			return method;
		}
	}
}
