using System;
using System.Collections.Generic;
using System.Reflection;
using EnvDTE;
using Microsoft.VisualStudio.Text;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;
using TalreLio.Core.Wrappers;
using TalreLio.GhostDoc;
using TalreLio.GhostDoc.DocumentationMaintenance;

namespace DocumentationMaintenance
{
	internal static class DocCommentUpdater
	{
		public static void ProcessMaintenanceItems(IProjectFile projectFile, List<DocumentationMaintenanceItem> items)
		{
			foreach (var item in items)
			{
				var element = item.GetCodeElement();
				if (element == null) continue;

				if (projectFile != null
					&& (element is IClassContent
						|| element is ITypeDeclaration
						|| element is ICompilationUnit
						|| element is IProjectFile
						|| element is INamespaceDeclaration
						|| element is IScriptFunction
						|| element is IScriptVariable))
				{
					ProcessMaintenanceItem(projectFile, element, item.Span);
				}
				else
				{
					ProcessMaintenanceItem(element);
				}
			}
		}

		public static void InsertDocComment(
			ProjectFileContext context, CodeLanguage codeLanguage, object clickElement, string comment,
			string completeObjectName, IProjectFile projectFile, IRegion region, bool quiet, bool includeChildren)
		{
			if (clickElement != null)
			{
				if (projectFile != null
					&& (clickElement is IClassContent
						|| clickElement is ICompilationUnit
						|| clickElement is IProjectFile
						|| clickElement is INamespaceDeclaration
						|| clickElement is IScriptFunction
						|| clickElement is IScriptVariable
						|| clickElement is ITypeScriptType
						|| clickElement is ITypeScriptMember
						|| clickElement is ITypeScriptVariable))
				{
					InsertDocComment(context, codeLanguage, clickElement, comment, completeObjectName,
						projectFile, region, includeChildren);
				}
				else if (codeLanguage == CodeLanguage.CPlusPlus
					&& projectFile != null && projectFile.Name.ToLower().EndsWith(".h"))
				{
					UpdateScriptDocComment(context, projectFile, codeLanguage, clickElement, comment, quiet);
				}
				else
				{
					UpdateDocComment(context, projectFile, codeLanguage, clickElement, comment, quiet);
				}
			}
		}

		private static void InsertDocComment(
			ProjectFileContext context, CodeLanguage codeLanguage, object clickElement, string comment,
			string completeObjectName, IProjectFile projectFile, IRegion region, bool includeChildren)
		{
			if (comment == null || comment.Trim().Length == 0) return;

			if (!String.IsNullOrEmpty(comment))
			{
				var lines = comment.Split(new[] { Environment.NewLine, "\n", "\r" }, StringSplitOptions.None);

				if (lines != null)
				{
					comment = String.Join(Environment.NewLine, lines);
				}
			}

			if (comment.StartsWith("<doc>", StringComparison.InvariantCultureIgnoreCase))
			{
				comment = comment.Substring("<doc>".Length);
				if (comment.StartsWith(Environment.NewLine, StringComparison.InvariantCultureIgnoreCase))
				{
					comment = comment.Substring(Environment.NewLine.Length);
				}
			}

			if (comment.EndsWith("</doc>", StringComparison.InvariantCultureIgnoreCase))
			{
				comment = comment.Substring(0, comment.Length - "</doc>".Length);
				if (comment.EndsWith(Environment.NewLine, StringComparison.InvariantCultureIgnoreCase))
				{
					comment = comment.Substring(0, comment.Length - Environment.NewLine.Length);
				}
			}

			if (clickElement is IProjectFile)
			{
				clickElement = null;

				if ((completeObjectName == null) || (completeObjectName.Length == 0)
					|| (comment.Length > 2 && !comment.EndsWith(Environment.NewLine)))
				{
					comment = comment.Trim() + Environment.NewLine;
				}

			}
			else if (codeLanguage == CodeLanguage.Javascript)
			{
				if (String.IsNullOrEmpty(completeObjectName))
				{
					comment = comment.Trim() + Environment.NewLine;
				}
			}
			else
			{
				comment = comment.Trim() + Environment.NewLine;
			}

			var command = new SaveAddCommentsCommand(context, clickElement, projectFile, comment, region, codeLanguage);

			try
			{
				command.ProcessCommand(includeChildren);
			}
			finally
			{
				if (command != null)
				{
					((IDisposable) command).Dispose();
				}
			}
		}

