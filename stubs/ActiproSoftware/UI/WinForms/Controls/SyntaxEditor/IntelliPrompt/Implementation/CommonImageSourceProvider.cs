// Stand-in for ActiproSoftware CommonImageSourceProvider (a code editor library; not served on NuGet for net48 here): a stock image of a completion item.
namespace ActiproSoftware.UI.WinForms.Controls.SyntaxEditor.IntelliPrompt.Implementation
{
    public class CommonImageSourceProvider : IImageSourceProvider
    {
        public CommonImageSourceProvider(CommonImageKind kind)
        {
            Kind = kind;
        }

        public CommonImageKind Kind { get; private set; }
    }
}
