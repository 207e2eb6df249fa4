/*
 * Supplies theme-aware colours and a light or dark theme name for the add-in's UI. Most colour
 * getters pass a colour name and a fallback to GetThemedColor, which goes through
 * GetThemedGDIColor. That method asks the shell's IVsUIShell5 only when Constants.Version is
 * "11.0", "12.0", "14.0" or "15.0", and otherwise returns the fallback. Editor text colours come
 * instead from the DTE FontsAndColors properties through GetVisualStudioColor. Both lookup paths
 * log an exception and then return the caller's default. ThemeChanged subscribers hear of a change
 * only when some caller invokes OnThemeChanged.
 */
using System;
using System.Drawing;
using EnvDTE;
using EnvDTE80;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using Microsoft.VisualStudio.Shell.Interop;

namespace Singletons
{
    internal sealed class IThemeService2 : AbstractService, IThemeService
    {
        public IThemeService2()
        {
        }

        // Colours for Theme-changing

        private static readonly Color DarkFormBackColour = Color.FromArgb(255, 63, 63, 70);

        /// <summary>
        /// These category ids go to IVsUIShell5.GetThemedColor. GetThemedColor uses only
        /// EnvironmentCategoryId. The command bar and tool window ids are used only by
        /// GetThemedSysColor.
        /// </summary>
        private static readonly Guid
            EnvironmentCategoryId    = new Guid("5d71a374-b44c-47ee-8398-7be788c1ce67"),
            CommandBarCategoryId     = new Guid("624ed9c3-bdfd-41fa-96c3-7c824ea32e3d"),
            ToolWindowCategoryId     = new Guid("c36c426e-31c9-4048-84cf-31c111d65ec0");

        public event EventHandler ThemeChanged;

        public string CurrentTheme
        {
            get
            {
                // Either condition alone is enough for "Dark"; any other pair of colours yields
                // "Light".
                if (GetPlainTextBackColor() == System.Drawing.SystemColors.Window
                    || GetButtonFaceColor() == DarkFormBackColour)
                    return "Dark";
                return "Light";
            }
        }

        public Color GetButtonFaceColor()
        {
            return GetThemedColor("ButtonFace", SystemColors.Control);
        }

        public Color GetButtonShadowColor()
        {
            return GetThemedColor("ButtonShadow", SystemColors.ControlDark);
        }

        public Color GetGridHeadingTextColor()
        {
            return GetThemedColor("GridHeadingText", GetPlainTextForeColor());
        }

        public Color GetGridHeadingBackgroundColor()
        {
            return GetThemedColor("GridHeadingBackground", SystemColors.Control);
        }

        public Color GetEnvBackColor()
        {
            // Version "10.0" skips theme lookup and gets a fixed colour. Other unlisted versions
            // still get SystemColors.Control, because GetThemedGDIColor returns the fallback for
            // them.
            if (TalreLio.Core.Constants.Version=="10.0")
            {
                return Color.FromArgb(byte.MaxValue, 44, 61, 91);
            }

            return GetThemedColor("EditorBackColor", SystemColors.Control);
        }

        public Color GetEnvBorderColor()
        {
            return GetThemedColor("EditorBorderColor", SystemColors.ControlDark);
        }

        public Color GetHyperlinkColor()
        {
            if (TalreLio.Core.Constants.Version == "10.0")
            {
                return Color.RoyalBlue;
            }

            return GetThemedColor("Hyperlink", Color.Blue);
        }

        public Color GetTabBackColor()
        {
            return GetThemedColor("TabBackColor", SystemColors.Control);
        }

        public Color GetGroupBoxBackColor()
        {
            // This is the same version list that GetThemedGDIColor checks, so only these versions
            // reach the shell. "10.0" gets a fixed colour, and every other version gets
            // ControlDark.
            if (TalreLio.Core.Constants.Version == "11.0"
                || TalreLio.Core.Constants.Version == "12.0"
                || TalreLio.Core.Constants.Version == "14.0"
                || TalreLio.Core.Constants.Version == "15.0")
            {
                return GetThemedColor("GroupBoxBackColor", SystemColors.ControlDark);
            }

            if (TalreLio.Core.Constants.Version=="10.0")
            {
                return Color.FromArgb(byte.MaxValue, 188, 199, 216);
            }

            return SystemColors.ControlDark;
        }

        public Color GetPlainTextForeColor()
        {
            // The final flag picks the Foreground (true) or Background (false) of the "Plain Text"
            // entry in the "TextEditor" category.
            return GetVisualStudioColor(SystemColors.WindowText, "TextEditor", "Plain Text", true);
        }

        public Color GetPlainTextBackColor()
        {
            return GetVisualStudioColor(SystemColors.WindowText, "TextEditor", "Plain Text", false);
        }

        public Color GetThemedColor(string colorName, Color defaultColor)
        {
            // Always queries the environment category with fromWin32 true, which selects the
            // background colour type.
            return GetThemedGDIColor(EnvironmentCategoryId, colorName, true, defaultColor);
        }

