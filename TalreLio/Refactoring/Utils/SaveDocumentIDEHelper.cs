/*
 * Applies refactoring edits to an open IDE text document through EnvDTE edit points: adding
 * parameters to a signature, commenting out local declarations, deleting regions and nearby blank
 * lines, and replacing or inserting text. Each method creates a TextPoint from the document,
 * derives one or two EditPoints from it, moves them to 1-based line and column positions, and
 * passes the change to the IAmbienceAddInService fetched from ServiceManager. Every successful
 * edit sets the caller's documentWasChanged flag to true and never clears it, so one flag can
 * gather results across a sequence of calls. Edit points are released through MemoryUtil in
 * finally blocks, so they are freed even when an edit throws. Language-specific text comes from
 * the ambience returned for the project file.
 */
namespace TalreLio.Refactoring.Utils
{
	using System;
	using System.Drawing;
	using TalreLio.CodeObjectModel.Reflection;
	using TalreLio.Core.Services;
	using TalreLio.Core.Utils;
	using TalreLio.Core.Win32;
	using EnvDTE;
	using ExpressionEvaluation;

	/// <summary>
	/// Holds only static members and no state, so every call works solely on the document and
	/// arguments it is given.
	/// </summary>
	public sealed class SaveDocumentIDEHelper
	{
		private const string commentLine = " ENCAPSULATE FIELD BY CODEIT.ONCE";

		/// <summary>
		/// Builds the new parameter's text with the project's ambience and inserts it into the
		/// signature at region: optional and params parameters go at the region end, all others at
		/// its start, with ", " placed so the list stays well formed. For an optional parameter,
		/// the default value is whatever follows the first comma in oldCode, or all of oldCode if
		/// it has no comma; oldCode "a, 0" produces "... = " followed by " 0".
		/// </summary>
		internal static void InsertParameterInMethod(IParameter parameter, string oldCode, IRegion region, IMethod method, IProjectFile projectFile, bool isOverloaded, TextDocument textDocument, OutputViewItemCollection outputItems, ref bool documentWasChanged)
		{
			TextPoint textPoint = null;
			EditPoint editPoint = null;
			try
			{
				AmbienceReflectionDecorator ambience = AmbienceService.CurrentAmbience(projectFile);
				string fullyQualifiedName = parameter.ReturnType.FullyQualifiedName;
                // For an overloaded method the type name is cut to its part after the namespace so
                // the generated text uses the short form; with "Foo.Bar.Baz" in namespace
                // "Foo.Bar" the substring starts at 7 + 1 = 8, giving "Baz". If the name cannot be
                // resolved, the full name is kept.
                if (isOverloaded)
                {
                    IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
                    IClassBase classType = parserService.ResolveTypeByName(method.Parent, method.ProjectFile, fullyQualifiedName);
                    if (classType != null)
                    {
                        parameter.ReturnType.FullyQualifiedName = classType.FullyQualifiedName.Substring(classType.Namespace.FullyQualifiedName.Length + ".".Length);
                    }
                }
                string text = ambience.Convert(parameter);
                if (isOverloaded)
                {
                    // Puts the full name back, because the parameter object is shared with the
                    // caller and must not keep the shortened name after Convert has used it.
                    parameter.ReturnType.FullyQualifiedName = fullyQualifiedName;
                }
                int beginLine = region.StartLine;
				int beginColumn = region.StartColumn;
				int count = method.Parameters.Count;
				if (parameter.IsOptional || parameter.IsParams)
				{
					beginLine = region.EndLine;
					beginColumn = region.EndColumn;
					if (count > 0)
					{
						text = ", " + text;
					}

					if (parameter.IsOptional)
					{
						text += " = ";
						text = text + ((oldCode.IndexOf(',') >= 0) ? oldCode.Substring(oldCode.IndexOf(',') + 1) : oldCode);
					}
				}
				else
				{
					// The new parameter goes after the last existing one only when that
					// parameter's region does not come after region.
					if (count > 0 && method.Parameters[count - 1].Region.CompareTo(region) <= 0)
					{
						int num = count - 1;
						// Walks back from the last parameter past any optional or params ones,
						// leaving num on the last plain parameter, or -1 if all are optional or
						// params.
						for (IParameter parameter2 = method.Parameters[num]; num >= 0 && (parameter2.IsOptional || parameter2.IsParams); parameter2 = method.Parameters[num])
						{
							if (--num < 0)
							{
								break;
							}
						}

						// When the last parameter is plain, the text is appended after it and
						// needs a leading comma; otherwise it sits in front of the optional tail
						// and needs a trailing one. For (int a, int b = 1), num stops at 0, so the
						// text becomes "int c, ".
						if (num == count - 1)
						{
							text = ", " + text;
						}
						else
						{
							text += ", ";
						}
					}
					else if (count > 0)
					{
						// The insertion is in front of at least one existing parameter, so the
						// separator follows the new text.
						text += ", ";
					}
				}

				textPoint = textDocument.CreateEditPoint(null);
				editPoint = textPoint.CreateEditPoint();
				editPoint.MoveToLineAndOffset(beginLine, beginColumn);
				// A second edit point at the same position goes to the output entry, so the entry
				// does not use editPoint, which the insertion is performed with.
				EditPoint changedDocumentEditPoint = textPoint.CreateEditPoint();
				changedDocumentEditPoint.MoveToLineAndOffset(beginLine, beginColumn);
				outputItems.Add(new OutputViewItem("  Added new parameter ...\n", projectFile, "  Added new parameter in file '{0}' at line {1}, col {2} ...", changedDocumentEditPoint));
				IAmbienceAddInService ambienceAddInService = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
				ambienceAddInService.InsertTextInTextDocument(editPoint, text);
				// The flag only ever moves from false to true, so an earlier change reported by
				// another call is never lost.
				if (!documentWasChanged)
				{
					documentWasChanged = true;
				}
			}
			finally
			{
				// The edit point is released before the text point it was created from, which is
				// the same order used in every method here.
				MemoryUtil.ReleaseComObject<EditPoint>(ref editPoint);
				MemoryUtil.ReleaseComObject<TextPoint>(ref textPoint);
			}
		}

