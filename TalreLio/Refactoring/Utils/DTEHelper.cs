using EnvDTE;

namespace TalreLio.Refactoring.Utils
{
	/// <summary>
	/// Edit points of a Visual Studio text document and the tests the extract method command makes on them.
	/// </summary>
	public static class DTEHelper
	{
		public static TextPoint CreateTextPoint(TextDocument textDocument)
		{
			return textDocument.StartPoint;
		}

		public static EditPoint CreateEditPoint(TextPoint textPoint)
		{
			return textPoint.CreateEditPoint();
		}

		public static void StartOfLine(EditPoint editPoint)
		{
			editPoint.StartOfLine();
		}

		public static void LineUp(EditPoint editPoint)
		{
			editPoint.LineUp(1);
		}

		/// <summary>
		/// True when the text before the point on its line ends with an opening brace.
		/// </summary>
		public static bool IsStartOfMethodEditPoint(EditPoint editPoint)
		{
			EditPoint lineStart = editPoint.CreateEditPoint();
			lineStart.StartOfLine();
			return lineStart.GetText(editPoint).Trim().EndsWith("{");
		}

		/// <summary>
		/// True when the text after the point on its line starts with a closing brace.
		/// </summary>
		public static bool IsClosingBraceEditPoint(EditPoint editPoint)
		{
			EditPoint lineEnd = editPoint.CreateEditPoint();
			lineEnd.EndOfLine();
			return editPoint.GetText(lineEnd).Trim().StartsWith("}");
		}
	}
}
