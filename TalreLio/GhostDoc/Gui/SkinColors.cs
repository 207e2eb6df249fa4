using System.Drawing;

namespace TalreLio.GhostDoc.Gui
{
    /// <summary>
    /// The colours of the dialogs' skin.
    /// </summary>
    public static class SkinColors
    {
        public static readonly Color WhiteColor = Color.White;

        public static readonly Color DarkGrayColor = Color.DarkGray;
    }
}
