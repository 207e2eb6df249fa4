using System;
using System.IO;
using System.Reflection;
using EnvDTE;
using EnvDTE80;
using TalreLio.GhostDoc;
using TalreLio.GhostDoc.CodeLanguages.CodeObjectModel;
using TalreLio.GhostDoc.CodeLanguages.VB;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.GhostDoc.CodeLanguages.CSharp;
using TalreLio.Core.Services;
using System.Xml;

namespace DocComments
{
	internal static class DocCommentInserter
	{
		public static void InsertDocComment(CommentContext context, CodeLanguage lang,
			object activeObject, string newDocTemplate, string projectFileLocation,
			IProjectFile projectFile, IRegion selectedRegion, bool generateMultiple, bool showSelectRegionDialog)
		{
			if (activeObject != null)
			{
				if (projectFile != null)
				{
					if (activeObject is IClassContent ||
						activeObject is ICompilationUnit || activeObject is IProjectFile ||
						activeObject is INamespaceDeclaration || activeObject is IScriptFunction ||
						activeObject is IScriptVariable)
					{
						InsertRegionDocComment(
							context, lang, activeObject, newDocTemplate, projectFileLocation,
							projectFile, selectedRegion, showSelectRegionDialog);
						return;
					}
				}

				if (lang == CodeLanguage.CPlusPlus && projectFile != null)
				{
					if (string.Equals(Path.GetExtension(projectFile.Name).ToLowerInvariant(), ".h"))
					{
						InsertDocCommentForVbFile(context, projectFile, lang, activeObject,
							newDocTemplate, generateMultiple);
						return;
					}
				}

				InsertDocCommentIntoItem(context, projectFile, lang, activeObject,
					newDocTemplate, generateMultiple);
			}
		}

		private static void InsertRegionDocComment(CommentContext context,
			CodeLanguage lang, object activeObject, string docText,
			string projectFileLocation, IProjectFile projectFile, IRegion selectedRegion,
			bool generateMultiple)
		{
			if (docText != null && docText.Trim().Length != 0)
			{
				if (docText != null && docText.Length > 0)
				{
					string[] colonSplit = docText.Split(
						new string[] { Environment.NewLine, "\n", "\r" }, StringSplitOptions.RemoveEmptyEntries);
					if (colonSplit != null)
					{
						docText = string.Join(Environment.NewLine, colonSplit);
					}
				}

				if (docText.StartsWith("<doc>", StringComparison.InvariantCultureIgnoreCase))
				{
					docText = docText.Substring("<doc>".Length);
					if (docText.StartsWith(Environment.NewLine, StringComparison.InvariantCultureIgnoreCase))
					{
						docText = docText.Substring(Environment.NewLine.Length);
					}
				}
				if (docText.EndsWith("</doc>", StringComparison.InvariantCultureIgnoreCase))
				{
					docText = docText.Substring(0, docText.Length - "</doc>".Length);
					if (docText.EndsWith(Environment.NewLine, StringComparison.InvariantCultureIgnoreCase))
					{
						docText = docText.Substring(0, docText.Length - Environment.NewLine.Length);
					}
				}

				if (activeObject is IProjectFile)
				{
					activeObject = null;

					if (projectFileLocation == null || projectFileLocation.Length == 0 ||
						(docText.Length > 2 && !docText.StartsWith(Environment.NewLine)))
					{
						docText = docText.Trim() + Environment.NewLine;
					}
				}
				else
				{
					docText = docText.Trim() + Environment.NewLine;
				}

				CommentWriter2 command =
					new CommentWriter2(context, activeObject, projectFile, docText,
					selectedRegion, lang);
				try
				{
					command.InsertComment(generateMultiple);
				}
				finally
				{
					if (command != null)
					{
						((IDisposable)(command)).Dispose();
					}
				}
			}
		}