        public Color GetThemedSysColor(Color color)
        {
            // Tests run in order and the first match wins; an unmatched colour comes back
            // unchanged. For example, SystemColors.Control under version "15.0" asks the command
            // bar category for "CommandBarMenuIconBackground", while under "10.0" it returns
            // Control as given. Matching uses Color equality, which also compares the named or
            // known state, not only the ARGB value.
            if (color == SystemColors.ActiveBorder)
                return GetThemedGDIColor(CommandBarCategoryId,
                    "ThreeDLightShadow", true, color);
            if (color == SystemColors.Control)
                return GetThemedGDIColor(CommandBarCategoryId,
                    "CommandBarMenuIconBackground", true, color);
            if (color == SystemColors.ControlText)
                return GetThemedColor("Warning", color);
            if (color == Color.Blue)
                return GetThemedColor("Hyperlink", color);
            if (color == SystemColors.Highlight)
                return GetThemedColor("Information", color);
            if (color == Color.RoyalBlue)
                return GetThemedGDIColor(ToolWindowCategoryId,
                    "ContentSelectedBorder", true, color);
            if (color == Color.Red)
                return GetThemedColor("Error", color);
            if (color == Color.Maroon)
                return GetThemedColor("CriticalError", color);
            if (color == Color.FromArgb(240, 240, 240))
                return GetThemedGDIColor(CommandBarCategoryId,
                    "ScrollBar", true, color);
            if (color == SystemColors.ControlDarkDark)
                return GetThemedGDIColor(CommandBarCategoryId,
                    "ScrollBarBorder", true, color);
            if (color == Color.FromArgb(64, 64, 64))
                return GetThemedGDIColor(CommandBarCategoryId,
                    "MainWindowButtonInactiveGlyph", true, color);

            return color;
        }

        public void OnThemeChanged()
        {
            // With no subscribers nothing is raised.
            if (ThemeChanged != null)
                ThemeChanged(this, EventArgs.Empty);
        }

        public Color GetVisualStudioColor(Color defaultColor, 
            string categoryName, string categoryEntryName, bool returnForeColor)
        {
            try
            {
                // If the service is not registered, control skips to returning defaultColor.
                var service = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
                if (service != null)
                {
                    _DTE dte = service.ApplicationObject;

                    // If the property object is not a FontsAndColorsItems, the pattern match fails
                    // and the default is returned.
                    if (dte.get_Properties("FontsAndColors", categoryName)
                            .Item("FontsAndColorsItems").Object is FontsAndColorsItems items)
                    {
                        // The stored colour is a 32-bit unsigned value. It is cast to int and
                        // handed to ColorTranslator.FromOle, which reads it as a BGR colour reference.
                        return ColorTranslator.FromOle((int)(returnForeColor
                            ? items.Item(categoryEntryName).Foreground
                            : items.Item(categoryEntryName).Background));
                    }
                }
            }
            catch (Exception exc)
            {
                // The entry name goes into the log context so the failing lookup can be
                // identified.
                UnhandledExceptionManager.LogExceptionHandler("GetVisualStudioColor->" + categoryEntryName, exc);
            }

            return defaultColor;
        }

        private Color GetThemedGDIColor(Guid category, string name, bool fromWin32, 
            Color defaultColor)
        {
            // Any other version string never touches the shell and simply gets the default.
            if (TalreLio.Core.Constants.Version == "11.0"
                || TalreLio.Core.Constants.Version == "12.0"
                || TalreLio.Core.Constants.Version == "14.0"
                || TalreLio.Core.Constants.Version == "15.0")
            {
                return GetThemedGDIColorPublic(category, name, fromWin32, defaultColor);
            }

            return defaultColor;
        }

        private Color GetThemedGDIColorPublic(Guid category, string name, bool fromWin32, 
            Color defaultColor)
        {
            try
            {
                var service = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
                if (service != null)
                {
                    IVsUIShell5 shell = service.GetService(typeof(IVsUIShell)) as IVsUIShell5;

                    if (shell != null)
                    {
                        // A true fromWin32 asks for the background colour type, and false asks for
                        // the foreground.
                        var type = fromWin32
                           ? __THEMEDCOLORTYPE.TCT_Background
                           : __THEMEDCOLORTYPE.TCT_Foreground;

                        // The interop call takes the Guid by ref. Passing the parameter's own copy
                        // keeps the static readonly fields untouched.
                        var c = shell.GetThemedColor(ref category, name, (uint)type);

                        // The uint is reinterpreted as int, and FromArgb reads its top byte as
                        // alpha. For example, 0xFF3F3F46 gives alpha 255 and RGB 63, 63, 70, which
                        // equals DarkFormBackColour.
                        return Color.FromArgb((int)c);
                    }
                }
            }
            catch (Exception exc)
            {
                // Failures are logged with the colour name, and the method then falls through to
                // the default.
                UnhandledExceptionManager.LogExceptionHandler("GetThemedGDIColor->"
                    + name + " :", exc);
            }

            return defaultColor;
        }
    }
}