		/// <summary>
		/// Turns a local variable into parameter text and inserts it at the start of region. The
		/// unique name avoids a clash with the method's existing names; it is passed as null when
		/// it matches the variable's own name or the variable belongs directly to the method, so
		/// the ambience keeps the original name.
		/// </summary>
		internal static void InsertLocalAsParameter(IMethod method, ILocalVariable variable, IRegion region, IProjectFile projectFile, TextDocument textDocument, bool appendLast, string defaultValue, OutputViewItemCollection outputItems, ref bool documentWasChanged)
		{
			TextPoint textPoint = null;
			EditPoint editPoint = null;
			try
			{
				AmbienceReflectionDecorator ambience = AmbienceService.CurrentAmbience(projectFile);
				string memberParameterUniqueName = SuggestCorrectedSnippetHelper.GetMemberParameterUniqueName(variable.Name, method);
				if (string.Equals(variable.Name, memberParameterUniqueName) || method.Equals(variable.Parent))
				{
					memberParameterUniqueName = null;
				}

				string text = ambience.ConvertToParameter(variable, appendLast, defaultValue, memberParameterUniqueName);
				// With no existing parameters no separator is added; otherwise appendLast puts ",
				// " before the text, and its absence puts it after, ahead of the first existing
				// parameter.
				if (method.Parameters.Count > 0)
				{
					text = ((!appendLast) ? (text + ", ") : (", " + text));
				}

				int beginLine = region.StartLine;
				int beginColumn = region.StartColumn;
				textPoint = textDocument.CreateEditPoint(null);
				editPoint = textPoint.CreateEditPoint();
				editPoint.MoveToLineAndOffset(beginLine, beginColumn);
				EditPoint changedDocumentEditPoint = textPoint.CreateEditPoint();
				changedDocumentEditPoint.MoveToLineAndOffset(beginLine, beginColumn);
				outputItems.Add(new OutputViewItem("  Adding new parameter ...\n", projectFile, "  Added new parameter in file '{0}' at line {1}, col {2} ...", changedDocumentEditPoint));
				IAmbienceAddInService ambienceAddInService = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
				ambienceAddInService.InsertTextInTextDocument(editPoint, text);
				if (!documentWasChanged)
				{
					documentWasChanged = true;
				}
			}
			finally
			{
				MemoryUtil.ReleaseComObject<EditPoint>(ref editPoint);
				MemoryUtil.ReleaseComObject<TextPoint>(ref textPoint);
			}
		}

