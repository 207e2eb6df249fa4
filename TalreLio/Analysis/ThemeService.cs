using System;
using System.Drawing;
using Microsoft.VisualStudio.Shell.Interop;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core;
using TalreLio.Core.Services;
using Constants = TalreLio.Core.Constants;

namespace Analysis
{
    internal sealed class ThemeService : AbstractService, IThemeService
    {
        private static readonly Color DarkBackColor = Color.FromArgb(255, 63, 63, 70);
        private static readonly Guid CommonColorsCategory = new Guid("5d71a374-b44c-47ee-8398-7be788c1ce67");
        private static readonly Guid EnvironmentColorsCategory = new Guid("624ed9c3-bdfd-41fa-96c3-7c824ea32e3d");
        private static readonly Guid StartPageColorsCategory = new Guid("c36c426e-31c9-4048-84cf-31c111d65ec0");

        #region Events

        public event EventHandler ThemeChanged;

        #endregion

        #region Public methods

        public string CurrentTheme
        {
            get
            {
                // Only an exact match with DarkBackColor counts as dark, so any other dark shade
                // reports "Light". Plain text is checked first and the button face is read only if
                // that fails. When the editor colour cannot be read, GetPlainTextBackColor returns
                // Color.Empty, which never matches, so the decision then rests on the button face
                // alone.
                if (GetPlainTextBackColor() == DarkBackColor ||
                    GetButtonFaceColor() == DarkBackColor)
                {
                    return "Dark";
                }

                return "Light";
            }
        }

        /// <summary>
        /// Gets the color to use for a button face (Default button face color is Control)
        /// </summary>
        /// <returns></returns>
        public Color GetButtonFaceColor()
        {
            return GetThemedColor("ButtonFace", SystemColors.Control);
        }

        /// <summary>
        /// Gets the button shadow color
        /// </summary>
        /// <returns></returns>
        public Color GetButtonShadowColor()
        {
            return GetThemedColor("ButtonShadow", SystemColors.ControlDark);
        }

        /// <summary>
        /// Gets the grid heading text color
        /// </summary>
        /// <returns></returns>
        public Color GetGridHeadingTextColor()
        {
            // The fallback is the editor's plain-text colour, which is itself Color.Empty when it
            // cannot be read.
            return GetThemedColor("GridHeadingText", GetPlainTextForeColor());
        }

        /// <summary>
        /// Gets the grid heading background color
        /// </summary>
        /// <returns></returns>
        public Color GetGridHeadingBackColor()
        {
            return GetThemedColor("GridHeadingBackground", SystemColors.Control);
        }

        /// <summary>
        /// Gets the color Visual Studio uses to draw the background of a top level tool window
        /// </summary>
        /// <returns></returns>
        public Color GetEnvBackColor()
        {
            // On "10.0" the themed lookup always returns its default, so a fixed colour is used
            // instead of SystemColors.Control.
            if (Constants.Version == "10.0")
            {
                //this color is what VS2010 uses for main window back color
                return Color.FromArgb(44, 61, 91);
            }

            return GetThemedColor("EditorBackColor", SystemColors.Control);
        }

        /// <summary>
        /// Gets the color Visual Studio uses to draw borders
        /// </summary>
        /// <returns></returns>
        public Color GetEnvBorderColor()
        {
            return GetThemedColor("EditorBorderColor", SystemColors.ControlDark);
        }

        /// <summary>
        /// Gets the Visual Studio color for hyperlinks
        /// </summary>
        /// <returns></returns>
        public Color GetHyperlinkColor()
        {
            if (Constants.Version == "10.0")
            {
                //this color is what VS2010 uses for hyperlinks
                return SystemColors.HotTrack;
            }

            return GetThemedColor("Hyperlink", Color.Blue);
        }

        /// <summary>
        /// Gets the color Visual Studio paints document tabs
        /// </summary>
        /// <returns></returns>
        public Color GetTabBackColor()
        {
            return GetThemedColor("TabBackColor", SystemColors.Control);
        }

