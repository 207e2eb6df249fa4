/*
 * Checks a name typed for renaming a code element and reports each rejection through the message
 * service. Checks run in a fixed order: empty name, identifier syntax, equality with the element's
 * current name, language keywords in the element's compilation unit, then uniqueness. A keyword
 * may be rewritten in place to its bracketed form after the user agrees, which is why name is
 * passed by ref.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Utils;

namespace Support
{
	internal sealed class NameValidator
	{
		private const string BracketedNamePattern = "^(\\[){1}([a-zA-Z_0-9])*(\\]){1}$";
		private const string IdentifierPattern = "^(@|_|[a-zA-Z_]){1}([a-zA-Z_0-9])*$";

		private NameValidator()
		{
		}

		internal static bool ValidateName(ref string name, object codeElement, string caption, IMessageService messageService, bool strict, IWin32Window owner, bool allowOldName)
		{
			// Passes rejectOldName as true, so an unchanged name is refused.
			return ValidateName(ref name, codeElement, caption, messageService, strict, owner, allowOldName, true);
		}

		internal static bool ValidateName(ref string name, object codeElement, string caption, IMessageService messageService, bool strict, IWin32Window owner, bool allowOldName, bool rejectOldName)
		{
			if (name == null || name.Length == 0)
			{
				messageService.ShowExclamation(owner, "The name is empty.", caption);
				return false;
			}
			// Comments bypass every other check, including syntax.
			if (codeElement is IComment)
			{
				return true;
			}
			if (!IsValidIdentifier(name, strict))
			{
				messageService.ShowExclamation(owner, "The name you entered is invalid.", caption);
				return false;
			}

			string oldName = string.Empty;
			IClassContent classContent = codeElement as IClassContent;
			if (classContent == null)
			{
				INamespace namespaceElement = codeElement as INamespace;
				if (namespaceElement == null)
				{
					// Elements that are neither class content nor a namespace are refused with no
					// message shown.
					return false;
				}
				oldName = namespaceElement.Name;
			}
			else
			{
				oldName = classContent.Name;
			}

			if (rejectOldName && IsSameName(name, oldName))
			{
				messageService.ShowExclamation(owner, "The name cannot be the same as old name.", caption);
				return false;
			}

			// The unit comes from the element itself, its declaring type, or for a member child
			// the type two parents up; with no unit found the keyword check is skipped.
			ICompilationUnit unit = null;
			INamespaceDeclaration namespaceDeclaration = codeElement as INamespaceDeclaration;
			if (namespaceDeclaration != null)
			{
				unit = namespaceDeclaration.Unit;
			}
			IType type = codeElement as IType;
			if (unit == null && type != null)
			{
				unit = type.TypeDeclarations.FirstDeclaration.Unit;
			}
			if (unit == null)
			{
				IMember member = codeElement as IMember;
				if (member != null)
				{
					unit = member.Parent.TypeDeclarations.FirstDeclaration.Unit;
				}
			}
			if (unit == null)
			{
				IMemberChild memberChild = codeElement as IMemberChild;
				if (memberChild != null)
				{
					unit = memberChild.Parent.Parent.TypeDeclarations.FirstDeclaration.Unit;
				}
			}
			if (unit != null && !EscapeKeyword(ref name, unit, caption, messageService, strict, owner))
			{
				return false;
			}

			// Compared after keyword escaping, so a keyword name has already become e.g. '[class]'
			// before this test.
			if (allowOldName && IsSameName(name, oldName))
			{
				return true;
			}
			if (!SuggestCorrectedCirSnippetHelper.IsUniqueName(name, codeElement))
			{
				// For a type a conflict is only a warning the user can accept with Yes; for other
				// elements it is refused.
				if (type != null)
				{
					return messageService.AskExclamation("The name conflicts with another code element name.\r\nDo you want to continue?", caption, MessageBoxButtons.YesNo) == DialogResult.Yes;
				}
				messageService.ShowExclamation(owner, "The name conflicts with another code element name.", caption);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Unlike ValidateName it skips the identifier syntax and uniqueness checks and refuses an
		/// unchanged name.
		/// </summary>
		internal static bool ValidateMemberName(ref string name, string oldName, IMember member, string caption, IMessageService messageService, bool strict, IWin32Window owner)
		{
			if (name == null || name.Length == 0)
			{
				messageService.ShowExclamation(owner, "The name is empty.", caption);
				return false;
			}
			if (IsSameName(name, oldName))
			{
				messageService.ShowExclamation(owner, "The name cannot be the same as old name.", caption);
				return false;
			}

			ICompilationUnit unit = null;
			if (member != null)
			{
				unit = member.Parent.TypeDeclarations.FirstDeclaration.Unit;
			}
			if (unit != null && !EscapeKeyword(ref name, unit, caption, messageService, strict, owner))
			{
				return false;
			}
			return true;
		}

		private static bool IsSameName(string name, string oldName)
		{
			// Case-sensitive: 'Foo' and 'foo' count as different names.
			return string.Compare(name, oldName, false, CultureInfo.InvariantCulture) == 0;
		}

		private static bool EscapeKeyword(ref string name, ICompilationUnit unit, string caption, IMessageService messageService, bool strict, IWin32Window owner)
		{
			if (!unit.IsKeyword(name))
			{
				return true;
			}
			if (strict)
			{
				messageService.ShowExclamation(owner, "The name you entered is invalid.", caption);
				return false;
			}
			// Non-strict mode offers brackets around the keyword, e.g. 'class' becomes '[class]'.
			string escapedName = string.Concat("[", name, "]");
			string question = string.Format(CultureInfo.CurrentCulture, "The name '{0}' conflicts with language keyword and will be changed on '{1}'.\r\nDo you want to continue?", new object[] { name, escapedName });
			if (!messageService.AskQuestion(owner, question, caption))
			{
				return false;
			}
			name = escapedName;
			return true;
		}

		private static bool IsValidIdentifier(string name, bool strict)
		{
			Regex regex;
			// Leading whitespace is trimmed only to choose the pattern; strict mode rejects any
			// bracketed name.
			if (name.Trim().StartsWith("[", StringComparison.Ordinal))
			{
				if (strict)
				{
					return false;
				}
				regex = new Regex(BracketedNamePattern);
			}
			else
			{
				// Allows an optional leading '@' or underscore, then letters, digits and
				// underscores, e.g. '@event' or '_x1' pass while '1x' fails.
				regex = new Regex(IdentifierPattern);
			}
			return regex.IsMatch(name);
		}
	}
}
