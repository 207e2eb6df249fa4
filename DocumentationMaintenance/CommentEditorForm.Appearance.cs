/*
 * Sets up how the comment editor form looks and formats text for it. It chooses which toolbar tag
 * buttons show for the hosted code item and adds button tools to both the toolbars manager and a
 * popup menu. ApplyTheme, called directly or through HandleThemeRequest, loads the TalreLio style
 * library, switches to the light or dark theme, copies role colors onto the panel and the toolbar
 * draw filter, and then sizes each tab through ApplyTabFont. Static helpers build an image file
 * dialog filter and wrap text in open and close markers, and CleanDocumentXml strips listed tags
 * from comment XML.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Web;
using System.Xml;

using Infragistics.Win;
using Infragistics.Win.AppStyling;
using Infragistics.Win.UltraWinTabControl;
using Infragistics.Win.UltraWinToolbars;

using TalreLio.Core;
using TalreLio.Core.Services;

using TalreLio.CodeObjectModel.Reflection;
using Infragistics.Win.AppStyling.Runtime;

namespace DocumentationMaintenance
{
    internal partial class CommentEditorForm : Form
    {
        /// <summary>
        /// Hides all six optional tag buttons, then shows some again through independent type
        /// checks, so an item matching several interfaces gets all their buttons; for example, an
        /// IMethod that is also an IMember shows Returns, Exception and Permission, while Parameter
        /// and TypeParameter are never shown here.
        /// </summary>
        private void ConfigureToolVisibility()
        {
            this.toolbarsManager.Tools["ParameterButtonTool"].SharedProps.Visible = false;
            this.toolbarsManager.Tools["TypeParameterButtonTool"].SharedProps.Visible = false;
            this.toolbarsManager.Tools["ValueButtonTool"].SharedProps.Visible = false;
            this.toolbarsManager.Tools["ReturnsButtonTool"].SharedProps.Visible = false;
            this.toolbarsManager.Tools["ExceptionButtonTool"].SharedProps.Visible = false;
            this.toolbarsManager.Tools["PermissionButtonTool"].SharedProps.Visible = false;

            // Property-like items document a value as well as a return, so both buttons are shown.
            if (this.HostItem is IPropertyBase)
            {
                this.toolbarsManager.Tools["ValueButtonTool"].SharedProps.Visible = true;
                this.toolbarsManager.Tools["ReturnsButtonTool"].SharedProps.Visible = true;

                if (this.HostItem is IProperty)
                {
                    this.toolbarsManager.Tools["ParameterButtonTool"].SharedProps.Visible = false;
                    this.toolbarsManager.Tools["TypeParameterButtonTool"].SharedProps.Visible = false;
                }
            }

            if (this.HostItem is IMethod)
            {
                this.toolbarsManager.Tools["ReturnsButtonTool"].SharedProps.Visible = true;
            }

            if (this.HostItem is IMember)
            {
                this.toolbarsManager.Tools["ExceptionButtonTool"].SharedProps.Visible = true;
                this.toolbarsManager.Tools["PermissionButtonTool"].SharedProps.Visible = true;
            }
        }

        /// <summary>
        /// The root tool goes into the toolbars manager first, then a second ButtonTool with the
        /// same key is added to the menu, so the menu entry takes its caption and visibility from
        /// the root's SharedProps; only the root tool is returned.
        /// </summary>
        private ButtonTool AddButtonTool(string name, string caption, bool visible, PopupMenuTool ownerMenu)
        {
            ButtonTool tool = new ButtonTool(name);

            tool.SharedProps.Caption = caption;
            tool.SharedProps.Visible = visible;

            int index1 = this.toolbarsManager.Tools.Add(tool);

            ButtonTool trigger = new ButtonTool(name);
            int index2 = ownerMenu.Tools.Add(trigger);

            return tool;
        }

        /// <summary>
        /// Same two-step registration as AddButtonTool, using state buttons so the menu entry can
        /// show a checked state.
        /// </summary>
        private StateButtonTool AddStateButtonTool(string name, string caption, bool visible, PopupMenuTool ownerMenu)
        {
            StateButtonTool tool = new StateButtonTool(name);

            tool.SharedProps.Caption = caption;
            tool.SharedProps.Visible = visible;

            int index1 = this.toolbarsManager.Tools.Add(tool);

            StateButtonTool trigger = new StateButtonTool(name);
            int index2 = ownerMenu.Tools.Add(trigger);

            return tool;
        }

        /// <summary>
        /// Event handler that reapplies the theme when a theme change is requested.
        /// </summary>
        private void HandleThemeRequest(object sender, EventArgs e)
        {
            this.ApplyTheme();
        }

        private void ApplyTheme()
        {
            // Below version 11 nothing is restyled and tab widths are left as they are.
            if (Constants.VersionAsInt >= 11)
            {
                ThemeService themeService = (ThemeService)
                    ServiceManager.Services.GetService(typeof(ThemeService));

                // Loads InstalledAppPath\Styles\TalreLio.isl under the name "TalreLio", which the
                // controls below refer to by StyleLibraryName.
                StyleManager.Load(
                    Path.Combine(
                        Path.Combine(
                            FileUtilityService.InstalledAppPath, "Styles"),
                        "TalreLio.isl"),
                    true,
                    "TalreLio");

                ApplicationStyleLibrary.SwitchToTheme("TalreLio", themeService.LightOrDarkTheme);

                this.tabControl.UseHotTracking = DefaultableBoolean.True;
                this.tabControl.UseOsThemes = DefaultableBoolean.True;

                this.tabControl.StyleLibraryName = "TalreLio";
                // The tab control paints through the HtmlConverter draw filter.
                this.tabControl.DrawFilter = HtmlConverter;

                this.toolbarsManager.StyleLibraryName = "TalreLio";

                // Any failure while reading the library is swallowed, leaving the default panel
                // color and draw filter, but tab widths are still recalculated afterwards.
                try
                {
                    ApplicationStyleLibrary library = new ApplicationStyleLibrary();
                    library.LoadFromStyleManager("TalreLio");
                    // Looks up the style set for the current light or dark theme; a null result
                    // means no colors are copied.
                    StyleSetSettings setSettings = library.StyleSets.GetStyleSetSettings(
                        themeService.LightOrDarkTheme, false);

                    if (setSettings != null)
                    {
                        try
                        {
                            // Each role is read in its own try block, so a failure on the panel
                            // color does not stop the button border color from being applied.
                            StyleSettings panelSettings = setSettings.RoleStyles.GetStyleInfo("ToolbarDockAreaTop", false);

                            if (panelSettings != null)
                            {
                                // The panel takes the normal-state back color of the top toolbar
                                // dock area, matching the strip next to it.
                                this.ButtonBarPanel.BackColor = panelSettings.States.
                                    GetState(RoleState.Normal, false).Appearance.BackColor;
                            }
                        }
                        catch (Exception)
                        {
                        }

                        try
                        {
                            StyleSettings buttonSetting = setSettings.RoleStyles.GetStyleInfo("ToolbarItemStateButton", false);

                            if (buttonSetting != null)
                            {
                                // The converter gets the hot-tracked border color before it is
                                // installed as the toolbars draw filter, and is installed only
                                // when this role exists.
                                XmlConverter.BorderColor = buttonSetting.States.
                                    GetState(RoleState.HotTracked, false).Appearance.BorderColor;

                                this.toolbarsManager.DrawFilter = XmlConverter;
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                catch (Exception)
                {
                }

                // Widths depend on the fonts now in effect, so every tab is resized after styling.
                foreach (UltraTab tabPage in this.tabControl.Tabs)
                {
                    this.ApplyTabFont(tabPage);
                }
            }
        }

        /// <summary>
        /// Measures the caption in Arial at the tab's point size and bold setting, in pixels, and
        /// sets a fixed width with padding; a caption measuring 40.3 pixels gives 41 + 12 + 14 =
        /// 67, or 82 when the tab can be closed.
        /// </summary>
        private void ApplyTabFont(UltraTab tab)
        {
            FontStyle fontStyle = tab.Appearance.FontData.Bold == DefaultableBoolean.True
                ? FontStyle.Bold
                : FontStyle.Regular;

            float fontSize = tab.Appearance.FontData.SizeInPoints;
            Font tabFont = new Font("Arial", fontSize, fontStyle, GraphicsUnit.Point);

            string tabCaption = tab.Text;
            bool closeable = tab.AllowClosing == DefaultableBoolean.True;

            Graphics tabgraphics = CreateGraphics();
            tabgraphics.PageUnit = GraphicsUnit.Pixel;

            SizeF size = tabgraphics.MeasureString(tabCaption, tabFont);

            int extraPixels = 12;
            if (closeable)
            {
                extraPixels += 15;
            }

            tab.FixedWidth = (int)Math.Ceiling(size.Width) + extraPixels + 14;
        }

        /// <summary>
        /// Produces a file dialog filter: an "All Images" entry listing every encoder extension
        /// joined by ";", one "description Files: (extensions)" entry per encoder, and "All
        /// Files|*.*"; Dictionary.Add throws if two encoders produce the same label.
        /// </summary>
        private static string BuildImageFileFilter()
        {
            StringBuilder pattern = new StringBuilder();
            string separator = "";

            ImageCodecInfo[] info = ImageCodecInfo.GetImageEncoders();
            Dictionary<string, string> temp = new Dictionary<string, string>();

            foreach (ImageCodecInfo codec in info)
            {
                StringBuilder temp1 = pattern.Append(separator);
                StringBuilder temp2 = pattern.Append(codec.FilenameExtension);
                separator = ";";

                temp.Add(string.Format("{0} Files: ({1})", codec.FormatDescription, codec.FilenameExtension),
                         codec.FilenameExtension);
            }

            StringBuilder filter = new StringBuilder();

            // The combined "All Images" entry is only written when at least one encoder was found.
            if (pattern.Length > 0)
            {
                StringBuilder temp3 = filter.AppendFormat("{0}|{1}", "All Images", pattern.ToString());
            }

            temp.Add("All Files", "*.*");

            foreach (KeyValuePair<string, string> current in temp)
            {
                StringBuilder temp3 = filter.AppendFormat("|{0}|{1}", current.Key, current.Value);
            }

            return filter.ToString();
        }

        /// <summary>
        /// Appends open, text and close, or nothing when text is null. With checkLength the text
        /// goes on its own lines only when text plus markers exceed lineLengh; otherwise whenever
        /// it is not blank. Example: "&lt;a&gt;", "&lt;/a&gt;", "hi", limit 80 gives 2+3+4=9, so
        /// "&lt;a&gt;hi&lt;/a&gt;" stays on one line.
        /// </summary>
        private static void AppendWrappedText(string open, string close, StringBuilder result, string text,
                                              bool checkLength, int lineLengh)
        {
            if (text != null)
            {
                bool isValid = true;

                if (checkLength)
                {
                    isValid = (text.Length + open.Length + close.Length) > lineLengh;
                }
                else
                {
                    if (text.Trim().Length == 0)
                    {
                        isValid = false;
                    }
                }

                StringBuilder temp1 = result.Append(open);

                if (isValid)
                {
                    // On its own line, the text follows a newline and FilterSeparator, the
                    // separator only when the text is non-empty.
                    StringBuilder temp2 = result.Append(Environment.NewLine);

                    if (text.Length > 0)
                    {
                        StringBuilder temp3 = result.Append(FilterSeparator);
                    }
                }

                StringBuilder temp4 = result.Append(text);

                if (isValid)
                {
                    StringBuilder temp5 = result.Append(Environment.NewLine);
                }

                StringBuilder temp6 = result.Append(close);
            }
        }

        /// <summary>
        /// Returns an empty string for null or empty input and for any text that fails to parse or
        /// process.
        /// </summary>
        private string CleanDocumentXml(string text)
        {
            string result = string.Empty;

            if (!string.IsNullOrEmpty(text))
            {
                try
                {
                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;

                    doc.PreserveWhitespace = true;
                    // The <doc> wrapper lets fragments with several top-level nodes parse, and the
                    // null resolver stops external resources from being fetched.
                    doc.LoadXml("<doc>" + text + "</doc>");

                    XmlNode currentNode;

                    foreach (string expression in DocTagNames)
                    {
                        // SelectSingleNode finds one match at a time, so each expression is
                        // repeated until none remain; removal goes through the root, so matches
                        // must be its direct children.
                        while ((currentNode = doc.DocumentElement.SelectSingleNode(expression)) != null)
                        {
                            XmlNode temp = doc.DocumentElement.RemoveChild(currentNode);
                        }
                    }

                    // Entities such as &amp; become plain characters, so the result is display
                    // text rather than escaped XML.
                    result = HttpUtility.HtmlDecode(doc.DocumentElement.InnerXml);

                    if (!string.IsNullOrEmpty(result))
                    {
                        // Removes three fixed marker strings wherever they appear.
                        result = result.Replace("{CC2D43FA-BBC4-448A-9D0B-7B57ADF2655C}", string.Empty);
                        result = result.Replace("{35A90EBF-F421-44A3-BE3A-47C72AFE47FE}", string.Empty);
                        result = result.Replace("{D255958A-8513-4226-94B9-080D98F904A1}", string.Empty);
                    }
                }
                catch (Exception)
                {
                }
            }

            return result;
        }

        /// <summary>
        /// Disposes the components container only on explicit disposal, then lets the base form
        /// release its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (Components != null)
                {
                    this.Components.Dispose();
                }
            }

            base.Dispose(disposing);
        }
    }
}