		public static void InsertDocCommentIntoItem(CommentContext context,
			IProjectFile file, CodeLanguage lang, object activeObject, string docText,
			bool generateMultiple)
		{
			if (docText == null || docText.Trim().Length == 0)
			{
				return;
			}

			if (lang == CodeLanguage.CPlusPlus)
			{
				docText = docText.Replace("<doc>", string.Empty);
				docText = docText.Replace("</doc>", string.Empty);
			}

			if (docText != null && docText.Length > 0)
			{
				string[] colonSplit = docText.Split(
					new string[] { Environment.NewLine, "\n", "\r" }, StringSplitOptions.RemoveEmptyEntries);
				if (colonSplit != null)
				{
					docText = string.Join(Environment.NewLine, colonSplit);
				}
			}

			docText = docText.Replace("\n", "\r\n");

			Type objectType = activeObject.GetType();
			string xmlComment = objectType.InvokeMember("DocComment",
				BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty,
				null, activeObject, null) as string;
			if (!string.IsNullOrEmpty(xmlComment))
			{
				xmlComment = "<doc>" + Environment.NewLine + xmlComment + Environment.NewLine + "</doc>";
				XmlDocument doc = XmlHelper.LoadFromString(xmlComment, DocCommentSource.IntelliSense);
				if (doc != null)
				{
					xmlComment = doc.OuterXml;
				}
			}

			bool addTodoTask = false;
			IPropertyService propertyService = ServiceManager.Services.GetService(
				typeof(IPropertyService)) as IPropertyService;
			if (propertyService != null)
			{
				bool autoGenerateDocAttribute = propertyService.GetProperty("AddAutoGenerateDocTag", false);
				
				addTodoTask = propertyService.GetProperty("AddTODOTask", false);

				if (autoGenerateDocAttribute)
				{
					if (autoGenerateDocAttribute)
					{
						if (docText.Length < "<autogeneratedoc />".Length ||
							docText.IndexOf("<autogeneratedoc />") < 0)
						{
							docText += Environment.NewLine + "<autogeneratedoc />";
						}
					}
				}
			}

			if (lang == CodeLanguage.Basic || lang == CodeLanguage.CPlusPlus)
			{
				TextPoint activeObjectStart = CodeModelHelper.GetStartPointByReflection(objectType, activeObject);
				if (xmlComment != null)
				{
					if (xmlComment.Length > 0)
					{
						RemoveDocComment(activeObjectStart);
					}
				}

				AddDocComment(activeObjectStart, activeObject, lang, docText, addTodoTask);

				if (lang == CodeLanguage.CPlusPlus)
				{
					try
					{
						ProjectItem item = objectType.InvokeMember(
							"ProjectItem", BindingFlags.Instance | BindingFlags.Public |
							BindingFlags.GetProperty, null, activeObject,
							null) as ProjectItem;

						bool show = true;
						if (item != null)
						{
							IAmbienceAddInService ambService = ServiceManager.Services.GetService(
								typeof(IAmbienceAddInService)) as IAmbienceAddInService;
							if (ambService != null)
							{
								if (ambService.ApplicationObject.ActiveWindow.ProjectItem == item)
								{
									show = false;
								}
							}

							if (show)
							{
								if (!item.IsOpen("{FFFFFFFF-FFFF-FFFF-FFFF-FFFFFFFFFFFF}"))
								{
									Window window = item.Open("{00000000-0000-0000-0000-000000000000}");
								}
							}
						}

						if (show)
						{
							bool pushed = activeObjectStart.TryToShow(vsPaneShowHow.vsPaneShowCentered);
						}
					}
					catch (Exception)
					{
						//just ignore
					}
				}
			}
			else
			{
				objectType.InvokeMember("DocComment",
					BindingFlags.Instance | BindingFlags.Public | BindingFlags.SetProperty,
					null, activeObject, new object[] { docText });
			}
		}

		public static void InsertDocCommentForVbFile(CommentContext context,
			IProjectFile file, CodeLanguage lang, object activeObject, string docText,
			bool generateMultiple)
		{
			if (docText == null || docText.Trim().Length == 0)
			{
				return;
			}

			if (lang == CodeLanguage.CPlusPlus)
			{
				docText = docText.Replace("<doc>", string.Empty);
				docText = docText.Replace("</doc>", string.Empty);
			}

			if (docText != null && docText.Length > 0)
			{
				string[] colonSplit = docText.Split(
					new string[] { Environment.NewLine, "\n", "\r" }, StringSplitOptions.RemoveEmptyEntries);
				if (colonSplit != null)
				{
					docText = string.Join(Environment.NewLine, colonSplit);
				}
			}

			docText = docText.Replace("\n", "\r\n");

			Type objectType = activeObject.GetType();
			string docComment = CodeModelHelper.GetDocComment(activeObject);
			
			bool addTodoTask = false;
			IPropertyService propertyService = ServiceManager.Services.GetService(
				typeof(IPropertyService)) as IPropertyService;
			if (propertyService != null)
			{
				bool autoGenerateDocAttribute = propertyService.GetProperty("AddAutoGenerateDocTag", false);

				addTodoTask = propertyService.GetProperty("AddTODOTask", false);

				if (autoGenerateDocAttribute)
				{
					if (autoGenerateDocAttribute)
					{
						if (docText.Length < "<autogeneratedoc />".Length ||
							docText.IndexOf("<autogeneratedoc />") < 0)
						{
							docText += Environment.NewLine + "<autogeneratedoc />";
						}
					}
				}
			}

			TextPoint activeObjectStart = null;
			if (activeObject is CodeFunction)
			{
				if (!string.IsNullOrEmpty(docComment))
				{
					CodeModelHelper.SetDocComment(activeObject, string.Empty);
				}
				activeObjectStart = CodeModelHelper.GetStartPointOf(activeObject);
			}
			else
			{
				activeObjectStart = CodeModelHelper.GetStartPointByReflection(objectType, activeObject);
				if (activeObjectStart != null && docComment != null)
				{
					if (docComment.Length > 0)
					{
						RemoveDocComment(activeObjectStart);
					}
				}
			}

			if (activeObjectStart != null)
			{
				AddDocComment(activeObjectStart, activeObject, lang, docText, addTodoTask);
			}
		}