		public static void UpdateDocComment(
			ProjectFileContext context, IProjectFile projectFile, CodeLanguage codeLanguage,
			object clickElement, string comment, bool quiet)
		{
			if (comment == null || comment.Trim().Length == 0)
			{
				return;
			}

			if (codeLanguage == CodeLanguage.CPlusPlus)
			{
				comment = comment.Replace("<doc>", String.Empty);
				comment = comment.Replace("</doc>", String.Empty);
			}

			if (comment != null && comment.Length > 0)
			{
				var lines = comment.Split(new[] { Environment.NewLine, "\n", "\r" }, StringSplitOptions.RemoveEmptyEntries);

				if (lines != null)
				{
					comment = String.Join(Environment.NewLine, lines);
				}
			}

			comment = comment.Replace(Environment.NewLine + Environment.NewLine, Environment.NewLine);

			var type = clickElement.GetType();
			var existingComment = type.InvokeMember(
				"DocComment",
				BindingFlags.Default | BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty,
				null, clickElement, null) as string;

			if (!String.IsNullOrEmpty(existingComment))
			{
				existingComment = String.Concat(
					"<doc>", Environment.NewLine, existingComment, Environment.NewLine, "</doc>");

				var protectedComment = RuleArgs.LoadDocComment(existingComment, DocCommentSource.OtherSource);
				if (protectedComment != null)
				{
					existingComment = protectedComment.DocumentElement.InnerXml;
				}
			}

			var mergeComments = false;
			var propertyService = ServiceManager.Services.GetService(
				typeof(IPropertyService)) as IPropertyService;
			if (propertyService != null)
			{
				var conf = propertyService.GetProperty("AddAutoGenerateDocTag", false);
				mergeComments = propertyService.GetProperty("AddTODOTask", false);
				if ((conf || mergeComments))
				{
					bool isGenerated;
					if (!quiet && !String.IsNullOrEmpty(existingComment))
					{
						isGenerated = IsGeneratedDoc(context, clickElement, codeLanguage);
					}
					else
					{
						isGenerated = true;
					}

					if (!isGenerated)
					{
						conf = false;
						mergeComments = false;
					}
				}

				if (conf)
				{
					if (conf
						&& (comment.Length < "<autogeneratedoc />".Length
						|| comment.IndexOf("<autogeneratedoc />") < 0))
					{
						comment = String.Concat(comment, Environment.NewLine, "<autogeneratedoc />");
					}
				}
			}

			if ((codeLanguage == CodeLanguage.Basic) || (codeLanguage == CodeLanguage.CPlusPlus))
			{
				var tp = CodeDomHelper.GetStartPoint(type, clickElement);
				if (existingComment != null && existingComment.Length > 0)
				{
					DeleteExistingComment(tp);
				}
				CreateComment(tp, clickElement, codeLanguage, comment, mergeComments);
				if (codeLanguage == CodeLanguage.CPlusPlus)
				{
					try
					{
						var item = type.InvokeMember("ProjectItem", BindingFlags.Default | BindingFlags.Instance
							| BindingFlags.Public | BindingFlags.GetProperty, null, clickElement, null) as ProjectItem;
						var activateDoc = true;
						if (item != null)
						{
							var ambience = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
							if (ambience != null)
							{
								if (DTEWrapper.GetActiveDocument(ambience.ApplicationObject).ProjectItem == item)
								{
									activateDoc = false;
								}
							}

							var isOpen = false;
							if (TalreLio.Core.Constants.VersionAsInt < 17)
							{
								isOpen = item.get_IsOpen("{FFFFFFFF-FFFF-FFFF-FFFF-FFFFFFFFFFFF}");
							}
							else
							{
								isOpen = (bool)ReflectionUtility.GetProperty(
									"IsOpen", item, "{FFFFFFFF-FFFF-FFFF-FFFF-FFFFFFFFFFFF}");
							}

							if (activateDoc && !isOpen)
							{
								var w = item.Open("{00000000-0000-0000-0000-000000000000}");
							}
						}

						if (activateDoc)
						{
							var activated = tp.TryToShow(vsPaneShowHow.vsPaneShowCentered, Type.Missing);
						}
					}
					catch (Exception)
					{
					}
				}
			}
			else
			{
				var oldComment = type.InvokeMember(
					"DocComment", BindingFlags.Instance | BindingFlags.Public | BindingFlags.SetProperty,
					null, clickElement, new object[] { comment });
			}
		}