		/// <summary>
		/// Removes runs of blank lines directly above and, or, below line, as selected by
		/// lineBefore and lineAfter. Both flags are turned off when no blank line is found on their
		/// side, so only the regions that were found get deleted.
		/// </summary>
		internal static void DeleteRegionWithBlankLines(TextDocument textDocument, int line, int column, bool lineBefore, bool lineAfter, ref bool documentWasChanged)
		{
			TextPoint textPoint = null;
			EditPoint editPoint = null;
			EditPoint editPoint2 = null;
			IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
			try
			{
				IAmbienceAddInService ambienceAddInService = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
				textPoint = textDocument.CreateEditPoint(null);
				editPoint = textPoint.CreateEditPoint();
				editPoint2 = textPoint.CreateEditPoint();
				editPoint.MoveToLineAndOffset(line, column);
				// The first region covers the whole line above line, from its start to its end.
				editPoint.LineUp(1);
				editPoint2.MoveToPoint(editPoint);
				editPoint.StartOfLine();
				editPoint2.EndOfLine();
				IRegion region = parserService.CreateRegion(editPoint.Line, editPoint.LineCharOffset, -1, editPoint2.Line, editPoint2.LineCharOffset, -1);
				if (!editPoint.AtStartOfDocument && lineBefore)
				{
					int num = line - 1;
					while (!editPoint.AtStartOfDocument && IsRegionBlank(editPoint, editPoint2, true))
					{
						editPoint.LineUp(1);
						num--;
					}

					if (num != line - 1)
					{
						editPoint.MoveToLineAndOffset(num, 1);
						editPoint.EndOfLine();
						region.StartLine = editPoint.Line;
						region.StartColumn = editPoint.LineCharOffset;
					}
					else
					{
						lineBefore = false;
					}
				}
				else
				{
					lineBefore = false;
				}

				editPoint.MoveToLineAndOffset(line, column);
				editPoint.LineDown(1);
				editPoint2.MoveToPoint(editPoint);
				editPoint.StartOfLine();
				editPoint2.EndOfLine();
				IRegion region2 = parserService.CreateRegion(editPoint.Line, editPoint.LineCharOffset, -1, editPoint2.Line, editPoint2.LineCharOffset, -1);
				if (!editPoint.AtEndOfDocument && lineAfter)
				{
					int num2 = line + 1;
					while (!editPoint.AtEndOfDocument && IsRegionBlank(editPoint, editPoint2, true))
					{
						editPoint.LineDown(1);
						num2++;
					}

					if (num2 != line + 1)
					{
						region2.EndLine = editPoint.Line;
						region2.EndColumn = 1;
					}
					else
					{
						lineAfter = false;
					}
				}

				// The region below is deleted before the region above, because removing lines
				// above first would shift the line numbers already stored for the lower region.
				if (lineAfter)
				{
					editPoint.MoveToLineAndOffset(region2.StartLine, region2.StartColumn);
					editPoint2.MoveToLineAndOffset(region2.EndLine, region2.EndColumn);
					ambienceAddInService.DeleteRegionInTextDocument(editPoint, editPoint2);
					if (!documentWasChanged)
					{
						documentWasChanged = true;
					}
				}

				if (lineBefore)
				{
					editPoint.MoveToLineAndOffset(region.StartLine, region.StartColumn);
					editPoint2.MoveToLineAndOffset(region.EndLine, region.EndColumn);
					ambienceAddInService.DeleteRegionInTextDocument(editPoint, editPoint2);
					if (!documentWasChanged)
					{
						documentWasChanged = true;
					}
				}
			}
			finally
			{
				MemoryUtil.ReleaseComObject<EditPoint>(ref editPoint);
				MemoryUtil.ReleaseComObject<EditPoint>(ref editPoint2);
				MemoryUtil.ReleaseComObject<TextPoint>(ref textPoint);
			}
		}