		private static void AddAdditionalPropertiesForVisualBasic(object activeObject)
		{
			Type objectType = activeObject.GetType();
			string xmlComment = objectType.InvokeMember("DocComment",
				BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty,
				null, activeObject, null) as string;
			TextPoint activeObjectStart = CodeModelHelper.GetStartPointByReflection(objectType, activeObject);
			if (!string.IsNullOrEmpty(xmlComment))
			{
				RemoveDocComment(activeObjectStart);
			}

			try
			{
				ProjectItem item = objectType.InvokeMember(
					"ProjectItem", BindingFlags.Instance | BindingFlags.Public |
					BindingFlags.GetProperty, null, activeObject,
					null) as ProjectItem;

				bool show = true;
				if (item != null)
				{
					IAmbienceAddInService ambService = ServiceManager.Services.GetService(
						typeof(IAmbienceAddInService)) as IAmbienceAddInService;
					if (ambService != null)
					{
						if (ambService.ApplicationObject.ActiveWindow.ProjectItem == item)
						{
							show = false;
						}
					}

					if (show)
					{
						if (!item.IsOpen("{FFFFFFFF-FFFF-FFFF-FFFF-FFFFFFFFFFFF}"))
						{
							Window window = item.Open("{00000000-0000-0000-0000-000000000000}");
						}
					}
				}

				if (show)
				{
					bool pushed = activeObjectStart.TryToShow(vsPaneShowHow.vsPaneShowCentered);
				}
			}
			catch (Exception)
			{
				//just ignore
			}
		}

		#region Add/Remove CommentWizard.Comment

		private static void AddDocComment(TextPoint start, object activeObject,
			CodeLanguage lang, string docText, bool addTodoTask)
		{
			if (start != null)
			{
				EditPoint editPoint = start.CreateEditPoint();
				editPoint.StartOfLine();

				EditPoint editPoint2 = start.CreateEditPoint();
				editPoint2.MoveToPoint(editPoint);

				if (docText != null && docText.Length > 0)
				{
					docText = GenerateDocComment(activeObject, lang, docText,
						addTodoTask);
					editPoint.Insert(docText);
					editPoint2.SmartFormat(editPoint);
				}
			}
		}

		private static void RemoveDocComment(TextPoint start)
		{
			if (start != null)
			{
				EditPoint commentEnd = FindDocCommentEnd(start);
				EditPoint commentStart = FindDocCommentStart(commentEnd);
				if (commentStart != null && commentEnd != null)
				{
					commentStart.Delete(commentEnd);
				}
			}
		}

		private static EditPoint FindDocCommentEnd(TextPoint start)
		{
			EditPoint editPoint = start.CreateEditPoint();
			editPoint.LineUp(1);
			editPoint.StartOfLine();

			EditPoint end = editPoint.CreateEditPoint();
			end.EndOfLine();
			string docComment = editPoint.GetText(end);
			while (editPoint.Line > 0 && (docComment != null &&
				(docComment.Trim().Length == 0 || docComment.Trim().StartsWith("'''") ||
				docComment.Trim().StartsWith("///") || docComment.Trim().StartsWith("'") || docComment.Trim().StartsWith("//"))))
			{
				editPoint.LineDown(1);
				editPoint.StartOfLine();
				end.MoveToPoint(editPoint);
				end.EndOfLine();
				docComment = editPoint.GetText(end);
			}

			return editPoint;
		}

