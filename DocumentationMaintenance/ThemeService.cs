/*
 * Works out which colour theme the host IDE is using and supplies colours that fit it, falling
 * back to fixed defaults when a lookup fails. The nested resolver builds a theme id from the
 * shell's current-theme property, then looks for it in the user's registry and finally in the
 * saved settings file, and maps it to a display name. When no name is found, CurrentTheme falls
 * back to LightOrDarkTheme, which tests the editor and button colours for the dark grey. The
 * colour getters go either through the shell's themed-colour service (version 11 and later) or
 * through the automation model's Fonts and Colors items. RaiseThemeChangedIfChanged compares the
 * current name with the last one it raised to decide whether to fire ThemeChanged.
 */
namespace DocumentationMaintenance
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO;
    using System.Text.RegularExpressions;
    using EnvDTE;
    using Microsoft.VisualStudio.Shell.Interop;
    using TalreLio.CodeObjectModel.Reflection;
    using TalreLio.Core.ExceptionHandling;
    using TalreLio.Core.Services;
    using TalreLio.Core.Wrappers;
    using Constants = TalreLio.Core.Constants;

    internal class ThemeService : AbstractService, IThemeService
    {
        /// <summary>
        /// Static helpers that turn the shell, registry and settings-file data into a theme name;
        /// it keeps no per-instance state.
        /// </summary>
        private class ThemeResolver
        {
            /// <summary>
            /// Keys are lower-case GUID text with no braces, so callers must strip braces and
            /// lower-case an id before looking it up.
            /// </summary>
            private static readonly IDictionary<string, string> ThemeIdToThemeName;

            static ThemeResolver()
            {
                Dictionary<string, string> guidToThemeId =
                    new Dictionary<string, string>();

                guidToThemeId.Add("de3dbbcd-f642-433c-8353-8f1df4370aba", "Light");
                guidToThemeId.Add("1ded0138-47ce-435e-84ef-9ec1f439b749", "Dark");
                guidToThemeId.Add("a4d6a176-b948-4b29-8c66-53c97a1ed7d0", "Blue");
                guidToThemeId.Add(
                    "ce94d289-8481-498b-8ca9-9b6191a315b9",
                    "Blue (Extra Contrast)");

                guidToThemeId.Add(
                    "a5c004b4-2d4b-494e-bf01-45fc492522c7",
                    "High Contrast");

                guidToThemeId.Add(
                    "7bcb0df8-497b-4625-a516-85eb952736d4",
                    "Dark With Light Editor");

                guidToThemeId.Add("d016fd24-5710-4580-b430-d028ca98ba03", "Green");
                guidToThemeId.Add(
                    "6ef95f9a-b5ee-49c3-b218-76a232fddd6d",
                    "Light With Dark Editor");

                guidToThemeId.Add("6e300d1d-68b8-4ecc-96bc-17d5616fcf2a", "Purple");
                guidToThemeId.Add("8b9939b9-0421-4e81-82c6-cedec9711dd6", "Red");
                guidToThemeId.Add(
                    "0f51b80f-c0e3-40f4-8e25-7fb09b68033b",
                    "Solarized (Dark)");

                guidToThemeId.Add(
                    "4ddf4170-711c-4b6a-b3b6-fb417528aa12",
                    "Solarized (Light)");

                guidToThemeId.Add("38e3e606-7057-447d-9261-9712f3dc85d0", "Tan");

                ThemeIdToThemeName = guidToThemeId;
            }

            public ThemeResolver() { }

            internal static string GetCurrentTheme()
            {
                // Every call repeats the shell, registry and file lookups; nothing is cached
                // between calls.
                string themeId = GetThemeId();

                UnhandledExceptionManager.LogHandler(
                    "GetCurrentTheme themeId = \"" + themeId + "\"");

                string themeName;

                // The id is lower-cased because the keys are lower-case, while registry and file
                // values may use upper case.
                if (!String.IsNullOrEmpty(themeId)
                    && ThemeIdToThemeName
                    .TryGetValue(themeId.ToLower(), out themeName))
                {
                    return themeName;
                }

                // An unknown or missing id gives null, and CurrentTheme then falls back to
                // LightOrDarkTheme.
                return null;
            }

            private static string GetThemeId()
            {
                // Stays empty when any service or property along the way is missing, and the later
                // lookups then build their paths from the empty string.
                string vsVersion = string.Empty;

                var vsPackageService = (IPackageService)ServiceManager.Services
                .GetService(typeof(IPackageService));

                if (vsPackageService != null)
                {
                    var vsShellService = (IVsShell)vsPackageService.GetService(
                        typeof(IVsShell));

                    if (vsShellService != null)
                    {
                        const int vsCurrentThemePackage = -9002;
                        object value = null;

                        vsShellService.GetProperty(
                            vsCurrentThemePackage,
                            out value);

                        if (value != null)
                        {
                            vsVersion = (string)value;

                            if (!String.IsNullOrEmpty(vsVersion))
                            {
                                // Only a backslash after position zero counts; the text after the
                                // first one is kept. For example "a\15.0Exp" becomes "15.0Exp".
                                if (vsVersion.IndexOf('\\') > 0)
                                {
                                    vsVersion = vsVersion.Substring(
                                        vsVersion.IndexOf('\\') + 1);

                                    // The length check keeps a value that is only "exp" from being
                                    // cut to nothing; "15.0Exp" loses its suffix
                                    // case-insensitively and becomes "15.0".
                                    if (vsVersion.Length > 3)
                                    {
                                        if (vsVersion.EndsWith(
                                            "exp",
                                            StringComparison.CurrentCultureIgnoreCase))
                                        {
                                            vsVersion = vsVersion.Substring(
                                                0,
                                                vsVersion.Length - "exp".Length);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // The registry is read first; the settings file is read only when the registry
                // gives null or an empty string.
                string themeId = GetThemeIdFromWin32(vsVersion);

                if (String.IsNullOrEmpty(themeId))
                {
                    // This receives the version text as it was before the underscore trim done
                    // inside GetThemeIdFromWin32, because that trim changes only that method's
                    // copy.
                    themeId = GetThemeIdFromSettingsFile(vsVersion);
                    UnhandledExceptionManager.LogHandler(
                        "GetThemeId GetThemeIdFromSettingsFile = \"" + themeId);
                }

                return themeId;
            }

            private static string GetThemeIdFromSettingsFile(string vsVersion)
            {
                string themeId = null;

                // Builds the path under the local application data folder; an empty version yields
                // a path with an empty folder segment, which usually does not exist.
                string settingsFilePath = Path.Combine(
                    Path.Combine(
                        Environment.GetFolderPath(
                            Environment.SpecialFolder.LocalApplicationData),
                        string.Format(
                            "Microsoft\\VisualStudio\\{0}\\Settings",
                            vsVersion)),
                    "CurrentSettings.vssettings");

                if (File.Exists(settingsFilePath))
                {
                    string fileContent;

                    // The file content is read through a shared helper before the regex scan.
                    FileUtilityService.GetContentFromFile(
                        settingsFilePath,
                        out fileContent);

                    MatchCollection matches = ThemeService.ThemeIdRegex.Matches(fileContent);

                    // Only the first Theme element in the file is used; any later ones are
                    // ignored.
                    if (matches.Count > 0)
                    {
                        themeId = matches[0].Groups.Count > 0
                        ? matches[0].Groups["themeId"].Value
                        : null;

                        if (!String.IsNullOrEmpty(themeId))
                        {
                            // Braces are removed so the value matches the dictionary keys, which
                            // have none.
                            themeId = themeId.Replace("{", string.Empty).Replace("}", string.Empty);
                        }
                    }
                }

                return themeId;
            }

            private static string GetThemeIdFromWin32(string vsVersion)
            {
                if (!String.IsNullOrEmpty(vsVersion))
                {
                    // Cuts at the first underscore after position zero, so "15.0_1a2b" becomes
                    // "15.0".
                    if (vsVersion.IndexOf('_') > 0)
                    {
                        vsVersion = vsVersion.Substring(0, vsVersion.IndexOf('_'));
                    }
                }

                // For host versions 11.0 and 12.0 the value under General\CurrentTheme is returned
                // as stored, with no brace stripping and with no ApplicationPrivateSettings
                // fallback. A missing value gives an empty string, which sends GetThemeId on to
                // the settings file; a missing key gives null.
                if (Constants.Version == "11.0" || Constants.Version == "12.0")
                {
                    const string category = "General";
                    const string subKey = "CurrentTheme";

                    var key = String.Format(
                        "Software\\Microsoft\\VisualStudio\\{1}\\{0}",
                        category,
                        vsVersion);

                    using (var cKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(key))
                    {
                        return cKey != null ? (string)cKey.GetValue(subKey, String.Empty) : null;
                    }
                }

                // The newer value name is tried first and the older one only when the first gives
                // nothing.
                var themeId = GetThemeIdFromWin32(vsVersion, "ColorThemeNew");

                return !String.IsNullOrEmpty(themeId)
                    ? themeId
                    : GetThemeIdFromWin32(vsVersion, "ColorTheme");
            }

            private static string GetThemeIdFromWin32(string vsVersion, string internalKey)
            {
                var key = String.Format(
                    "Software\\Microsoft\\VisualStudio\\{0}\\ApplicationPrivateSettings\\Microsoft\\VisualStudio",
                    vsVersion);

                using (var cKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(key))
                {
                    if (cKey != null)
                    {
                        var themeSettingKeyValue = (string)cKey.GetValue(internalKey, String.Empty);

                        if (!String.IsNullOrEmpty(themeSettingKeyValue))
                        {
                            // The stored value is read as '*'-separated fields and the third field
                            // is taken as the id. For example "a*b*{id}" gives "id", while a value
                            // with fewer than three fields gives null.
                            var split = themeSettingKeyValue.Split('*');

                            if (split.Length > 2)
                            {
                                return split[2].Replace("{", string.Empty).Replace("}", string.Empty);
                            }
                        }
                    }
                }

                return null;
            }
        }

        #region Private Fields

        /// <summary>
        /// Captures everything between the quotes after Id= in the first Theme element, with case
        /// ignored on the tag and attribute names.
        /// </summary>
        private static readonly Regex ThemeIdRegex =
            new Regex(
                "<Theme\\s+Id=\"(?<themeId>[^\"]+)\"",
                RegexOptions.IgnoreCase | RegexOptions.Compiled);

        /// <summary>
        /// Opaque RGB(63, 63, 70); LightOrDarkTheme compares colours against this exact value.
        /// </summary>
        private static readonly Color DarkThemeColor =
            Color.FromArgb(255, 63, 63, 70);

        private static readonly Guid PackageColorsCategory =
            new Guid("75fb92f3-4295-427a-b70b-862aae80cd9e");

        private static readonly Guid EnvironmentColorsCategory =
            new Guid("624ed9c3-bdfd-41fa-96c3-7c824ea32e3d");

        private static readonly Guid ContentColorsCategory =
            new Guid("c36c426e-31c9-4048-84cf-31c111d65ec0");

        /// <summary>
        /// Name passed with the last ThemeChanged raise; null until the first raise.
        /// </summary>
        private string lastThemeName;

        #endregion

        #region Constructors

        public ThemeService() { }

        #endregion

        #region Public Properties

        public event EventHandler ThemeChanged;

        public string CurrentTheme
{
            get
            {
                var themeName = ThemeResolver.GetCurrentTheme();

                // Null or empty names both fall back, so the result is always "Dark", "Light" or a
                // mapped name.
                if (String.IsNullOrEmpty(themeName))
                {
                    themeName = LightOrDarkTheme;
                }

                return themeName;
            }
        }

        public string LightOrDarkTheme
        {
            get
            {
                // Needs an exact match on all four channels, so a colour one step away from (63,
                // 63, 70) counts as Light. Below version 11 the button colour is always White, so
                // only the editor colour can make the result Dark.
                if (GetPlainTextBackColor() == ThemeService.DarkThemeColor ||
                    GetButtonFaceColor() == DarkThemeColor)
                {
                    return "Dark";
                }

                return "Light";
            }
        }

        #endregion

        #region Public Methods

        public Color GetSpellingTooltipBackColor(Color defaultColor)
        {
            return GetThemedColor("SpellingTooltipBackColor", defaultColor);
        }

        public Color GetButtonFaceColor()
        {
            return GetThemedColor("ButtonFace", Color.White);
        }

        public Color GetButtonShadowColor()
        {
            return GetThemedColor("ButtonShadow", Color.Gray);
        }

        public Color GetGridHeadingTextColor()
        {
            // The fallback reads the editor foreground through automation on every call, even when
            // the themed lookup succeeds.
            return GetThemedColor("GridHeadingText", GetPlainTextForeColor());
        }

        public Color GetGridHeadingBackColor()
        {
            return GetThemedColor("GridHeadingBackground", Color.White);
        }

        public Color GetEnvBackColor()
        {
            // Version 10.0 gets a fixed blue-grey, because themed lookups return defaults before
            // version 11.
            if (Constants.Version == "10.0")
            {
                    return Color.FromArgb(44, 61, 91);
            }

            return GetThemedColor("EditorBackColor", Color.White);
        }

        public Color GetEnvBorderColor()
        {
            return GetThemedColor("EditorBorderColor", Color.Gray);
        }

        public Color GetHyperlinkColor()
        {
            if (Constants.Version == "10.0")
            {
                return Color.Blue;
            }

            return GetThemedColor("Hyperlink", Color.Blue);
        }

        public Color GetTabBackColor()
        {
            return GetThemedColor("TabBackColor", Color.White);
        }

        public Color GetGroupBoxBackColor()
        {
            // The version checks run in order: 11 and later are themed, 10.0 gets a fixed colour,
            // and anything else gets gray.
            if (Constants.VersionAsInt >= 11)
            {
                return GetThemedColor("GroupBoxBackColor", Color.Gray);
            }

            if (Constants.Version == "10.0")
            {
                return Color.FromArgb(188, 199, 216);
            }

            return Color.Gray;
        }

        public Color GetPlainTextForeColor()
        {
            // Reads the Plain Text item of the TextEditor Fonts and Colors category; true selects
            // the foreground.
            return GetVisualStudioColor(Color.Black, "TextEditor", "Plain Text", true);
        }

        public Color GetPlainTextBackColor()
        {
            return GetVisualStudioColor(Color.White, "TextEditor", "Plain Text", false);
        }

        public Color GetThemedColor(string colorName, Color defaultColor)
        {
            // Always asks the package colour category for the background value of the name, even
            // for text-like names such as Hyperlink.
            return GetThemedGdiColor(
                ThemeService.PackageColorsCategory, colorName, true, defaultColor);
        }

        public Color GetThemedSysColor(Color color)
        {
            // Color equality also compares known-colour identity, so only the named constants
            // match these branches. An unnamed colour with the same ARGB goes to the final return,
            // while the two FromArgb branches match only unnamed colours built from the same
            // values.
            if (color == SystemColors.ControlLight)
            {
                return GetThemedGdiColor(
                    ThemeService.EnvironmentColorsCategory, "ThreeDLightShadow", true, color);
            }

            if (color == Color.White)
            {
                return GetThemedGdiColor(
                    ThemeService.EnvironmentColorsCategory,
                    "CommandBarMenuIconBackground",
                    true,
                    color);
            }

            if (color == Color.Yellow)
            {
                return GetThemedColor("Warning", color);
            }

            if (color == Color.Blue)
            {
                return GetThemedColor("Hyperlink", color);
            }

            if (color == Color.CornflowerBlue)
            {
                return GetThemedColor("Information", color);
            }

            if (color == Color.OrangeRed)
            {
                return GetThemedGdiColor(
                    ThemeService.ContentColorsCategory,
                    "ContentSelectedBorder",
                    true,
                    color);
            }

            if (color == Color.Red)
            {
                return GetThemedColor("Error", color);
            }

            if (color == Color.DarkRed)
            {
                return GetThemedColor("CriticalError", color);
            }

            if (color == Color.FromArgb(240, 240, 240))
            {
                return GetThemedGdiColor(
                    ThemeService.EnvironmentColorsCategory, "ScrollBar", true, color);
            }

            if (color == Color.DarkOrange)
            {
                return GetThemedGdiColor(
                    ThemeService.EnvironmentColorsCategory,
                    "ScrollBarBorder",
                    true,
                    color);
            }

            if (color == Color.FromArgb(64, 64, 64))
            {
                return GetThemedGdiColor(
                    ThemeService.EnvironmentColorsCategory,
                    "MainWindowButtonInactiveGlyph",
                    true,
                    color);
            }

            // Any colour with no mapping is returned unchanged.
            return color;
        }

        public void RaiseThemeChangedIfChanged()
        {
            // With no subscribers nothing is computed and lastThemeName stays as it was.
            if (ThemeChanged != null)
            {
                string theme = CurrentTheme;

                // CurrentTheme is never empty, so after the first raise the event fires only
                // when the name differs ordinally.
                if (String.IsNullOrEmpty(lastThemeName) ||
                    !string.Equals(lastThemeName, theme))
                {
                    // Stored before raising, so a handler that calls this method again sees no
                    // change and does not raise a second time.
                    lastThemeName = theme;
ThemeChanged(this, EventArgs.Empty);
}
}
}
#endregion


/// <summary>
/// Any exception from the service lookup, the property access or the casts is logged with the item
/// name and turns into defaultColor.
/// </summary>
public Color GetVisualStudioColor(Color defaultColor, string category, string itemName, bool foreground)
{
    try
    {
        var vsService = (IAmbienceAddInService)ServiceManager.Services
                .GetService(typeof(IAmbienceAddInService));

        if (vsService != null)
        {
            // The Fonts and Colors properties come from the automation object provided by the
            // ambience service.
            _DTE dte = vsService.ApplicationObject;

            var fontsAndColors =
                            DTEWrapper.GetProperties(
                                                dte, "FontsAndColors", category).Item("FontsAndColorsItems").Value
                                                as FontsAndColorsItems;

            if (fontsAndColors != null)
            {
                // The item's Foreground or Background value is cast to int and read as an OLE
                // colour, with red in the low byte, and made opaque.
                return FromRedLowBytes(
                            foreground
                                ? (int)fontsAndColors.Item(itemName).Foreground
                                : (int)fontsAndColors.Item(itemName).Background,
                            255);
            }
        }
    }
    catch (Exception ex)
    {
        UnhandledExceptionManager.LogExceptionHandler(
            "GetVisualStudioColor->" + itemName,
            ex);
    }

    return defaultColor;
}

/// <summary>
/// Reads red from bits 0–7, green from 8–15 and blue from 16–23, while alpha is passed in. Masking
/// with 0xFF keeps each channel in 0–255 even when the value is negative.
/// </summary>
private static Color FromRedLowBytes(int value, int alpha)
{
    return Color.FromArgb(alpha, value & 0xFF, (value >> 8) & 0xFF, (value >> 16) & 0xFF);
}

/// <summary>
/// Below version 11 the shell is never asked and the default is returned unchanged.
/// </summary>
private Color GetThemedGdiColor(Guid category, string colorName, bool background, Color defaultColor)
{
    // Use themed colors only for VS2012 and later
    if (Constants.VersionAsInt >= 11)
    {
        return GetShellThemedColor(category, colorName, background, defaultColor);
    }

    return defaultColor;
}

        private Color GetShellThemedColor(Guid category, string colorName, bool background, Color defaultColor)
{
    try
    {
        var vsService = (IPackageService)ServiceManager.Services
            .GetService(typeof(IPackageService));

        if (vsService != null)
        {
            // The service is requested as IVsUIShell and then cast; when the cast fails, the
            // default is returned.
            var vsUiShell = vsService.GetService(
                typeof(IVsUIShell)) as IVsUIShell5;

            if (vsUiShell != null)
            {
                var themeColor = background 
                    ? __THEMEDCOLORTYPE.TCT_Background 
                    : __THEMEDCOLORTYPE.TCT_Foreground;
                int themed = (int)vsUiShell.GetThemedColor(
                    ref category,
                    colorName,
                    (uint)themeColor);
                // The themed value packs alpha in its top byte. For example 0xFF463F3F gives alpha
                // 255, red 63, green 63 and blue 70, which is the dark theme colour.
                return FromRedLowBytes(themed, (themed >> 24) & 0xFF);
            }
        }
    }
    catch (Exception ex)
    {
        // Failures are logged with the colour name and the default is returned rather than thrown.
        UnhandledExceptionManager.LogExceptionHandler(
            "GetThemedGDIColor->" + colorName + " :",
            ex);
    }

    return defaultColor;
}
}
}