		/// <summary>
		/// Deletes exactly the text between the region's start and end positions.
		/// </summary>
		internal static void DeleteRegion(TextDocument textDocument, IRegion region, ref bool documentWasChanged)
		{
			TextPoint textPoint = null;
			EditPoint editPoint = null;
			EditPoint editPoint2 = null;
			try
			{
				textPoint = textDocument.CreateEditPoint(null);
				editPoint = textPoint.CreateEditPoint();
				editPoint2 = textPoint.CreateEditPoint();
				editPoint.MoveToLineAndOffset(region.StartLine, region.StartColumn);
				editPoint2.MoveToLineAndOffset(region.EndLine, region.EndColumn);
				IAmbienceAddInService ambienceAddInService = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
				ambienceAddInService.DeleteRegionInTextDocument(editPoint, editPoint2);
				if (!documentWasChanged)
				{
					documentWasChanged = true;
				}
			}
			finally
			{
				MemoryUtil.ReleaseComObject<EditPoint>(ref editPoint);
				MemoryUtil.ReleaseComObject<EditPoint>(ref editPoint2);
				MemoryUtil.ReleaseComObject<TextPoint>(ref textPoint);
			}
		}

		/// <summary>
		/// Returns true when the checked text holds only whitespace. endPoint is moved to
		/// startPoint and, when freeze is set, to the end of that line, so the caller's endPoint is
		/// changed by the call. Without freeze, only the text from line start to startPoint's
		/// position is checked. startPoint is put back at its original position from the copy in
		/// the finally block.
		/// </summary>
		internal static bool IsRegionBlank(EditPoint startPoint, EditPoint endPoint, bool freeze)
		{
			EditPoint editPoint = null;
			try
			{
				editPoint = startPoint.CreateEditPoint();
				endPoint.MoveToPoint(startPoint);
				startPoint.StartOfLine();
				if (freeze)
				{
					endPoint.EndOfLine();
				}

				string text = startPoint.GetText(endPoint).Trim();
				if (text.Length > 0)
				{
					return false;
				}
			}
			finally
			{
				if (editPoint != null)
				{
					startPoint.MoveToPoint(editPoint);
					MemoryUtil.ReleaseComObject<EditPoint>(ref editPoint);
				}
			}

			return true;
		}

		/// <summary>
		/// Returns true when the whole of the given line holds only whitespace, or nothing at all.
		/// </summary>
		internal static bool IsLineBlank(TextDocument textDocument, int line)
		{
			TextPoint textPoint = null;
			EditPoint editPoint = null;
			EditPoint editPoint2 = null;
			try
			{
				textPoint = textDocument.CreateEditPoint(null);
				editPoint = textPoint.CreateEditPoint();
				editPoint2 = textPoint.CreateEditPoint();
				editPoint.MoveToLineAndOffset(line, 1);
				editPoint2.MoveToPoint(editPoint);
				editPoint.StartOfLine();
				editPoint2.EndOfLine();
				string text = editPoint.GetText(editPoint2).Trim();
				if (text.Length > 0)
				{
					return false;
				}
			}
			finally
			{
				MemoryUtil.ReleaseComObject<EditPoint>(ref editPoint);
				MemoryUtil.ReleaseComObject<EditPoint>(ref editPoint2);
				MemoryUtil.ReleaseComObject<TextPoint>(ref textPoint);
			}

			return true;
		}

