using System;
using System.Drawing;

namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// The colours of the host's current theme, and notice when it changes.
    /// </summary>
    public interface IThemeService
    {
        event EventHandler ThemeChanged;

        /// <summary>
        /// "Dark" or "Light".
        /// </summary>
        string CurrentTheme { get; }

        Color GetButtonFaceColor();

        Color GetButtonShadowColor();

        Color GetPlainTextForeColor();

        Color GetPlainTextBackColor();

        Color GetThemedColor(string colorName, Color defaultColor);

        Color GetThemedSysColor(Color color);
    }
}