		public static void UpdateScriptDocComment(
			ProjectFileContext context, IProjectFile projectFile, CodeLanguage codeLanguage,
			object clickElement, string comment, bool quiet)
		{
			if (comment == null || comment.Trim().Length == 0)
			{
				return;
			}

			if (codeLanguage == CodeLanguage.CPlusPlus)
			{
				comment = comment.Replace("<doc>", String.Empty);
				comment = comment.Replace("</doc>", String.Empty);
			}

			if (!String.IsNullOrEmpty(comment))
			{
				var lines = comment.Split(new[] { Environment.NewLine, "\n", "\r" }, StringSplitOptions.RemoveEmptyEntries);

				if (lines != null)
				{
					comment = String.Join(Environment.NewLine, lines);
				}
			}

			comment = comment.Replace(Environment.NewLine + Environment.NewLine, Environment.NewLine);

			var type = clickElement.GetType();
			var existingComment = CodeDomHelper.GetDocComment(clickElement);
			var mergeComments = false;

			var propertyService = ServiceManager.Services.GetService(
				typeof(IPropertyService)) as IPropertyService;
			if (propertyService != null)
			{
				var conf = propertyService.GetProperty("AddAutoGenerateDocTag", false);
				mergeComments = propertyService.GetProperty("AddTODOTask", false);
				if ((conf || mergeComments))
				{
					bool isGenerated;
					if (!quiet && !String.IsNullOrEmpty(existingComment))
					{
						isGenerated = IsGeneratedDoc(context, clickElement, codeLanguage);
					}
					else
					{
						isGenerated = true;
					}

					if (!isGenerated)
					{
						conf = false;
						mergeComments = false;
					}
				}

				if (conf)
				{
					if (conf
						&& (comment.Length < "<autogeneratedoc />".Length
						|| comment.IndexOf("<autogeneratedoc />") < 0))
					{
						comment = String.Concat(comment, Environment.NewLine, "<autogeneratedoc />");
					}
				}
			}

			TextPoint tp = null;
			if (clickElement is CodeFunction)
			{
				if (!String.IsNullOrEmpty(existingComment))
				{
					CodeDomHelper.SetDocComment(clickElement, String.Empty);
				}
				tp = CodeDomHelper.GetStartPointOf(clickElement);
			}
			else
			{
				tp = CodeDomHelper.GetStartPoint(type, clickElement);
				if (tp != null && existingComment != null)
				{
					if (existingComment.Length > 0)
					{
						DeleteExistingComment(tp);
					}
				}
			}

			if (tp != null)
			{
				CreateComment(tp, clickElement, codeLanguage, comment, mergeComments);
			}
		}

		private static void ProcessMaintenanceItem(
			IProjectFile projectFile, object clickElement, SnapshotSpan projectFileSpan)
		{
			var updater = new CommentSpanUpdater(clickElement, projectFile, projectFileSpan);

			try
			{
				updater.UpdateDocument(true);
			}
			finally
			{
				if (updater != null)
				{
					((IDisposable) updater).Dispose();
				}
			}
		}