		/// <summary>
		/// Checks only the text on the line before column; for "    int x" and column 5 the text is
		/// four spaces, so the result is true.
		/// </summary>
		public static bool IsEmptyLine(TextDocument textDocument, int line, int column)
		{
			TextPoint textPoint = null;
			EditPoint editPoint = null;
			EditPoint editPoint2 = null;
			try
			{
				textPoint = textDocument.CreateEditPoint(null);
				editPoint = textPoint.CreateEditPoint();
				editPoint2 = textPoint.CreateEditPoint();
				editPoint.MoveToLineAndOffset(line, 1);
				editPoint2.MoveToLineAndOffset(line, column);
				editPoint.StartOfLine();
				string text = editPoint.GetText(editPoint2).Trim();
				if (text.Length > 0)
				{
					return false;
				}

				return true;
			}
			finally
			{
				MemoryUtil.ReleaseComObject<EditPoint>(ref editPoint);
				MemoryUtil.ReleaseComObject<EditPoint>(ref editPoint2);
				MemoryUtil.ReleaseComObject<TextPoint>(ref textPoint);
			}
		}

		/// <summary>
		/// Deletes from the end of the previous line to the end of this line, so the line goes
		/// along with the line break in front of it.
		/// </summary>
		public static void DeleteLine(TextDocument textDocument, int line, ref bool documentWasChanged)
		{
			TextPoint textPoint = null;
			EditPoint editPoint = null;
			EditPoint editPoint2 = null;
			try
			{
				textPoint = textDocument.CreateEditPoint(null);
				editPoint = textPoint.CreateEditPoint();
				editPoint2 = textPoint.CreateEditPoint();
				editPoint.MoveToLineAndOffset(line, 1);
				editPoint2.MoveToPoint(editPoint);
				editPoint.LineUp(1);
				editPoint.EndOfLine();
				editPoint2.EndOfLine();
				IAmbienceAddInService ambienceAddInService = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
				ambienceAddInService.DeleteRegionInTextDocument(editPoint, editPoint2);
				if (!documentWasChanged)
				{
					documentWasChanged = true;
				}
			}
			finally
			{
				MemoryUtil.ReleaseComObject<EditPoint>(ref editPoint);
				MemoryUtil.ReleaseComObject<EditPoint>(ref editPoint2);
				MemoryUtil.ReleaseComObject<TextPoint>(ref textPoint);
			}
		}

		/// <summary>
		/// Deletes the declaration region of a local, as reported by LocalScopeHelper, and returns
		/// region.Clone() rather than the region object the helper returned.
		/// </summary>
		internal static IRegion DeleteVariableRegion(ILocalVariable variable, TextDocument textDocument, ref bool documentWasChanged)
		{
			bool noBraces;
			IRegion region = LocalScopeHelper.GetLocalVariableRegion(variable, out noBraces);
			TextPoint textPoint = null;
			EditPoint editPoint = null;
			EditPoint editPoint2 = null;
			try
			{
				textPoint = textDocument.CreateEditPoint(null);
				editPoint = textPoint.CreateEditPoint();
				editPoint2 = textPoint.CreateEditPoint();
				editPoint.MoveToLineAndOffset(region.StartLine, region.StartColumn);
				editPoint2.MoveToLineAndOffset(region.EndLine, region.EndColumn);
				IAmbienceAddInService ambienceAddInService = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
				ambienceAddInService.DeleteRegionInTextDocument(editPoint, editPoint2);
				if (!documentWasChanged)
				{
					documentWasChanged = true;
				}
			}
			finally
			{
				MemoryUtil.ReleaseComObject<EditPoint>(ref editPoint);
				MemoryUtil.ReleaseComObject<EditPoint>(ref editPoint2);
				MemoryUtil.ReleaseComObject<TextPoint>(ref textPoint);
			}

			if (region != null)
			{
				return region.Clone();
			}

			return region;
		}

