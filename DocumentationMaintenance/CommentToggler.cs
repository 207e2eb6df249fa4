using EnvDTE;

using Microsoft.VisualStudio.ComponentModelHost;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.TextManager.Interop;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;

using VSSelection=EnvDTE.TextSelection;

namespace DocumentationMaintenance
{
	/// <summary>
	/// Provides helper functions that prepare a text selection.
	/// </summary>
	internal static class CommentToggler
	{
		#region public static void ToggleComment(VSSelection selection, bool commentDectection)

		/// <overloads>
		/// Prepares the text selection, optionally removing matching comment lines first.
		/// </overloads>
		/// <summary>
		/// Prepares the text selection, optionally removing matching comment lines first.
		/// </summary>
		/// <param name="selection">The text selection to work on.</param>
		/// <param name="commentDectection">if set to <see langword="true"/>, matching
		/// comment lines are removed first.</param>
		public static void ToggleComment( VSSelection selection,
			bool commentDectection ) {
			// Passing no start point means the selection is never moved back after the empty-line
			// check.
			ToggleCommentAt( selection, commentDectection, null );
		}

		#endregion

		#region public static void ToggleCommentAt(VSSelection selection, bool commentDectection, TextPoint start)

		/// <summary>
		/// Prepares the text selection, optionally removing matching comment lines first.
		/// </summary>
		/// <param name="selection">The text selection to work on.</param>
		/// <param name="commentDectection">if set to <see langword="true"/>, matching
		/// comment lines are removed first.</param>
		/// <param name="start">If not set to <see langword="null"/>, the selection is
		/// moved to this text point when it is not at an empty line.</param>
		public static void ToggleCommentAt( VSSelection selection,
			bool commentDectection, TextPoint start ) {
			// Any exception from the editor automation is swallowed here, so the caller gets no
			// sign that preparation failed part way.
			try {
				// Removal runs before the empty-line check, so the check sees the text as it is
				// after the deletions.
				if( commentDectection ) {
					MoveToEmptyLineWithoutComments( selection );
				}
				// IsAtEmptyLine is evaluated first and moves the selection while it searches, even
				// when start is null; start then overrides that position only when no empty line
				// was found.
				if( !IsAtEmptyLine( selection ) && start != null ) {
					selection.MoveToPoint( start, false );
				}
			}
			catch {}
		}

		#endregion

		#region private static void MoveToEmptyLineWithoutComments(VSSelection selection)

		/// <summary>
		/// Repeatedly searches the comment pattern from the active point and deletes each match.
		/// </summary>
		/// <param name="selection">The text selection to work on.</param>
		private static void MoveToEmptyLineWithoutComments( VSSelection selection ) {
			VSSelection workingSelection = selection;
			EditPoint bottom;
			EditPoint lastLine;
			TextRanges matches;
			bool result = false;
			do {
				// Each pass starts from a fresh edit point at the current active point, which
				// after a deletion sits where the removed text was.
				bottom = workingSelection.ActivePoint.CreateEditPoint();
				// lastLine keeps the original edit point object, while the ref argument lets
				// FindPattern replace bottom with the match's end point.
				lastLine = bottom;
				matches = workingSelection.TextRanges;
				result = bottom.FindPattern(
					"{35A90EBF-F421-44A3-BE3A-47C72AFE47FE}"
					, (int)(vsFindOptions.vsFindOptionsMatchInHiddenText
						| vsFindOptions.vsFindOptionsMatchCase
						| vsFindOptions.vsFindOptionsMatchWholeWord), ref bottom,
					ref matches );
				if( result ) {
					// The selection is anchored at bottom and extended to lastLine, so the delete
					// removes the text between the two points.
					workingSelection.MoveToPoint( bottom, false );
					workingSelection.MoveToPoint( lastLine, true );
					workingSelection.Delete( 1 );
				}
			}
			while( result );
		}

		#endregion

		#region private static bool IsAtEmptyLine(VSSelection selection)