		private static EditPoint FindDocCommentStart(TextPoint start)
		{
			EditPoint editPoint = start.CreateEditPoint();
			editPoint.LineUp(1);
			editPoint.StartOfLine();

			EditPoint end = editPoint.CreateEditPoint();
			end.EndOfLine();
			string docComment = editPoint.GetText(end);
			string prevDocComment = docComment;
			while (editPoint.Line > 1 && docComment != null &&
				(docComment.Trim().Length == 0 || docComment.Trim().StartsWith("'''") ||
				docComment.Trim().StartsWith("///") || docComment.Trim().StartsWith("'") || docComment.Trim().StartsWith("//")))
			{
				editPoint.LineUp(1);
				editPoint.StartOfLine();
				end.MoveToPoint(editPoint);
				end.EndOfLine();
				prevDocComment = docComment;
				docComment = editPoint.GetText(end);
				if (docComment.Trim().Length == 0 && prevDocComment.Trim().Length == 0)
				{
					break;
				}
			}

			if (editPoint.Line == 1 && docComment != null)
			{
				if (docComment.Trim().StartsWith("'''") || docComment.Trim().StartsWith("///") ||
						docComment.Trim().StartsWith("'") || docComment.Trim().StartsWith("//"))
				{
					editPoint.StartOfLine();
					return editPoint;
				}
			}

			if (prevDocComment.Trim().Length < 2)
			{
				editPoint.LineDown(1);
				editPoint.StartOfLine();
			}

			editPoint.LineDown(1);
			editPoint.StartOfLine();
			return editPoint;
		}

		private static string GenerateDocComment(object activeObject,
			CodeLanguage lang, string docText, bool addTodoTask)
		{
			string[] lines = docText.Split(new string[] {
				Environment.NewLine, "\n", "\r" }, StringSplitOptions.None);
			if (lines != null)
			{
				int count = lines.Length;
				for (int i = 0; i < count; i++)
				{
					string line = lines[i];
					if (line.Length > 0)
					{
						if (line.StartsWith(" "))
						{
							if (lang == CodeLanguage.Basic)
							{
								lines[i] = "''' " + line.Substring(1);
							}
							else
							{
								lines[i] = "/// " + line.Substring(1);
							}
						}
						else
						{
							if (lang == CodeLanguage.Basic)
							{
								lines[i] = "''' " + line;
							}
							else
							{
								lines[i] = "/// " + line;
							}
						}
					}
					else
					{
						if (lang == CodeLanguage.Basic)
						{
							lines[i] = "''' " + line;
						}
						else
						{
							lines[i] = "/// " + line;
						}
					}
				}

				docText = string.Join(Environment.NewLine, lines) + Environment.NewLine;
			}

			IPropertyService serv = ServiceManager.Services.GetService(typeof(IPropertyService)) as IPropertyService;
			if (serv != null)
			{
				if (addTodoTask)
				{
					string todoTask = serv.GetProperty("TODOTaskText",
						"TODO Edit XML Comment Template for $(CodeElementName)");
					todoTask = todoTask.Replace("$(CodeElementName)",
						GetCodeElementNameForTODOTask(activeObject));
					docText += (lang == CodeLanguage.Basic ? "'''" : "///") +
						" " + todoTask + Environment.NewLine;
				}
			}

			return docText;
		}

		private static string AppendTodoTask(object activeObject,
			CodeLanguage lang, string docText, bool addTodoTask)
		{
			IPropertyService serv = ServiceManager.Services.GetService(typeof(IPropertyService)) as IPropertyService;
			if (serv != null)
			{
				if (addTodoTask)
				{
					string todoTask = serv.GetProperty("TODOTaskText",
						"TODO Edit XML Comment Template for $(CodeElementName)");
					todoTask = todoTask.Replace("$(CodeElementName)",
						GetCodeElementNameForTODOTask(activeObject));
					docText = docText + Environment.NewLine + todoTask;
				}
			}

			return docText;
		}

		private static string GetCodeElementNameForTODOTask(object activeObject)
		{
			if (activeObject is CodeNamespace)
			{
				return ((CodeNamespace)activeObject).Name;
			}
			if (activeObject is CodeClass)
			{
				return ((CodeClass)activeObject).Name;
			}
			if (activeObject is CodeInterface)
			{
				return ((CodeInterface)activeObject).Name;
			}
			if (activeObject is CodeStruct)
			{
				return ((CodeStruct)activeObject).Name;
			}
			if (activeObject is CodeEnum)
			{
				return ((CodeEnum)activeObject).Name;
			}
			if (activeObject is CodeDelegate)
			{
				return ((CodeDelegate)activeObject).Name;
			}
			if (activeObject is CodeEvent)
			{
				return ((CodeEvent)activeObject).Name;
			}
			if (activeObject is CodeVariable2)
			{
				return ((CodeVariable2)activeObject).Name;
			}
			if (activeObject is CodeFunction)
			{
				return ((CodeFunction)activeObject).Name;
			}
			if (activeObject is CodeProperty)
			{
				return ((CodeProperty)activeObject).Name;
			}
			return string.Empty;
		}

		#endregion
	}
}
