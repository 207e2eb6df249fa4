// Stand-in for ActiproSoftware IImageSourceProvider (a code editor library; not served on NuGet for net48 here): the image of a completion item.
namespace ActiproSoftware.UI.WinForms.Controls.SyntaxEditor.IntelliPrompt
{
    public interface IImageSourceProvider
    {
    }
}