		internal static bool IsGeneratedDoc(ProjectFileContext context, object clickElement, CodeLanguage codeLanguage)
		{
			var generator = CodeElementFactory.CreateCodeElement(context, clickElement, null, codeLanguage, false, false);
			if (generator != null)
			{
				var item = new DocumentationMaintenanceItem(context.GetProjectFile(), generator);
				if (item.MatchGenerated())
				{
					return true;
				}
			}

			return false;
		}

		private static void ProcessMaintenanceItem(object clickElement)
		{
			var type = clickElement.GetType();
			var existingComment = type.InvokeMember(
				"DocComment", BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty,
				null, clickElement, null) as string;
			var tp = CodeDomHelper.GetStartPoint(type, clickElement);
			if (!String.IsNullOrEmpty(existingComment))
			{
				DeleteExistingComment(tp);
			}

			try
			{
				var item = type.InvokeMember("ProjectItem", BindingFlags.Instance
					| BindingFlags.Public | BindingFlags.GetProperty, null, clickElement, null) as ProjectItem;
				var activateDoc = true;
				if (item != null)
				{
					var ambience = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
					if (ambience != null)
					{
						if (DTEWrapper.GetActiveDocument(ambience.ApplicationObject).ProjectItem == item)
						{
							activateDoc = false;
						}
					}

					if (activateDoc)
					{
						if (!item.get_IsOpen("{FFFFFFFF-FFFF-FFFF-FFFF-FFFFFFFFFFFF}"))
						{
							var w = item.Open("{00000000-0000-0000-0000-000000000000}");
						}
					}
				}

				if (activateDoc)
				{
					var activated = tp.TryToShow(vsPaneShowHow.vsPaneShowCentered, Type.Missing);
				}
			}
			catch (Exception)
			{
			}
		}

		private static void CreateComment(
			TextPoint tp, object clickElement, CodeLanguage codeLanguage, string comment, bool mergeComments)
		{
			if (tp != null)
			{
				var editStart = tp.CreateEditPoint();
				editStart.StartOfLine();
				var editEnd = tp.CreateEditPoint();
				editEnd.MoveToPoint(editStart);
				if (comment != null)
				{
					if (comment.Length > 0)
					{
						comment = PrepareCommentString(clickElement, codeLanguage, comment, mergeComments);
						editStart.Insert(comment);
						editEnd.SmartFormat(editStart);
					}
				}
			}
		}

		private static void DeleteExistingComment(TextPoint tp)
		{
			if (tp != null)
			{
				var commentEnd = GetCommentEnd(tp);
				var commentStart = GetBasePointFromTop(commentEnd);
				if (commentStart != null && commentEnd != null)
				{
					commentStart.Delete(commentEnd);
				}
			}
		}

		private static EditPoint GetCommentEnd(TextPoint tp)
		{
			var editStart = tp.CreateEditPoint();
			editStart.LineUp(1);
			editStart.StartOfLine();
			var editEnd = editStart.CreateEditPoint();
			editEnd.EndOfLine();

			string comment = editStart.GetText(editEnd);
			while (editStart.Line > 0
				&& comment != null
				&& ((comment.Trim().Length == 0)
				|| comment.Trim().StartsWith("'''")
				|| comment.Trim().StartsWith("///")
				|| comment.Trim().StartsWith("'")
				|| comment.Trim().StartsWith("//")))
			{
				editStart.LineDown(1);
				editStart.StartOfLine();
				editEnd.MoveToPoint(editStart);
				editEnd.EndOfLine();
				comment = editStart.GetText(editEnd);
			}

			return editStart;
		}

