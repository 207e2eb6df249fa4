/*
 * Declares message-box prompts built on Windows Forms types: the Show methods return nothing,
 * AskExclamation and AskWarning return a DialogResult, and each AskQuestion returns a bool.
 * Overloads that take an IWin32Window let callers pass an owner window.
 */
using System.Windows.Forms;

namespace TalreLio.CodeObjectModel.Reflection
{
  public interface IMessageService
  {
    void ShowInformation(string message, string caption);
    void ShowExclamation(string message, string caption);
    void ShowExclamation(IWin32Window owner, string message, string caption);
    DialogResult AskExclamation(string message, string caption, MessageBoxButtons buttons);
    DialogResult AskWarning(IWin32Window owner, string message, string caption, MessageBoxButtons buttons);

    bool AskQuestion(string question, string caption);
    bool AskQuestion(IWin32Window owner, string question, string caption);
    bool AskQuestion(IWin32Window owner, string question, string caption, MessageBoxButtons buttons);

    void ShowError(IWin32Window owner, string message, string caption);
  }
}
