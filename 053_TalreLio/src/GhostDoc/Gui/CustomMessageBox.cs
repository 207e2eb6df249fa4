using System.Windows.Forms;

namespace TalreLio.GhostDoc.Gui
{
    /// <summary>
    /// Message box that supports a warning icon.
    /// </summary>
    public sealed partial class CustomMessageBox
    {
    }
}