		/// <summary>
		/// Comments out a local declaration and appends attribute after a comment marker. When
		/// noBraces is set, the declaration is rewritten on a new line after the enclosing
		/// statement's last variable or constant, and the original region is then deleted.
		/// Otherwise, a trailing comment is added at the end of the variable's region and each line
		/// of the declaration region gets a comment prefix.
		/// </summary>
		internal static void InsertVariableComment(ILocalVariable variable, IProjectFile projectFile, TextDocument textDocument, string attribute, ref bool documentWasChanged)
		{
			bool noBraces;
			IRegion region = LocalScopeHelper.GetLocalVariableRegion(variable, out noBraces);
			TextPoint textPoint = null;
			EditPoint editPoint = null;
			EditPoint editPoint2 = null;
			try
			{
				textPoint = textDocument.CreateEditPoint(null);
				editPoint = textPoint.CreateEditPoint();
				editPoint2 = textPoint.CreateEditPoint();
				AmbienceReflectionDecorator ambienceReflectionDecorator = AmbienceService.CurrentAmbience(projectFile);
				string item = ambienceReflectionDecorator.ConvertToComment();
				IAmbienceAddInService ambienceAddInService = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
				if (noBraces)
				{
					string text = string.Empty;
					if (variable is IVariable)
					{
						text = ambienceReflectionDecorator.Convert((IVariable)variable);
						// Places editPoint2 at the end of the last variable declared by the
						// enclosing statement, so the new line follows every declarator on it.
						editPoint2.MoveToLineAndOffset(((IRoutine)variable.Statement).Variables[((IRoutine)variable.Statement).Variables.Count - 1].Region.EndLine, ((IRoutine)variable.Statement).Variables[((IRoutine)variable.Statement).Variables.Count - 1].Region.EndColumn);
					}
					else
					{
						text = ambienceReflectionDecorator.Convert((ILocalConstant)variable);
						editPoint2.MoveToLineAndOffset(((IRoutine)variable.Statement).Constants[((IRoutine)variable.Statement).Constants.Count - 1].Region.EndLine, ((IRoutine)variable.Statement).Constants[((IRoutine)variable.Statement).Constants.Count - 1].Region.EndColumn);
					}

					editPoint2.EndOfLine();
					ambienceAddInService.InsertTextInTextDocument(editPoint2, Environment.NewLine);
					if (!documentWasChanged)
					{
						documentWasChanged = true;
					}

					editPoint.MoveToPoint(editPoint2);
					// The inserted line reads as the comment text plus the declaration, a space,
					// the comment text again, then attribute, and it is formatted between
					// editPoint and editPoint2.
					ambienceAddInService.InsertTextInTextDocument(editPoint2, item + text);
					ambienceAddInService.InsertTextInTextDocument(editPoint2, " ");
					ambienceAddInService.InsertTextInTextDocument(editPoint2, item);
					ambienceAddInService.InsertTextInTextDocument(editPoint2, attribute);
					ambienceAddInService.FormatRegionInTextDocument(editPoint, editPoint2);
					// The old declaration lies above the inserted line, so its positions are not
					// moved by the insertion before it is deleted.
					DeleteVariableRegion(variable, textDocument, ref documentWasChanged);
					return;
				}

				// The trailing comment is written before any line is prefixed, because a prefix on
				// the end line would shift the column that EndColumn points to.
				editPoint.MoveToLineAndOffset(((IScope)variable).Region.EndLine, ((IScope)variable).Region.EndColumn);
				ambienceAddInService.InsertTextInTextDocument(editPoint, " ");
				if (!documentWasChanged)
				{
					documentWasChanged = true;
				}

				ambienceAddInService.InsertTextInTextDocument(editPoint, item);
				ambienceAddInService.InsertTextInTextDocument(editPoint, attribute);
				// Goes from the last line of the region up to the first and inserts the comment
				// text at column 1 of each.
				for (int i = region.EndLine; i >= region.StartLine; i--)
				{
					editPoint.MoveToLineAndOffset(i, 1);
					ambienceAddInService.InsertTextInTextDocument(editPoint, item);
				}
			}
			finally
			{
				MemoryUtil.ReleaseComObject<EditPoint>(ref editPoint);
				MemoryUtil.ReleaseComObject<EditPoint>(ref editPoint2);
				MemoryUtil.ReleaseComObject<TextPoint>(ref textPoint);
			}
		}

