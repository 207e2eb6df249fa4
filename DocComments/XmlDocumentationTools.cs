/*
 * Builds an XML documentation file from a map of members to their comment text, and looks for help
 * compilers installed on disk. GenerateXmlDocumentation assembles the whole file in one shared
 * static StringBuilder. It passes each member's text through GetValidXmlComment, which swaps
 * unparsable text for a red placeholder, then writes the file and parses it again to report
 * malformed output. The compiler lookups search Program Files, or its " (x86)" variant when that
 * exists, on each fixed drive by replacing the drive letter. Calls to GenerateXmlDocumentation
 * must not overlap, because they share the builder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Security;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Schema;
using System.Xml.XPath;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.GhostDoc;

namespace DocComments
{
	static class XmlDocumentationTools
	{
		/// <summary>
		/// Returned in place of a member's comment when that comment fails to parse.
		/// </summary>
		const string BadlyFormedXmlComment = "<summary><font color=\"red\">Badly formed XML comment.</font></summary>";
		/// <summary>
		/// Cleared at the start of GenerateXmlDocumentation and again in its finally block, so its
		/// contents never carry over between successful calls.
		/// </summary>
		static readonly StringBuilder documentationBuilder = new StringBuilder(1024);
		/// <summary>
		/// Returns true only when FindMsHelp2Compiler yields a non-empty path that exists as a
		/// directory; any exception is logged and gives false.
		/// </summary>
		internal static bool HasMsHelp2Compiler()
		{
			try
			{
				string compilerPath = FindMsHelp2Compiler();
				if (compilerPath != null)
				{
					if (compilerPath.Length > 0)
					{
						if (Directory.Exists(compilerPath))
						{
							return true;
						}
					}
				}
			}
			catch (Exception ex)
			{
				UnhandledExceptionManager.LogExceptionHandler("HasMSHelp2Compiler: ", ex);
			}

			return false;
		}

		/// <summary>
		/// Checks the SDK search for hxcomp.exe first, then two fixed folders under Program Files;
		/// returns an empty string, not null, when nothing is found.
		/// </summary>
		internal static string FindMsHelp2Compiler()
		{
			string path = FindSdkExecutable("hxcomp.exe");
			if (path.Length == 0)
			{
				path = FindDirectory(@"\Common Files\Microsoft Shared\Help 2.0 Compiler");
				if (path.Length == 0)
				{
					path = FindDirectory(@"\Microsoft Help 2.0 SDK");
				}
			}
			return path;
		}

		/// <summary>
		/// Unlike the Help 2 check, this also requires HHC.EXE inside the folder, and it does not
		/// catch exceptions.
		/// </summary>
		internal static bool HasHtmlHelpCompiler()
		{
			string htmlHelpWorkshopPath = FindHtmlHelpWorkshop();
			if (htmlHelpWorkshopPath != null)
			{
				if (htmlHelpWorkshopPath.Length > 0)
				{
					if (Directory.Exists(htmlHelpWorkshopPath))
					{
						if (File.Exists(Path.Combine(htmlHelpWorkshopPath, "HHC.EXE")))
						{
							return true;
						}
					}
				}
			}

			return false;
		}

		internal static string FindHtmlHelpWorkshop()
		{
			return FileUtilityService.FindDirectory(@"\HTML Help Workshop");
		}

		internal static bool GenerateXmlDocumentation(string outputFilePath, string projectBasePath, IDictionary<object, StringBuilder> memberToDocumentationMap, CodeLanguage codeLanguage)
		{
			UnhandledExceptionManager.LogHandler("XmlDocumentationFileHelper->Generate: " + outputFilePath);
			// Cleared here too, because an exception thrown before the try block below skips its
			// finally and leaves text in the builder.
			documentationBuilder.Length = 0;
			// The project path is escaped so characters such as & or < in it cannot break the XML.
			documentationBuilder.Append(@"<?xml version=""1.0"" encoding=""utf-8""?>")
				.AppendLine()
				.Append("<doc>")
				.AppendLine()
				.Append("  <assembly>")
				.AppendLine()
				.Append("    <name>").Append(SecurityElement.Escape(projectBasePath)).Append("</name>")
				.AppendLine()
				.Append("  </assembly>")
				.AppendLine()
				.Append("  <members>");
			ObjectTopicWriter xmlDocEntryBuilder = new ObjectTopicWriter();
			foreach (object member in memberToDocumentationMap.Keys)
			{
				if (member is ISystemClass)
				{
					continue;
				}

				if (member is IMember && ((IMember)member).Unit == null)
				{
					continue;
				}

				// Empty text comes back empty, and text that fails to parse comes back as the
				// placeholder.
				string validXmlDocumentation = GetValidXmlComment(member, memberToDocumentationMap[member].ToString(), codeLanguage);

				documentationBuilder.AppendLine()
					.Append("    ");
				xmlDocEntryBuilder.WriteTopic(member, documentationBuilder, validXmlDocumentation, codeLanguage);
			}

			documentationBuilder.AppendLine()
				.Append("  </members>")
				.AppendLine()
				.Append("</doc>");

			// FileMode.CreateNew throws if the file already exists, so any old file must be
			// deleted first.
			if (File.Exists(outputFilePath))
			{
				File.Delete(outputFilePath);
			}

			using (FileStream fs = new FileStream(outputFilePath, FileMode.CreateNew, FileAccess.Write, FileShare.Write))
			{
				using (StreamWriter writer = new StreamWriter(fs))
				{
					writer.Write(documentationBuilder.ToString());
					writer.Flush();
				}
			}

			try
			{
				// Parses the text just written; XPathDocument throws XmlException if it is not
				// well-formed. The file stays on disk either way, and on failure the user sees an
				// error and the method returns false.
				using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(documentationBuilder.ToString())))
				{
					XPathDocument document = new XPathDocument(stream);
				}
			}
			catch (XmlException ex)
			{
				IMessageService messageService =
					(IMessageService)ServiceManager.Services.GetService(typeof(IMessageService));
				messageService.ShowError(null,
					string.Format(CultureInfo.CurrentCulture,
						"'{0}' project has not well-formed XML documentation.\n\nException: {1}\n\nFile: {2}",
						projectBasePath, ex.Message, outputFilePath),
					TalreLio.GhostDoc.Platform.GhostDoc.VersionIndependentName);
				return false;
			}
			finally
			{
				documentationBuilder.Length = 0;
			}

			return true;
		}

		/// <summary>
		/// Returns a type declaration as is. For a member with a project file whose parent has
		/// declarations, it returns the parent's entry keyed by that file's full name, even if that
		/// entry is null. Otherwise a class base gives its first declaration, and anything else
		/// gives null.
		/// </summary>
		static ITypeDeclaration GetFirstTypeDeclaration(object member)
		{
			ITypeDeclaration typeDeclaration = member as ITypeDeclaration;
			if (typeDeclaration != null)
			{
				return typeDeclaration;
			}

			IMember iMember = member as IMember;
			if (iMember != null)
			{
				if (iMember.ProjectFile != null)
				{
					IClassBase parent = iMember.Parent as IClassBase;
					if (parent != null)
					{
						if (parent.TypeDeclarations != null)
						{
							if (parent.TypeDeclarations.Count > 0)
							{
								return parent.TypeDeclarations[iMember.ProjectFile.FullName];
							}
						}
					}
				}
			}

			IClassBase iClassBase = member as IClassBase;
			if (iClassBase != null)
			{
				if (iClassBase.TypeDeclarations != null)
				{
					if (iClassBase.TypeDeclarations.Count > 0)
					{
						return iClassBase.TypeDeclarations[0];
					}
				}
			}

			return null;
		}

		[DebuggerStepThrough]
		internal static string GetValidXmlComment(object member, string xmlComment, CodeLanguage codeLanguage)
		{
			if (xmlComment == null || xmlComment.Length == 0)
			{
				return string.Empty;
			}

			// "&nbsp;" is not one of XML's predefined entities and would fail the parse, so it
			// becomes a plain space first.
			xmlComment = xmlComment.Replace("&nbsp;", " ");

			// A single root element lets a comment made of sibling elements, such as a summary
			// followed by a param, parse as one document.
			string validXmlComment = "<doc>" + xmlComment + "</doc>";

			XmlReaderSettings settings = new XmlReaderSettings();
			settings.ValidationType = ValidationType.Schema;
			using (XmlReader reader = XmlReader.Create(new StringReader(validXmlComment), settings))
			{
				try
				{
					// Reading to the end forces a full parse; any exception is logged and falls
					// through to the placeholder.
					while (reader.Read())
					{
					}
					return xmlComment;
				}
				catch (Exception ex)
				{
					UnhandledExceptionManager.LogHandler("GetValidXmlComment error:" + ex.Message);
					UnhandledExceptionManager.LogHandler("xmlComment: " + xmlComment);
				}
			}

			return string.Format(CultureInfo.CurrentCulture,
				BadlyFormedXmlComment,
				TopicWriter.GetReflectionName(member, codeLanguage));
		}

		static string FindSdkExecutable(string filter)
		{
			// Starts from the Program Files folder and switches to the " (x86)" sibling when it
			// exists on the current system.
			StringBuilder programFolderPath = new StringBuilder(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles));
			if (Directory.Exists(programFolderPath + " (x86)"))
			{
				programFolderPath.Append(" (x86)");
			}

			foreach (DriveInfo drive in DriveInfo.GetDrives())
			{
				if (drive.DriveType == DriveType.Fixed)
				{
					// Replaces only the drive letter, so "C:\Program Files (x86)" becomes
					// "D:\Program Files (x86)" when drive D is checked.
					programFolderPath[0] = drive.RootDirectory.FullName[0];
					string sdkFolderPath = programFolderPath.ToString();
					if (Directory.Exists(sdkFolderPath))
					{
						string[] sdkFolders = null;
						try
						{
							// Only folders matching "Visual*" are searched, recursively; the
							// folder of the first matching file wins, in the order the arrays
							// return.
							sdkFolders = FileUtilityService.DirectoryGetDirectories(sdkFolderPath, "Visual*");
						}
						catch (Exception ex)
						{
							UnhandledExceptionManager.LogExceptionHandler("FindSdkExecutable GetDirectories: ", ex);
						}

						if (sdkFolders != null)
						{
							for (int i = 0, len = sdkFolders.Length; i < len; i++)
							{
								string folder = sdkFolders[i];

								string[] files = null;
								try
								{
									files = Directory.GetFiles(folder, filter, SearchOption.AllDirectories);
								}
								catch (Exception ex)
								{
									UnhandledExceptionManager.LogExceptionHandler("FindSdkExecutable GetFiles: ", ex);
								}

								if (files != null)
								{
									if (files.Length > 0)
									{
										return Path.GetDirectoryName(files[0]);
									}
								}
							}
						}
					}
				}
			}

			return string.Empty;
		}

		static string FindDirectory(string filter)
		{
			StringBuilder programFolderPath =
				new StringBuilder(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles));
			if (Directory.Exists(programFolderPath + " (x86)"))
			{
				programFolderPath.Append(" (x86)");
			}

			// The filter starts with a backslash, so for example "C:\Program Files" plus
			// "\Microsoft Help 2.0 SDK" forms the full path, and each fixed drive then swaps in
			// its own letter.
			programFolderPath.Append(filter);
			foreach (DriveInfo drive in DriveInfo.GetDrives())
			{
				if (drive.DriveType == DriveType.Fixed)
				{
					programFolderPath[0] = drive.RootDirectory.FullName[0];
					if (Directory.Exists(programFolderPath.ToString()))
					{
						return programFolderPath.ToString();
					}
				}
			}

			return string.Empty;
		}
	}
}