        /// <summary>
        /// Gets the color VS2012/VS2013/VS2015 uses to paint groupbox backcolor
        /// </summary>
        /// <returns></returns>
        public Color GetGroupBoxBackColor()
        {
            // These versions support themed lookup. "10.0" gets a fixed colour, and any other
            // version gets ControlDark.
            if (Constants.Version == "11.0" || Constants.Version == "12.0" || Constants.Version == "14.0" || Constants.Version == "15.0")
            {
                return GetThemedColor("GroupBoxBackColor", SystemColors.ControlDark);
            }
            else if (Constants.Version == "10.0")
            {
                return Color.FromArgb(188, 199, 216);
            }

            return SystemColors.ControlDark;
        }

        /// <summary>
        /// Gets the color Visual Studio uses for plain text foreground
        /// </summary>
        public Color GetPlainTextForeColor()
        {
            // Color.Empty is returned when the editor colour cannot be read, and callers must
            // handle that.
            return GetVisualStudioColor(Color.Empty, "TextEditor", "Plain Text", true);
        }

        /// <summary>
        /// Gets the color Visual Studio uses for plain text background
        /// </summary>
        public Color GetPlainTextBackColor()
        {
            return GetVisualStudioColor(Color.Empty, "TextEditor", "Plain Text", false);
        }

        /// <summary>
        /// Gets the color Visual Studio uses for the specified color.
        /// </summary>
        /// <param name="colorName">The name of the color.</param>
        /// <param name="defaultColor">The color.</param>
        /// <returns></returns>
        public Color GetThemedColor(string colorName, Color defaultColor)
        {
            return GetVisualStudioThemedColor(CommonColorsCategory, colorName, true, defaultColor);
        }

        /// <summary>
        /// Gets the THEMEABLE system color specified by the color's value
        /// </summary>
        /// <param name="color">The color.</param>
        /// <returns></returns>
        public Color GetThemedSysColor(Color color)
        {
            // Color equality compares how a colour was made as well as its ARGB value. The
            // SystemColors branches therefore match only colours taken from those same
            // SystemColors members, not plain ARGB colours with equal values. The first match
            // wins, and any unmatched colour is returned unchanged.
            if (color == SystemColors.ControlLightLight)
            {
                return GetVisualStudioThemedColor(EnvironmentColorsCategory, "ThreeDLightShadow", true, color);
            }
            else if (color == SystemColors.Control)
            {
                return GetVisualStudioThemedColor(EnvironmentColorsCategory, "CommandBarMenuIconBackground", true, color);
            }
            else if (color == SystemColors.WindowText)
            {
                return GetThemedColor("Warning", color);
            }
            else if (color == Color.Blue)
            {
                return GetThemedColor("Hyperlink", color);                
            }
            else if (color == SystemColors.Highlight)
            {
                return GetThemedColor("Information", color);
            }
            else if (color == SystemColors.HotTrack)
            {
                return GetVisualStudioThemedColor(StartPageColorsCategory, "ContentSelectedBorder", true, color);
            }
            else if (color == SystemColors.ControlDarkDark)
            {
                return GetThemedColor("Error", color);
            }
            else if (color == Color.FromArgb(168, 40, 17))
            {
                return GetThemedColor("CriticalError", color);                
            }
            else if (color == Color.FromArgb(240, 240, 240))
            {
                return GetVisualStudioThemedColor(EnvironmentColorsCategory, "ScrollBar", true, color);
            }
            else if (color == Color.FromArgb(191, 191, 191))
            {
                return GetVisualStudioThemedColor(EnvironmentColorsCategory, "ScrollBarBorder", true, color);
            }
            else if (color == Color.FromArgb(64, 64, 64))
            {
                return GetVisualStudioThemedColor(EnvironmentColorsCategory, "MainWindowButtonInactiveGlyph", true, color);
            }

            // No theme key is known for this colour, so it is passed through as given.
            return color;
        }

