/*
 * Shows generated documentation HTML pages in an embedded WebBrowser and restyles each loaded page
 * so only one language's code sample and tab stand out. ShowDocument stamps the page file with a
 * marker comment, remembers the current scroll offset and the requested language, then navigates.
 * WebBrowser_DocumentCompleted later picks a language from the URL fragment or that stored value,
 * rewrites element styles, and restores the saved scroll offset. Clicking any page link arms
 * PreviewEnabled, so the next navigation is cancelled and a teaser is shown instead.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
namespace DocComments
{
    internal class PreviewCommentPanel : UserControl
    {
        /// <summary>
        /// Language applied when the loaded URL carries no recognised fragment; set by ShowDocument
        /// just before navigating.
        /// </summary>
        private ProjectLanguage previewLanguage;
        /// <summary>
        /// Set by a link click and cleared by the next Navigating event, which it causes to be
        /// cancelled.
        /// </summary>
        private bool PreviewEnabled;
        /// <summary>
        /// Vertical scroll offset saved from the previous page so a reloaded preview keeps its
        /// position; zero means no restore.
        /// </summary>
        private int scrollPos;
        private IContainer components;
        private WebBrowser webBrowser;

        /// <summary>
        /// Written into each shown file once; the LastIndexOf check in ShowDocument keeps it from
        /// being added twice.
        /// </summary>
        private const string safetyComment = "<!-- saved from url=(0014)about:internet -->";

        public PreviewCommentPanel()
        {
            InitializeComponent();

            // Both handlers are attached after InitializeComponent because webBrowser does not
            // exist until then.
            this.webBrowser.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(WebBrowser_DocumentCompleted);
            this.webBrowser.Navigating += new WebBrowserNavigatingEventHandler(WebBrowser_Navigating);
        }

        private void WebBrowser_Navigating(object sender, WebBrowserNavigatingEventArgs e)
        {
            if (this.PreviewEnabled)
            {
                // Cancelling here keeps the current page, so link targets inside the preview are
                // never opened.
                e.Cancel = true;
                this.PreviewEnabled = false;

                var manager = (NotificationService)
                    ServiceManager.Services.GetService(typeof(NotificationService));
                manager.ShowProTeaser();
            }
        }

        private void browserWindow_Clicked(object sender, EventArgs e)
        {
            this.PreviewEnabled = true;
        }

        private void WebBrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            var browser = (WebBrowser)sender;
            // DocumentCompleted can fire once per frame, so only the event for the top-level
            // document is handled.
            if (e.Url.AbsolutePath != browser.Url.AbsolutePath)
                return;

            HtmlDocument document = browser.Document;

            foreach (HtmlElement item in document.Links)
            {
                // Every link gets the handler that arms PreviewEnabled, so the next navigation is
                // the one that is blocked.
                item.AttachEventHandler("onclick", this.browserWindow_Clicked);
            }
            HtmlElement csharp = document.GetElementById("CSharpCodeId");
            HtmlElement csharpTab = document.GetElementById("CSharpTabId");
            HtmlElement vb = document.GetElementById("VisualBasicCodeId");
            HtmlElement vbTab = document.GetElementById("VisualBasicTabId");
            HtmlElement  managedCplusplus =
                document.GetElementById("ManagedCPlusPlusCodeId");
            HtmlElement managedCplusplusTab =
                document.GetElementById("ManagedCPlusPlusTabId");
            // Pages lacking any of the six tab or code elements are left unstyled and unscrolled.
            if (csharp == null || csharpTab == null || vb == null || vbTab == null || managedCplusplus == null
                || managedCplusplusTab == null)
            {
                return;
            }

            ProjectLanguage pl = this.previewLanguage;

            // A fragment such as "#VisualBasic" overrides previewLanguage; an unrecognised
            // fragment keeps the stored language.
            if (e.Url.Fragment != null && e.Url.Fragment.Length > 0)
            {
                switch (e.Url.Fragment)
                {
                    case "#CSharp":
                        pl = ProjectLanguage.CSharp;
                        break;
                    case "#VisualBasic":
                        pl = ProjectLanguage.VisualBasic;
                        break;
                    case "#ManagedCPlusPlus":
                        pl = ProjectLanguage.CPlusPlus;
                        break;
                }
            }

            // For the chosen language, its code block is shown and its tab drawn white, while the
            // other two are hidden and shaded; any other ProjectLanguage value leaves styles
            // unchanged.
            switch (pl)
            {
                case ProjectLanguage.CSharp:
                    csharp.Style = "display:block";
                    vb.Style = "display:none";
                    managedCplusplus.Style = "display:none";
                    csharpTab.Style = "background:white;border-bottom-color:White";
                    vbTab.Style = "background:#dfedfe;border-top:solid 1px #bbb;border-bottom:solid 2px #d0d2d2";
                    managedCplusplusTab.Style = "background:#dfedfe;border-top:solid 1px #bbb;border-bottom:solid 2px #d0d2d2";
                    break;
                case ProjectLanguage.VisualBasic:
                    csharp.Style = "display:none";
                    vb.Style = "display:block";
                    managedCplusplus.Style = "display:none";
                    csharpTab.Style = "background:#dfedfe;border-top:solid 1px #bbb;border-bottom:solid 2px #d0d2d2";
                    vbTab.Style = "background:white;border-bottom-color:White";
                    managedCplusplusTab.Style = "background:#dfedfe;border-top:solid 1px #bbb;border-bottom:solid 2px #d0d2d2";
                    break;
                case ProjectLanguage.CPlusPlus:
                    csharp.Style = "display:none";
                    vb.Style = "display:none";
                    managedCplusplus.Style = "display:block";
                    csharpTab.Style = "background:#dfedfe;border-top:solid 1px #bbb;border-bottom:solid 2px #d0d2d2";
                    vbTab.Style = "background:#dfedfe;border-top:solid 1px #bbb;border-bottom:solid 2px #d0d2d2";
                    managedCplusplusTab.Style = "background:white;border-bottom-color:White";
                    break;
            }

            try
            {
                if (this.scrollPos > 0)
                {
                    var target = this.webBrowser.Document;
                    if (target != null && target.Window != null)
                    {
                        // Restores the offset captured by ShowDocument from the page shown before
                        // this navigation.
                        target.Window.ScrollTo(0, this.scrollPos);
                    }
                }
            }
            catch(Exception ex)
            {
                // A failed scroll is only logged, so the preview still appears at the top.
                UnhandledExceptionManager.LogExceptionHandler("PreviewCommentPanel->WebBrowser_DocumentCompleted: ", ex);
            }
        }

        public void ShowDocument(ProjectLanguage language,string file)
        {
            string text = File.ReadAllText(file);
            // The file on disk is modified only when the marker is absent.
            if (text.LastIndexOf(safetyComment) < 0)
            {
                // The marker goes after the last "[]>"; for "<!DOCTYPE html []><html>" that is
                // found at 15, so the insert position is 18, just before "<html>". Without it the
                // marker is prepended.
                int index = text.LastIndexOf("[]>");
                if (index < 0)
                {
                    text = text.Insert(0, safetyComment + Environment.NewLine);
                }
                else
                {
                    text = text.Insert(index + "[]>".Length, Environment.NewLine + safetyComment);
                }
                File.WriteAllText(file, text);
            }

            try
            {
                var doc = this.webBrowser.Document;
                if (doc != null)
                {
                    // Reads ScrollTop of the first HTML element; if none exists the indexer throws
                    // and the old scrollPos is kept, with the error logged below.
                    this.scrollPos = doc.GetElementsByTagName("HTML")[0].ScrollTop;
                }
            }
            catch (Exception ex)
            {
                UnhandledExceptionManager.LogExceptionHandler("PreviewCommentPanel->Navigate: ", ex);
            }

            // Stored before Navigate so WebBrowser_DocumentCompleted sees the new language.
            this.previewLanguage = language;
            this.webBrowser.Navigate("file:///" + file, false);
        }

        protected override void Dispose(bool disposing)
        {
            // components is disposed only on an explicit Dispose and only if the designer created
            // it.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.webBrowser = new WebBrowser();
            this.webBrowser.SuspendLayout();
            this.SuspendLayout();
            //
            // webBrowser
            //
            this.webBrowser.Dock = DockStyle.Fill;
            this.webBrowser.IsWebBrowserContextMenuEnabled = false;
            this.webBrowser.Location = new Point(0, 0);
            this.webBrowser.MinimumSize = new Size(20, 20);
            this.webBrowser.Name = "webBrowser";
            this.webBrowser.Size = new Size(150, 150);
            this.webBrowser.TabIndex = 0;
            //
            // PreviewCommentPanel
            //
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.webBrowser);
            this.Name = "PreviewCommentPanel";
            this.webBrowser.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