		/// <summary>
		/// Replaces the text between the two positions and returns editPoint's position afterwards
		/// as a Point whose X is the column and Y the line.
		/// </summary>
		public static Point ReplaceTextInRegion(TextDocument textDocument, string newText, int beginLine, int beginColumn, int endLine, int endColumn, ref bool documentWasChanged)
		{
			TextPoint textPoint = null;
			EditPoint editPoint = null;
			EditPoint editPoint2 = null;
			try
			{
				textPoint = textDocument.CreateEditPoint(null);
				editPoint = textPoint.CreateEditPoint();
				editPoint2 = textPoint.CreateEditPoint();
				editPoint.MoveToLineAndOffset(beginLine, beginColumn);
				editPoint2.MoveToLineAndOffset(endLine, endColumn);
				IAmbienceAddInService ambienceAddInService = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
				ambienceAddInService.ReplaceRegionInTextDocument(editPoint, editPoint2, newText);
				if (!documentWasChanged)
				{
					documentWasChanged = true;
				}

				return new Point(editPoint.LineCharOffset, editPoint.Line);
			}
			finally
			{
				MemoryUtil.ReleaseComObject<EditPoint>(ref editPoint);
				MemoryUtil.ReleaseComObject<EditPoint>(ref editPoint2);
				MemoryUtil.ReleaseComObject<TextPoint>(ref textPoint);
			}
		}

		/// <summary>
		/// Inserts newText at the given position and returns editPoint's position afterwards, with
		/// X the column and Y the line.
		/// </summary>
		public static Point InsertTextInRegion(TextDocument textDocument, string newText, int beginLine, int beginColumn, ref bool documentWasChanged)
		{
			TextPoint textPoint = null;
			EditPoint editPoint = null;
			try
			{
				textPoint = textDocument.CreateEditPoint(null);
				editPoint = textPoint.CreateEditPoint();
				editPoint.MoveToLineAndOffset(beginLine, beginColumn);
				IAmbienceAddInService ambienceAddInService = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
				ambienceAddInService.InsertTextInTextDocument(editPoint, newText);
				if (!documentWasChanged)
				{
					documentWasChanged = true;
				}

				return new Point(editPoint.LineCharOffset, editPoint.Line);
			}
			finally
			{
				MemoryUtil.ReleaseComObject<EditPoint>(ref editPoint);
				MemoryUtil.ReleaseComObject<TextPoint>(ref textPoint);
			}
		}

		/// <summary>
		/// Deletes the text between the given start and end positions, with lines and columns
		/// counted from 1.
		/// </summary>
		public static void DeleteTextInRegion(TextDocument textDocument, int beginLine, int beginColumn, int endLine, int endColumn, ref bool documentWasChanged)
		{
			TextPoint textPoint = null;
			EditPoint editPoint = null;
			EditPoint editPoint2 = null;
			try
			{
				textPoint = textDocument.CreateEditPoint(null);
				editPoint = textPoint.CreateEditPoint();
				editPoint2 = textPoint.CreateEditPoint();
				editPoint.MoveToLineAndOffset(beginLine, beginColumn);
				editPoint2.MoveToLineAndOffset(endLine, endColumn);
				IAmbienceAddInService ambienceAddInService = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
				ambienceAddInService.DeleteRegionInTextDocument(editPoint, editPoint2);
				if (!documentWasChanged)
				{
					documentWasChanged = true;
				}
			}
			finally
			{
				MemoryUtil.ReleaseComObject<EditPoint>(ref editPoint);
				MemoryUtil.ReleaseComObject<EditPoint>(ref editPoint2);
				MemoryUtil.ReleaseComObject<TextPoint>(ref textPoint);
			}
		}
	}
}