        #endregion

        #region Private methods

        public void OnThemeChanged()
        {
            // With no subscribers this does nothing.
            if (ThemeChanged != null)
            {
                ThemeChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Gets the color Visual Studio uses for the specified fonts and colors item.
        /// </summary>
        /// <param name="defaultColor">The color returned when the item cannot be read.</param>
        /// <param name="category">The fonts and colors category.</param>
        /// <param name="itemName">The name of the item.</param>
        /// <param name="foreground">Whether to read the foreground color.</param>
        /// <returns></returns>
        public Color GetVisualStudioColor(Color defaultColor, string category, string itemName, bool foreground)
        {
            try
            {
                IAmbienceAddInService addInService = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
                if(addInService != null)
                {
                    // The category is a Fonts and Colors page such as "TextEditor". The item name
                    // must match a display item on that page, or Item throws and the default is
                    // returned.
                    var fontsAndColors = addInService.ApplicationObject.get_Properties("FontsAndColors", category);
                    var fontsAndColorsItems = fontsAndColors.Item("FontsAndColorsItems").Object as EnvDTE.FontsAndColorsItems;
                    if(fontsAndColorsItems != null)
                    {
                        // Foreground and Background are OLE colours (BGR order), hence FromOle.
                        // For example, 0x0000FF becomes red 255, green 0, blue 0.
                        return ColorTranslator.FromOle((int)(foreground 
                            ? fontsAndColorsItems.Item(itemName).Foreground 
                            : fontsAndColorsItems.Item(itemName).Background));
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are logged under the item name and fall through to the default.
                TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler("GetVisualStudioColor->" + itemName, ex);                
            }

            // The default is also returned when the add-in service or the items collection is
            // missing.
            return defaultColor;
        }

        private Color GetVisualStudioThemedColor(Guid category, string colorName, bool isBackgroundColor, Color defaultColor)
        {
            // Themed colours are read only for these shell versions. Every other version,
            // including "10.0", gets the caller's default. This list must stay in step with
            // GetGroupBoxBackColor.
            if (Constants.Version == "11.0" || Constants.Version == "12.0" || Constants.Version == "14.0" || Constants.Version == "15.0")
            {
                return GetVisualStudioThemedGdiColor(category, colorName, isBackgroundColor, defaultColor);
            }

            return defaultColor;
        }

        private Color GetVisualStudioThemedGdiColor(Guid category, string colorName, bool isBackgroundColor, Color defaultColor)
        {
            try
            {
                IPackageService package = (IPackageService)ServiceManager.Services.GetService(typeof(IPackageService));
                if(package != null)
                {
                    // IVsUIShell5 is requested through the IVsUIShell service. A shell that does
                    // not implement it yields null, and the default is used.
                    IVsUIShell5 uiShell = package.GetService(typeof(IVsUIShell)) as IVsUIShell5;
                    if(uiShell != null)
                    {
                        // isBackgroundColor is true in every call in this class, so only
                        // background slots are read.
                        __THEMEDCOLORTYPE colorType = (isBackgroundColor 
                            ? __THEMEDCOLORTYPE.TCT_Background 
                            : __THEMEDCOLORTYPE.TCT_Foreground);

                        uint color = uiShell.GetThemedColor(ref category, colorName, (uint)colorType);
                        // GetThemedColor returns a COLORREF, which is 0x00BBGGRR with red in
                        // the low byte. FromOle decodes that order; Color.FromArgb on the raw
                        // value would swap red and blue.
                        return ColorTranslator.FromOle((int)color);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged and the default is returned, so drawing code never sees an
                // exception from a colour lookup.
                TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler("GetThemedGDIColor->" + colorName + " :", ex);                
            }

            return defaultColor;
        }

        #endregion

    }
}
