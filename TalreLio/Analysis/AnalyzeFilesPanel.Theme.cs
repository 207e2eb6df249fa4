/*
 * Applies the current environment theme's colors and tab styles to the panel, to its two tab
 * controls, mainTabs and secondaryTabs, and to the panels inside them. ApplyTheme reads its colors
 * from the ThemeService it gets from ServiceManager. It then picks one of three styling branches
 * by comparing the string Constants.Version. After that it colors each tab, each child control of
 * both tab controls, the optional presenter panels and footer, and finally the workspace and
 * splitter. The per-tab loops repeat the same version test, so any new version string has to be
 * added in all three places to stay consistent.
 */
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.UltraWinTabControl;
using Infragistics.Win.UltraWinTabs;
using TalreLio.Core;
using TalreLio.Core.Services;
using TalreLio.Core.Workspace.Controls;

namespace Analysis
{
    internal sealed partial class AnalyzeFilesPanel : UserControl
    {
        /// <summary>
        /// Sets control-level appearances first and per-tab appearances afterwards. The per-tab
        /// loops in the 11.0 to 15.0 case copy mainTabs.SelectedTabAppearance.ForeColor and
        /// secondaryTabs.SelectedTabAppearance.ForeColor, so they read values that the version
        /// branch must already have set. Call it after the tab controls and their tabs exist,
        /// because workspace and splitter are used without null checks.
        /// </summary>
        private void ApplyTheme()
        {
            // The explicit cast throws if the registered service is not a ThemeService, and env is
            // used with no null check, so a ThemeService has to be registered before the panel is
            // themed.
            var env = (ThemeService)ServiceManager.Services.GetService(typeof(ThemeService));

            // Note the casing: the local backColor is the plain-text background, while BackColor
            // is the panel's own property. Several lines below use one or the other on purpose,
            // and swapping them changes which color a tab caption or child control gets.
            Color backColor = env.GetPlainTextBackColor();
            Color foreColor = env.GetPlainTextForeColor();

            BackColor = env.GetEnvBackColor();
            mainTabs.SelectedTabAppearance.ForeColor = foreColor;
            // Provides a baseline selected-tab color for all versions. The 10.0 branch and the
            // 11.0 to 15.0 branch both replace SelectedTabAppearance.BackColor later, so this
            // value survives only in the fallback branch.
            mainTabs.SelectedTabAppearance.BackColor = BackColor;

            // adjust control colors for VS2010
            if (Constants.Version == "10.0")
            {
                // main background
                BackColor = Color.FromArgb(71, 91, 126);

                mainTabs.InterTabSpacing = new DefaultableInteger(1);
                mainTabs.SpaceBeforeTabs = new DefaultableInteger(0);
                // Swaps in a NullDrawFilter, replacing any draw filter already attached to
                // mainTabs.
                mainTabs.DrawFilter = new NullDrawFilter();

                // hot tracked tab
                mainTabs.HotTrack = DefaultableBoolean.True;
                mainTabs.HotTrackAppearance.ForeColor = backColor;
                mainTabs.HotTrackAppearance.BackColor = Color.FromArgb(104, 113, 118);
                mainTabs.HotTrackAppearance.BackColor2 = Color.FromArgb(104, 113, 118);
                mainTabs.HotTrackAppearance.BackGradientStyle = GradientStyle.None;
                // UseAlphaLevel makes the hot-track background honor the appearance's alpha level
                // setting instead of ignoring it.
                mainTabs.HotTrackAppearance.BackColorAlpha = Alpha.UseAlphaLevel;

                // control main style properties
                mainTabs.Style = UltraTabControlStyle.Office2007Ribbon;
                mainTabs.ViewStyle = ViewStyle.Default;
                mainTabs.ShowButtonSeparators = false;
                mainTabs.TabLayoutStyle = TabLayoutStyle.SingleRowFixed;

                mainTabs.Appearance.BackColorAlpha = Alpha.UseAlphaLevel;
                mainTabs.SelectedTabAppearance.BackColorAlpha = Alpha.UseAlphaLevel;
                mainTabs.ActiveTabAppearance.BackColorAlpha = Alpha.UseAlphaLevel;

                // active selected tab
                mainTabs.ActiveTabAppearance.BackColor = mainTabs.SelectedTabAppearance.BackColor = Color.FromArgb(255, 252, 242);
                mainTabs.ActiveTabAppearance.BackColor2 = mainTabs.SelectedTabAppearance.BackColor2 = Color.FromArgb(255, 232, 166);
                // With a vertical gradient, BackColor is drawn at the top and BackColor2 at the
                // bottom of the active or selected tab.
                mainTabs.ActiveTabAppearance.BackGradientStyle = mainTabs.SelectedTabAppearance.BackGradientStyle = GradientStyle.Vertical;

                // tab buttons
                mainTabs.TabButtonStyle = UIElementButtonStyle.FlatBorderless;
                mainTabs.ScrollButtonAppearance.BackColor = BackColor;
                mainTabs.ClientAreaAppearance.BackColor = BackColor;

                mainTabs.Appearance.ForeColor = backColor;
                // Selected and active captions switch back to the plain-text foreground, while
                // unselected captions keep the plain-text background color set on the line above.
                mainTabs.ActiveTabAppearance.ForeColor = mainTabs.SelectedTabAppearance.ForeColor = foreColor;
                mainTabs.ActiveTabAppearance.FontData.Bold = mainTabs.SelectedTabAppearance.FontData.Bold = DefaultableBoolean.False;

                // secondaryTabs gets the same styling as mainTabs, with three differences:
                // InterTabSpacing is 0 instead of 1, and HotTrackAppearance gets neither a
                // BackColor2 nor a gradient or alpha setting.
                secondaryTabs.InterTabSpacing = new DefaultableInteger(0);
                secondaryTabs.SpaceBeforeTabs = new DefaultableInteger(0);
                secondaryTabs.DrawFilter = new NullDrawFilter();
                secondaryTabs.SpaceBeforeTabs = new DefaultableInteger(0);

                // hot tracked tab
                secondaryTabs.HotTrack = DefaultableBoolean.True;
                secondaryTabs.HotTrackAppearance.ForeColor = backColor;
                secondaryTabs.HotTrackAppearance.BackColor = Color.FromArgb(104, 113, 118);

                // control main style properties
                secondaryTabs.Style = UltraTabControlStyle.Office2007Ribbon;
                secondaryTabs.ViewStyle = ViewStyle.Default;
                secondaryTabs.ShowButtonSeparators = false;
                secondaryTabs.TabLayoutStyle = TabLayoutStyle.SingleRowFixed;

                secondaryTabs.Appearance.BackColorAlpha = Alpha.UseAlphaLevel;
                secondaryTabs.SelectedTabAppearance.BackColorAlpha = Alpha.UseAlphaLevel;
                secondaryTabs.ActiveTabAppearance.BackColorAlpha = Alpha.UseAlphaLevel;

                // active selected tab
                secondaryTabs.ActiveTabAppearance.BackColor = secondaryTabs.SelectedTabAppearance.BackColor = Color.FromArgb(255, 252, 242);
                secondaryTabs.ActiveTabAppearance.BackColor2 = secondaryTabs.SelectedTabAppearance.BackColor2 = Color.FromArgb(255, 232, 166);
                secondaryTabs.ActiveTabAppearance.BackGradientStyle = secondaryTabs.SelectedTabAppearance.BackGradientStyle = GradientStyle.Vertical;

                // tab buttons
                secondaryTabs.TabButtonStyle = UIElementButtonStyle.FlatBorderless;
                secondaryTabs.ScrollButtonAppearance.BackColor = BackColor;
                secondaryTabs.ClientAreaAppearance.BackColor = BackColor;

                secondaryTabs.Appearance.ForeColor = backColor;
                secondaryTabs.ActiveTabAppearance.ForeColor = secondaryTabs.SelectedTabAppearance.ForeColor = foreColor;
                secondaryTabs.ActiveTabAppearance.FontData.Bold = secondaryTabs.SelectedTabAppearance.FontData.Bold = DefaultableBoolean.False;
            }
            else if (Constants.Version == "11.0" ||
                     Constants.Version == "12.0" ||
                     Constants.Version == "14.0" ||
                     Constants.Version == "15.0")
            {
                // control main style properties
                mainTabs.InterTabSpacing = new DefaultableInteger(0);
                mainTabs.ViewStyle = ViewStyle.Default;
                mainTabs.ShowButtonSeparators = false;
                mainTabs.TabLayoutStyle = TabLayoutStyle.SingleRowFixed;
                mainTabs.TabButtonStyle = UIElementButtonStyle.FlatBorderless;
                mainTabs.SpaceBeforeTabs = new DefaultableInteger(0);

                // hot tracked tab
                mainTabs.HotTrack = DefaultableBoolean.True;
                mainTabs.HotTrackAppearance.ForeColor = Color.White;
                mainTabs.HotTrackAppearance.BackColor = Color.FromArgb(28, 151, 234);
                mainTabs.HotTrackAppearance.BackColor2 = Color.FromArgb(28, 151, 234);
                mainTabs.HotTrackAppearance.BackGradientStyle = GradientStyle.None;

                mainTabs.Style = UltraTabControlStyle.PropertyPageFlat;

                mainTabs.Appearance.BackColorAlpha = Alpha.UseAlphaLevel;
                mainTabs.Appearance.ForeColor = foreColor;
                mainTabs.Appearance.BackColor = BackColor;
                mainTabs.DrawFilter = new NullDrawFilter();

                // active selected tab
                mainTabs.SelectedTabAppearance.BackColorAlpha = mainTabs.ActiveTabAppearance.BackColorAlpha = Alpha.UseAlphaLevel;
                mainTabs.ActiveTabAppearance.ForeColor = mainTabs.SelectedTabAppearance.ForeColor = env.GetThemedColor("ActiveTabForeColor", Color.White);
                mainTabs.ActiveTabAppearance.BackColor = mainTabs.SelectedTabAppearance.BackColor = Color.FromArgb(0, 122, 204);
                mainTabs.ActiveTabAppearance.FontData.Bold = mainTabs.SelectedTabAppearance.FontData.Bold = DefaultableBoolean.False;

                mainTabs.ScrollButtonAppearance.BackColor = BackColor;
                // The client area beneath the tabs takes the themed "TabClientAreaBackColor",
                // passing SystemColors.Window as the second argument.
                mainTabs.ClientAreaAppearance.BackColor = env.GetThemedColor("TabClientAreaBackColor", SystemColors.Window);

                secondaryTabs.InterTabSpacing = new DefaultableInteger(0);
                secondaryTabs.SpaceBeforeTabs = new DefaultableInteger(0);
                secondaryTabs.DrawFilter = new NullDrawFilter();
                secondaryTabs.SpaceBeforeTabs = new DefaultableInteger(0);

                // hot tracked tab
                secondaryTabs.HotTrack = DefaultableBoolean.True;
                secondaryTabs.HotTrackAppearance.ForeColor = Color.White;
                secondaryTabs.HotTrackAppearance.BackColor = Color.FromArgb(28, 151, 234);

                // control main style properties
                secondaryTabs.Style = UltraTabControlStyle.PropertyPageFlat;
                secondaryTabs.ViewStyle = ViewStyle.Default;
                secondaryTabs.ShowButtonSeparators = false;
                secondaryTabs.TabLayoutStyle = TabLayoutStyle.SingleRowFixed;

                secondaryTabs.Appearance.BackColorAlpha = Alpha.UseAlphaLevel;
                secondaryTabs.SelectedTabAppearance.BackColorAlpha = Alpha.UseAlphaLevel;
                secondaryTabs.ActiveTabAppearance.BackColorAlpha = Alpha.UseAlphaLevel;

                // active selected tab
                secondaryTabs.ActiveTabAppearance.BackColor = secondaryTabs.SelectedTabAppearance.BackColor = Color.FromArgb(0, 122, 204);

                // tab buttons
                secondaryTabs.TabButtonStyle = UIElementButtonStyle.FlatBorderless;
                secondaryTabs.ScrollButtonAppearance.BackColor = env.GetGridHeadingBackColor();
                secondaryTabs.ClientAreaAppearance.BackColor = env.GetThemedColor("TabClientAreaBackColor", SystemColors.Window);

                secondaryTabs.Appearance.ForeColor = foreColor;
                secondaryTabs.ActiveTabAppearance.ForeColor = secondaryTabs.SelectedTabAppearance.ForeColor = env.GetThemedColor("ActiveTabForeColor", Color.White);
                secondaryTabs.ActiveTabAppearance.FontData.Bold = secondaryTabs.SelectedTabAppearance.FontData.Bold = DefaultableBoolean.False;
            }
            else
            {
                // The fallback branch takes every color from the ThemeService or the locals, with
                // no fixed literals, and only sets colors. Style, layout and hot-track settings
                // keep whatever values they already had.
                mainTabs.Appearance.ForeColor = foreColor;
                mainTabs.Appearance.BorderColor = env.GetEnvBorderColor();
                mainTabs.Appearance.BorderColor3DBase = env.GetEnvBorderColor();

                mainTabs.ActiveTabAppearance.ForeColor = foreColor;
                mainTabs.ActiveTabAppearance.BackColor = BackColor;
                mainTabs.ActiveTabAppearance.BorderColor = env.GetEnvBorderColor();
                mainTabs.ActiveTabAppearance.BorderColor3DBase = env.GetEnvBorderColor();

                mainTabs.Appearance.ForeColor = foreColor;
                mainTabs.Appearance.BackColor = BackColor;
                mainTabs.Appearance.BorderColor = env.GetEnvBorderColor();
                mainTabs.Appearance.BorderColor3DBase = env.GetEnvBorderColor();

                mainTabs.ScrollButtonAppearance.BackColor = BackColor;
                mainTabs.ScrollButtonAppearance.ForeColor = foreColor;

                mainTabs.ClientAreaAppearance.BackColor = env.GetThemedColor("TabClientAreaBackColor", SystemColors.Window);
                // ClientAreaAppearance.BackColor2 is set to the plain-text background read again
                // from the service, the same value as the local backColor.
                mainTabs.ClientAreaAppearance.BackColor2 = env.GetPlainTextBackColor();
                mainTabs.ClientAreaAppearance.ForeColor = foreColor;
                mainTabs.ClientAreaAppearance.BorderColor = env.GetEnvBorderColor();
                mainTabs.ClientAreaAppearance.BorderColor3DBase = env.GetEnvBorderColor();

                // In the fallback branch, secondaryTabs gets no border colors on its client area,
                // only background and foreground colors.
                secondaryTabs.SelectedTabAppearance.BackColor = BackColor;
                secondaryTabs.SelectedTabAppearance.ForeColor = foreColor;

                secondaryTabs.ActiveTabAppearance.BackColor = BackColor;
                secondaryTabs.ActiveTabAppearance.ForeColor = foreColor;

                secondaryTabs.Appearance.ForeColor = foreColor;
                secondaryTabs.Appearance.BorderColor = env.GetEnvBorderColor();
                secondaryTabs.Appearance.BorderColor3DBase = env.GetEnvBorderColor();

                secondaryTabs.ScrollButtonAppearance.BackColor = BackColor;
                secondaryTabs.ScrollButtonAppearance.ForeColor = foreColor;

                secondaryTabs.ClientAreaAppearance.BackColor = BackColor;
                secondaryTabs.ClientAreaAppearance.ForeColor = foreColor;
            }

            foreach (UltraTab tab in mainTabs.Tabs)
            {
                if (Constants.Version == "11.0" ||
                    Constants.Version == "12.0" ||
                    Constants.Version == "14.0" ||
                    Constants.Version == "15.0")
                {
                    tab.Appearance.BackColor = BackColor;
                    tab.Appearance.ForeColor = foreColor;
                    tab.SelectedAppearance.ForeColor = mainTabs.SelectedTabAppearance.ForeColor;
                }
                else if (Constants.Version == "10.0")
                {
                    tab.Appearance.BackColor = BackColor;
                    tab.Appearance.ForeColor = backColor;
                    tab.SelectedAppearance.ForeColor = foreColor;
                }
                else
                {
                    // Here one environment tab color fills both gradient stops of both the normal
                    // and the selected appearance. As a result, selected and unselected tabs
                    // differ only where other appearances apply.
                    tab.Appearance.BackColor = tab.Appearance.BackColor2 = tab.SelectedAppearance.BackColor = tab.SelectedAppearance.BackColor2 = env.GetTabBackColor();
                    tab.Appearance.ForeColor = tab.SelectedAppearance.ForeColor = foreColor;
                    tab.Appearance.BorderColor = tab.SelectedAppearance.BorderColor = tab.Appearance.BorderColor3DBase = tab.SelectedAppearance.BorderColor3DBase = env.GetEnvBorderColor();
                }
            }

            // Every direct child control of mainTabs gets the plain-text colors, whatever the
            // version, which overrides anything the branches implied for the tab pages.
            foreach (Control ctl in mainTabs.Controls)
            {
                ctl.BackColor = backColor;
                ctl.ForeColor = foreColor;
            }

            foreach (UltraTab tab in secondaryTabs.Tabs)
            {
                if (Constants.Version == "11.0" ||
                    Constants.Version == "12.0" ||
                    Constants.Version == "14.0" ||
                    Constants.Version == "15.0")
                {
                    tab.Appearance.BackColor = env.GetGridHeadingBackColor();
                    tab.Appearance.ForeColor = foreColor;
                    tab.SelectedAppearance.ForeColor = secondaryTabs.SelectedTabAppearance.ForeColor;
                }
                else if (Constants.Version == "10.0")
                {
                    tab.Appearance.BackColor = BackColor;
                    tab.Appearance.ForeColor = backColor;
                    tab.SelectedAppearance.ForeColor = foreColor;
                }
                else
                {
                    tab.Appearance.BackColor = tab.Appearance.BackColor2 = tab.SelectedAppearance.BackColor = tab.SelectedAppearance.BackColor2 = env.GetTabBackColor();
                    tab.Appearance.ForeColor = tab.SelectedAppearance.ForeColor = foreColor;
                    tab.Appearance.BorderColor = tab.SelectedAppearance.BorderColor = tab.Appearance.BorderColor3DBase = tab.SelectedAppearance.BorderColor3DBase = env.GetEnvBorderColor();
                }
            }

            // As with mainTabs, each child control of secondaryTabs gets the plain-text background
            // and foreground, whatever the version.
            foreach (Control ctl in secondaryTabs.Controls)
            {
                ctl.BackColor = backColor;
                ctl.ForeColor = foreColor;
            }

            // The footer and the three presenters are checked for null before use and left
            // unthemed when absent. Each one that exists gets the group box background.
            if (footerPanel != null)
            {
                footerPanel.BackColor = env.GetGroupBoxBackColor();
            }

            if (pivotPresenter != null)
            {
                pivotPresenter.BackColor = env.GetGroupBoxBackColor();
            }

            if (metricsPresenter != null)
            {
                metricsPresenter.BackColor = env.GetGroupBoxBackColor();
            }

            if (statisticsPresenter != null)
            {
                statisticsPresenter.BackColor = env.GetGroupBoxBackColor();
            }

            // The workspace and splitter are themed last with the environment colors read fresh
            // from the service. They are not checked for null, so they must already be created
            // when ApplyTheme runs.
            workspace.BackColor = env.GetEnvBackColor();
            workspace.BorderColor = env.GetEnvBorderColor();
            splitter.BackColor = env.GetEnvBackColor();
        }
    }
}