		private static EditPoint GetBasePointFromTop(TextPoint tp)
		{
			var editStart = tp.CreateEditPoint();
			editStart.LineUp(1);
			editStart.StartOfLine();
			var editEnd = editStart.CreateEditPoint();
			editEnd.EndOfLine();
			var comment = editStart.GetText(editEnd);
			var oldComment = comment;
			while (editStart.Line > 1 && comment != null
				&& ((comment.Trim().Length == 0)
				|| comment.Trim().StartsWith("'''")
				|| comment.Trim().StartsWith("///")
				|| comment.Trim().StartsWith("'")
				|| comment.Trim().StartsWith("//")))
			{
				editStart.LineUp(1);
				editStart.StartOfLine();
				editEnd.MoveToPoint(editStart);
				editEnd.EndOfLine();
				oldComment = comment;
				comment = editStart.GetText(editEnd);
				if (comment.Trim().Length == 0 && oldComment.Trim().Length == 0)
				{
					break;
				}
			}

			if (editStart.Line == 1 && comment != null)
			{
				if (comment.Trim().StartsWith("'''") || comment.Trim().StartsWith("///")
					|| comment.Trim().StartsWith("'") || comment.Trim().StartsWith("//"))
				{
					editStart.StartOfLine();
					return editStart;
				}
			}

			if (oldComment.Trim().Length < 2)
			{
				editStart.LineDown(1);
				editStart.StartOfLine();
			}

			editStart.LineDown(1);
			editStart.StartOfLine();
			return editStart;
		}

		private static string PrepareCommentString(
			object clickElement, CodeLanguage codeLanguage, string comment, bool mergeComments)
		{
			var commentLines = comment.Split(new[] { Environment.NewLine, "\n", "\r" }, StringSplitOptions.None);
			if (commentLines != null)
			{
				for (var i = 0; i < commentLines.Length; ++i)
				{
					var line = commentLines[i];
					if (line.Length > 0)
					{
						if (line.StartsWith(" "))
						{
							if (codeLanguage == CodeLanguage.Basic)
							{
								commentLines[i] = "''' " + line.Substring(1);
							}
							else
							{
								commentLines[i] = "/// " + line.Substring(1);
							}
							continue;
						}
					}

					if (codeLanguage == CodeLanguage.Basic)
					{
						commentLines[i] = "''' " + line;
					}
					else
					{
						commentLines[i] = "/// " + line;
					}
				}

				comment = String.Join(Environment.NewLine, commentLines) + Environment.NewLine;
			}

			var propertyService = ServiceManager.Services.GetService(
				typeof(IPropertyService)) as IPropertyService;
			if (propertyService != null)
			{
				if (mergeComments)
				{
					var todoText = propertyService.GetProperty(
						"TODOTaskText", "TODO Edit XML Comment Template for $(CodeElementName)");
					todoText = todoText.Replace(
						"$(CodeElementName)", GetCodeName(clickElement));

					comment = comment + (
						codeLanguage == CodeLanguage.Basic ? "'''" : "///")
						+ " " + todoText + Environment.NewLine;
				}
			}

			return comment;
		}

		private static string GetCodeName(object element)
		{
			if (element is CodeNamespace)
			{
				return ((CodeNamespace)element).FullName;
			}

			if (element is CodeClass)
			{
				return ((CodeClass)element).FullName;
			}

			if (element is CodeInterface)
			{
				return ((CodeInterface)element).FullName;
			}

			if (element is CodeStruct)
			{
				return ((CodeStruct)element).FullName;
			}

			if (element is CodeEnum)
			{
				return ((CodeEnum)element).FullName;
			}

			if (element is CodeDelegate)
			{
				return ((CodeDelegate)element).FullName;
			}

			if (element is EnvDTE80.CodeEvent)
			{
				return ((EnvDTE80.CodeEvent)element).FullName;
			}

			if (element is EnvDTE80.CodeVariable2)
			{
				return ((EnvDTE80.CodeVariable2)element).FullName;
			}

			if (element is CodeFunction)
			{
				return ((CodeFunction)element).FullName;
			}

			if (element is CodeProperty)
			{
				return ((CodeProperty)element).FullName;
			}

			return String.Empty;
		}
	}
}