		/// <summary>
		/// Determines whether the specified selection is at an empty line.
		/// </summary>
		/// <param name="selection">The selection to check.</param>
		/// <returns>
		/// 	<see langword="true"/> if the specified selection is at an empty line;
		/// otherwise, <see langword="false"/>.
		/// </returns>
		private static bool IsAtEmptyLine( VSSelection selection ) {
			TextRanges tags = null;
			// This value is never changed, so every CharLeft call below extends the selection and
			// each flag is set by the first match found.
			bool result = true;
			bool foundEmptyLine = false;
			bool foundFirstPattern = false;
			int startLine = selection.ActivePoint.Line;
			int startCol = selection.ActivePoint.DisplayColumn;
			// The backward search runs first; the forward search below runs only if it found
			// nothing.
			while( selection.FindPattern( "{D255958A-8513-4226-94B9-080D98F904A1}",
				(int)( vsFindOptions.vsFindOptionsMatchInHiddenText
					| vsFindOptions.vsFindOptionsBackwards
					| vsFindOptions.vsFindOptionsMatchCase ), ref tags ) ) {
				selection.CharLeft( result );
				foundFirstPattern |= result;
				// Stops when a match leaves the active point where the previous pass left it, so a
				// search that keeps landing on the same spot ends the loop.
				if( selection.ActivePoint.Line == startLine
					&& selection.ActivePoint.DisplayColumn == startCol ) {
					break;
				}
				startLine = selection.ActivePoint.Line;
				startCol = selection.ActivePoint.DisplayColumn;
			}
			if( !foundFirstPattern ) {
				startLine = selection.ActivePoint.Line;
				startCol = selection.ActivePoint.DisplayColumn;
				while( selection.FindPattern( "{D255958A-8513-4226-94B9-080D98F904A1}",
					(int)( vsFindOptions.vsFindOptionsMatchInHiddenText
						| vsFindOptions.vsFindOptionsMatchCase ), ref tags ) ) {
					selection.CharLeft( result );
					foundFirstPattern |= result;
					if( selection.ActivePoint.Line == startLine
						&& selection.ActivePoint.DisplayColumn == startCol ) {
						break;
					}
					startLine = selection.ActivePoint.Line;
					startCol = selection.ActivePoint.DisplayColumn;
				}
			}
			// The second pattern is searched from column one of the line the first searches ended
			// on.
			selection.StartOfLine( vsStartOfLineOptions.vsStartOfLineOptionsFirstColumn,
				false );
			startLine = selection.ActivePoint.Line;
			startCol = selection.ActivePoint.DisplayColumn;
			// As in the first loop, the reference position is updated inside this loop, so it
			// breaks when a match leaves the active point where the previous pass left it.
			while( selection.FindPattern( "{CC2D43FA-BBC4-448A-9D0B-7B57ADF2655C}",
				(int)( vsFindOptions.vsFindOptionsMatchInHiddenText
					| vsFindOptions.vsFindOptionsBackwards
					| vsFindOptions.vsFindOptionsMatchCase ), ref tags ) ) {
				selection.CharLeft( result );
				foundEmptyLine |= result;
				if( selection.ActivePoint.Line == startLine
					&& selection.ActivePoint.DisplayColumn == startCol ) {
					break;
				}
				startLine = selection.ActivePoint.Line;
				startCol = selection.ActivePoint.DisplayColumn;
			}
			if( !foundEmptyLine ) {
				startLine = selection.ActivePoint.Line;
				startCol = selection.ActivePoint.DisplayColumn;
				while( selection.FindPattern( "{CC2D43FA-BBC4-448A-9D0B-7B57ADF2655C}",
					(int)( vsFindOptions.vsFindOptionsMatchInHiddenText
						| vsFindOptions.vsFindOptionsMatchCase ), ref tags ) ) {
					selection.CharLeft( result );
					foundEmptyLine |= result;
					if( selection.ActivePoint.Line == startLine
						&& selection.ActivePoint.DisplayColumn == startCol ) {
						break;
					}
					startLine = selection.ActivePoint.Line;
					startCol = selection.ActivePoint.DisplayColumn;
				}
			}
			// As a last resort, the pattern also used by the removal loop counts as an empty line,
			// searched backward and then forward.
			if( !foundEmptyLine ) {
				selection.StartOfLine( vsStartOfLineOptions.vsStartOfLineOptionsFirstColumn,
					false );
				startLine = selection.ActivePoint.Line;
				startCol = selection.ActivePoint.DisplayColumn;
				while( selection.FindPattern( "{35A90EBF-F421-44A3-BE3A-47C72AFE47FE}",
					(int)( vsFindOptions.vsFindOptionsMatchInHiddenText
						| vsFindOptions.vsFindOptionsBackwards
						| vsFindOptions.vsFindOptionsMatchCase ), ref tags ) ) {
					selection.CharLeft( result );
					foundEmptyLine |= result;
					if( selection.ActivePoint.Line == startLine
						&& selection.ActivePoint.DisplayColumn == startCol ) {
						break;
					}
					startLine = selection.ActivePoint.Line;
					startCol = selection.ActivePoint.DisplayColumn;
				}
				if( !foundEmptyLine ) {
					startLine = selection.ActivePoint.Line;
					startCol = selection.ActivePoint.DisplayColumn;
					while( selection.FindPattern( "{35A90EBF-F421-44A3-BE3A-47C72AFE47FE}",
						(int)( vsFindOptions.vsFindOptionsMatchInHiddenText
							| vsFindOptions.vsFindOptionsMatchCase ), ref tags ) ) {
						selection.CharLeft( result );
						foundEmptyLine |= result;
						if( selection.ActivePoint.Line == startLine
							&& selection.ActivePoint.DisplayColumn == startCol ) {
							break;
						}
						startLine = selection.ActivePoint.Line;
						startCol = selection.ActivePoint.DisplayColumn;
					}
				}
			}
			// foundFirstPattern only decides whether the forward search for the first pattern
			// runs; the result depends on the later searches alone.
			return foundEmptyLine;
		}

		#endregion
	}
}
