/*
 * Checks a proposed new name before a rename and shows the user, through the message service, why
 * it is rejected. ValidateNewName runs its checks in a fixed order: empty name, unchanged name in
 * dialog mode, comment context, a pattern check through IsValidName, and a keyword check against
 * the compilation unit. It returns false at the first failed check. A keyword name that the user
 * accepts is rewritten in brackets, and the caller receives it through the ref parameter.
 */
namespace Singletons
{
    using System;
    using System.Text.RegularExpressions;
    using TalreLio.CodeObjectModel.Reflection;
    using System.Windows.Forms;

    internal sealed class NameValidator
    {
        /// <summary>
        /// Matches one pair of square brackets around letters, digits or underscores only;
        /// "[class]" matches and "[a b]" does not.
        /// </summary>
        private const string BracketedNamePattern = @"^(\[){1}([a-zA-Z_0-9])*(\]){1}$";
        /// <summary>
        /// Matches a name whose first character is @, an underscore or a letter, followed by
        /// letters, digits or underscores; "_x1" matches and "1x" does not.
        /// </summary>
        private const string PlainNamePattern = @"^(@|_|[a-zA-Z_]){1}([a-zA-Z_0-9])*$";

        // Methods
        private NameValidator()
        {
        }

        internal static bool ValidateNewName(string oldName, ref string newName, object context,
            ICompilationUnit compilationUnit, bool isLightweight, string caption, IMessageService messageService,
            bool autoCorrectSource, IWin32Window owner, bool showClassWarning, bool isDialog)
        {
            if (((newName == null) || (newName.Length == 0)))
            {
                messageService.ShowExclamation(owner, "The name is empty.", caption);
                return false;
            }

            if (isDialog)
            {
                // The comparison is case-sensitive, so renaming "Foo" to "foo" passes this check.
                if (String.Compare(newName, oldName, false, System.Globalization.CultureInfo.InvariantCulture) == 0)
                {
                    messageService.ShowExclamation(owner, "The name cannot be the same as old name.", caption);
                    return false;
                }
            }
            // A comment context skips every later check, including the keyword check.
            if ((context is IComment))
            {
                return true;
            }
            // The pattern check runs only for a lightweight rename with a context, and other
            // renames go straight to the keyword check.
            if (((context != null) && isLightweight))
            {
                if (!IsValidName(newName, autoCorrectSource))
                {
                    messageService.ShowExclamation(owner, "The name you entered is invalid.", caption);
                    return false;
                }
            }
            if ((compilationUnit != null))
            {
                if (compilationUnit.IsKeyword(newName))
                {
                    // When autoCorrectSource is set, a keyword is refused at once instead of being
                    // offered bracket escaping.
                    if (autoCorrectSource)
                    {
                        messageService.ShowExclamation(owner, "The name you entered is invalid.", caption);
                        return false;
                    }
                    if (
                        !messageService.AskQuestion(
                            owner,
                            String.Format(System.Globalization.CultureInfo.CurrentCulture, "The name '{0}' conflicts with language keyword and will be changed on '{1}'.\r\nDo you want to continue?", newName, String.Concat("[", newName, "]")),
                            caption))
                    {
                        return false;
                    }
                    // For example, "class" becomes "[class]".
                    newName = String.Concat("[", newName, "]");
                }
            }
            return true;
        }

        /// <summary>
        /// Receives autoCorrectSource as showClassWarning: when it is true, a name starting with
        /// "[" is refused without any regex. The match runs on the untrimmed name, so " [a]" is
        /// routed to the bracket pattern but fails it because of the leading space.
        /// </summary>
        private static bool IsValidName(string name, bool showClassWarning)
        {
            Regex regex;
            if (name.Trim().StartsWith("["))
            {
                if (!showClassWarning)
                {
                    regex = new Regex(BracketedNamePattern);
                }
                else
                {
                    return false;
                }
            }
            else
            {
                regex = new Regex(PlainNamePattern);
            }
            return regex.IsMatch(name);
        }
    }

}
