/*
 * Extends ICommand with settable IsEnabled and IsChecked flags.
 */
namespace TalreLio.CodeObjectModel.Reflection
{
  public interface IMenuCommand: ICommand
  {
    bool IsEnabled { get; set; }
    bool IsChecked { get; set; }
  }
}
