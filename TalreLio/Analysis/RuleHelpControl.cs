/*
 * Shows the help text for one analysis rule in a user control: a top panel with the violation and
 * an embedded web browser whose page is built from an HTML pattern stored in resources. SetRule
 * stores the rule, UpdateDescription builds the violation and correct-usage texts and navigates
 * the embedded browser to about:blank, and OnDocumentComplete then writes the filled pattern into
 * that blank page in the current theme colors. Clicks on links that start with HelpUrl are caught
 * through the DWebBrowserEvents interface and passed to ShowHelpTopic. Depending on
 * Constants.Version, ShowHelpTopic opens a compiled help topic, launches the URL through the
 * shell, or loads it in a browser window supplied by the host. The nested NavigationEventSink
 * watches that host browser until one document completes. Around each navigation, the current
 * user's registry setting for the navigation sound is blanked and then restored from the shared
 * static savedNavigatingSound.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Resources;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Win32;
using mshtml;
using SHDocVw;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;
using TalreLio.Core.Utils.HelpExtractor;

namespace Analysis
{
	internal sealed class RuleHelpControl : UserControl, DWebBrowserEvents
	{
		// Fields
		private const string StyleCopUrl = "http://stylecop.com";
		/// <summary>
		/// Link target written into the generated page both as format argument {3} and after the
		/// learn-more text; BeforeNavigate matches this prefix to catch those clicks.
		/// </summary>
		private const string HelpUrl = "http://help.example/cir/help/";
		private const string NotAvailableHtml = "<p>Not available.</p>";
		/// <summary>
		/// Connection points and cookies for the embedded and external browsers; a cookie of -1
		/// means no sink is currently advised, and Unadvise is only called when the cookie differs
		/// from -1.
		/// </summary>
		private System.Runtime.InteropServices.ComTypes.IConnectionPoint browserConnectionPoint;
		private System.Runtime.InteropServices.ComTypes.IConnectionPoint externalConnectionPoint;
		private int browserCookie;
		private int externalCookie;
		private BorderlessWebBrowser webBrowser;
		private IntPtr browserHandle;
		private IRule rule;
		private string violationDescription;
		private string correctDescription;
		private string contentPattern;
		private ViolationDescriptionPanel topPanel;
		/// <summary>
		/// Static, so every instance shares one saved value; it is read before a navigation and
		/// written back afterwards.
		/// </summary>
		private static string savedNavigatingSound;
		private SHDocVw.WebBrowser externalBrowser;
		private NavigationEventSink eventSink;
		
		// Methods
		public RuleHelpControl() {
			// Both cookies must hold the -1 sentinel before any Advise so that Dispose and
			// DetachExternalBrowser can tell whether Unadvise is needed.
			this.browserCookie = -1;
			this.externalCookie = -1;
			this.InitializeComponent();
			System.Runtime.InteropServices.ComTypes.IConnectionPointContainer container = (System.Runtime.InteropServices.ComTypes.IConnectionPointContainer) this.webBrowser.GetOcx();
			Guid eventsGuid = typeof(DWebBrowserEvents).GUID;
			container.FindConnectionPoint(ref eventsGuid, out this.browserConnectionPoint);
			// Registers this control as the sink for the ActiveX control's DWebBrowserEvents,
			// which is how BeforeNavigate and NewWindow below get called.
			this.browserConnectionPoint.Advise(this, out this.browserCookie);
			this.webBrowser.DocumentComplete += new AxSHDocVw.DWebBrowserEvents2_DocumentCompleteEventHandler(this.OnDocumentComplete);
			ResourceManager resources = new ResourceManager(typeof(RuleHelpControl));
			this.contentPattern = resources.GetString("HTMLContentPattern");
			this.browserHandle = this.webBrowser.Handle;
			ThemeService themeService = (ThemeService) ServiceManager.Services.GetService(typeof(ThemeService));
			if (themeService != null) {
				themeService.ThemeChanged += new EventHandler(this.OnThemeChanged);
			}
			// For these versions an immediate blank navigation makes OnDocumentComplete run once;
			// with no rule set yet, only ApplyThemeColors takes effect.
			if (Constants.Version == "11.0" || Constants.Version == "12.0" || Constants.Version == "14.0" || Constants.Version == "15.0") {
				object flags = 0;
				object url = string.Empty;
				this.webBrowser.Navigate("about:blank", ref flags, ref url, ref url, ref url);
			}
		}
		
		// Other methods
		static RuleHelpControl() {
		}
		
		/// <summary>
		/// Undoes the constructor's subscriptions in reverse: the theme handler, the embedded
		/// browser sink (only if advised), then any external browser sink.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing) {
				ThemeService themeService = (ThemeService) ServiceManager.Services.GetService(typeof(ThemeService));
				if (themeService != null) {
					themeService.ThemeChanged -= new EventHandler(this.OnThemeChanged);
				}
				if (-1 != this.browserCookie) {
					this.browserConnectionPoint.Unadvise(this.browserCookie);
				}
				this.browserCookie = -1;
				this.DetachExternalBrowser();
			}
			base.Dispose(disposing);
		}
		
		private void InitializeComponent() {
			ResourceManager resources = new ResourceManager(typeof(RuleHelpControl));
			this.webBrowser = new BorderlessWebBrowser();
			this.topPanel = new ViolationDescriptionPanel();
			this.webBrowser.BeginInit();
			this.SuspendLayout();
			this.topPanel.Location = new Point(0, 0);
			this.topPanel.Name = "_topPanel";
			this.topPanel.Dock = DockStyle.Top;
			this.topPanel.Size = new Size(368, 49);
			this.topPanel.TabIndex = 0;
			this.topPanel.MoreClicked += new EventHandler(this.OnMoreClicked);
			this.webBrowser.Enabled = true;
			this.webBrowser.Location = new Point(0, 32);
			this.webBrowser.OcxState = (AxHost.State) resources.GetObject("webBrowser.OcxState");
			this.webBrowser.Size = new Size(368, 392);
			this.webBrowser.TabIndex = 2;
			this.Controls.Add(this.topPanel);
			this.Controls.Add(this.webBrowser);
			this.Name = "ViolationDescriptionView";
			this.Size = new Size(368, 392);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.AutoScaleDimensions = new SizeF(6f, 13f);
			this.webBrowser.EndInit();
			this.ResumeLayout(false);
		}
		
		/// <summary>
		/// Keeps the browser filling the space under the top panel; for example, with a height of
		/// 392 and a 49-pixel panel, the browser sits at y = 49 with height 343.
		/// </summary>
		protected override void OnResize(EventArgs e) {
			base.OnResize(e);
			this.topPanel.Width = this.Width;
			this.webBrowser.Location = new Point(0, this.topPanel.Height);
			this.webBrowser.Width = this.Width;
			this.webBrowser.Height = this.Height - this.topPanel.Height;
		}
		
		// Other methods
		private void OnMoreClicked(object sender, EventArgs e) {
			// With no rule set there is no topic URL, so the click is ignored.
			if (this.rule != null) {
				this.ShowHelpTopic(this.rule.Url);
			}
		}
		
		/// <summary>
		/// Runs after each embedded page load; the page is normally about:blank, and the generated
		/// HTML is written into it here.
		/// </summary>
		private void OnDocumentComplete(object sender, AxSHDocVw.DWebBrowserEvents2_DocumentCompleteEvent e) {
			try {
				IHTMLDocument2 document = this.webBrowser.Document as IHTMLDocument2;
				if (document != null) {
					if (this.rule != null) {
						ThemeService themeService = (ThemeService) ServiceManager.Services.GetService(typeof(ThemeService));
						// The named tokens are replaced before string.Format runs, since Format
						// throws a FormatException on a non-numeric placeholder such as
						// {ForeColor}; only {0} to {3} may remain by then.
						string html = this.contentPattern.Replace("{ForeColor}", ColorTranslator.ToHtml(themeService.GetPlainTextForeColor()));
						// Only for these versions are the header and link colors taken from the
						// theme's hyperlink color; otherwise the header is fixed to navy and no
						// link CSS is added.
						if (Constants.Version == "11.0" || Constants.Version == "12.0" || Constants.Version == "14.0" || Constants.Version == "15.0") {
							Color linkColor = themeService.GetHyperlinkColor();
							html = html.Replace("{HeaderColor}", ColorTranslator.ToHtml(linkColor));
							ResourceManager resources = new ResourceManager(typeof(RuleHelpControl));
							string linkCss = resources.GetString("LinkCSS");
							linkCss = linkCss.Replace("{LinkColor}", ColorTranslator.ToHtml(linkColor));
							html = html.Replace("{LinkCSS}", linkCss);
						} else {
							html = html.Replace("{HeaderColor}", "navy");
							html = html.Replace("{LinkCSS}", string.Empty);
						}
						html = html.Replace("{BackColor}", ColorTranslator.ToHtml(themeService.GetPlainTextBackColor()));
						// Fills {0} title, {1} violation text, {2} correct-usage text and {3}
						// HelpUrl; all exceptions from this handler are swallowed.
						document.write(new object[] { string.Format(html, this.rule.Title, this.violationDescription, this.correctDescription, HelpUrl) });
					}
				}
				this.ApplyThemeColors();
			}
			catch (Exception) {
			}
		}
		
		/// <summary>
		/// Catches links into the help prefix; the comparison lowercases the URL, so a mixed-case
		/// HelpUrl link still matches, and such navigations are cancelled and turned into a
		/// ShowHelpTopic call for the current rule.
		/// </summary>
		public void BeforeNavigate(string URL, int Flags, string TargetFrameName, ref object PostData, string Headers, ref bool Cancel) {
			if ((URL != null) && (URL.Length > 0)) {
				if (URL.ToLower(CultureInfo.InvariantCulture).StartsWith(HelpUrl)) {
					Cancel = true;
					this.OnMoreClicked(this, EventArgs.Empty);
				}
			}
		}
		
		public void PropertyChange(string Property) {
		}
		
		public void NavigateComplete(string URL) {
		}
		
		public void WindowActivate() {
		}
		
		public void FrameBeforeNavigate(string URL, int Flags, string TargetFrameName, ref object PostData, string Headers, ref bool Cancel) {
		}
		
		/// <summary>
		/// Applies the same help-link check to new-window requests; Processed is set to true
		/// whatever the URL, so no separate window is opened.
		/// </summary>
		public void NewWindow(string URL, int Flags, string TargetFrameName, ref object PostData, string Headers, ref bool Processed) {
			bool cancel = false;
			this.BeforeNavigate(URL, Flags, TargetFrameName, ref PostData, Headers, ref cancel);
			Processed = true;
		}
		
		public void FrameNewWindow(string URL, int Flags, string TargetFrameName, ref object PostData, string Headers, ref bool Processed) {
		}
		
		public void TitleChange(string Text) {
		}
		
		public void DownloadBegin() {
		}
		
		public void DownloadComplete() {
		}
		
		public void WindowMove() {
		}
		
		public void WindowResize() {
		}
		
		public void Quit(ref bool Cancel) {
		}
		
		public void ProgressChange(int Progress, int ProgressMax) {
		}
		
		public void StatusTextChange(string Text) {
		}
		
		public void CommandStateChange(int Command, bool Enable) {
		}
		
		public void FrameNavigateComplete(string URL) {
		}
		
		public void ShowHelpTopic(string url) {
			try {
				string version = Constants.Version;
				// This version list includes 10.0, unlike the checks in the constructor,
				// OnDocumentComplete and OnThemeChanged.
				if (version == "10.0" || version == "11.0" || Constants.Version == "12.0" || Constants.Version == "14.0" || Constants.Version == "15.0") {
					if (!RuleHelpControl.IsStyleCopUrl(url)) {
						string pageName = string.Empty;
						if (RuleHelpControl.TryGetHelpPage(url, out pageName)) {
							// The topic path is the part after the first "::"; for example,
							// "mk:@MSITStore:C:\H.chm::/Html/R1.htm" yields "/Html/R1.htm".
							Help.ShowHelp(this, System.IO.Path.Combine(FileUtilityService.InstalledAppPath, "Help\\CodeIt.Right.chm"), HelpNavigator.Topic, url.Substring(url.IndexOf("::") + 2));
						} else {
							// Falls back to the general rules topic when the URL does not name a
							// page that exists in the installed help file.
							Help.ShowHelp(this, System.IO.Path.Combine(FileUtilityService.InstalledAppPath, "Help\\CodeIt.Right.chm"), HelpNavigator.Topic, "/Html/Rules.htm");
						}
						return;
					}
					try {
						// URLs with the StyleCopUrl prefix are handed to the shell so the system's
						// default handler opens them; failures are logged and not rethrown.
						ProcessStartInfo startInfo = new ProcessStartInfo();
						startInfo.UseShellExecute = true;
						startInfo.FileName = url;
						startInfo.WindowStyle = ProcessWindowStyle.Normal;
						Process process = Process.Start(startInfo);
					}
					catch (Exception ex) {
						IHandledExceptionService exceptionService = (IHandledExceptionService) ServiceManager.Services.GetService(typeof(IHandledExceptionService));
						exceptionService.LogExceptionHandler(ex);
					}
					return;
				}
				// Detaching first ensures only one event sink is advised on the external browser
				// at a time.
				this.DetachExternalBrowser();
				this.AttachExternalBrowser();
				// The sound setting is blanked for the Navigate call and written back right after
				// it.
				RuleHelpControl.savedNavigatingSound = this.GetNavigatingSound();
				if (RuleHelpControl.savedNavigatingSound != null) {
					this.SetNavigatingSound(string.Empty);
				}
				object flags = 0;
				object empty = string.Empty;
				this.externalBrowser.Navigate(url, ref flags, ref empty, ref empty, ref empty);
				this.SetNavigatingSound(RuleHelpControl.savedNavigatingSound);
			}
			catch (Exception ex) {
				UnhandledExceptionManager.LogExceptionHandler(ex);
			}
		}
		
		/// <summary>
		/// A non-null rule leads to about:blank followed by OnDocumentComplete filling the page; a
		/// null rule clears the page instead.
		/// </summary>
		public void SetRule(IRule rule) {
			this.rule = rule;
			this.topPanel.DisplayViolation(rule);
			if (rule != null) {
				RuleHelpControl.savedNavigatingSound = this.GetNavigatingSound();
				if (RuleHelpControl.savedNavigatingSound != null) {
					this.SetNavigatingSound(string.Empty);
				}
				this.UpdateDescription(null);
			}
			else {
				// Unhooked so this blank navigation does not trigger OnDocumentComplete; the
				// finally block re-adds the handler even if navigation throws.
				this.webBrowser.DocumentComplete -= new AxSHDocVw.DWebBrowserEvents2_DocumentCompleteEventHandler(this.OnDocumentComplete);
				try {
					RuleHelpControl.savedNavigatingSound = this.GetNavigatingSound();
					if (RuleHelpControl.savedNavigatingSound != null) {
						this.SetNavigatingSound(string.Empty);
					}
					this.NavigateSilently("about:blank");
				}
				finally {
					this.webBrowser.DocumentComplete += new AxSHDocVw.DWebBrowserEvents2_DocumentCompleteEventHandler(this.OnDocumentComplete);
				}
			}
		}
		
		/// <summary>
		/// Puts a learn-more link before the first closing paragraph tag (matched
		/// case-insensitively); for "&lt;p&gt;Avoid X.&lt;/p&gt;", paragraphEnd is 11 and the link
		/// goes right before "&lt;/p&gt;".
		/// </summary>
		private void UpdateDescription(object state) {
			try {
				string description = this.rule.ViolationDescription;
				if ((description != null) && (description.Length > 0)) {
					string learnMoreLink = string.Format(CultureInfo.InvariantCulture, "&nbsp;<a href=\"{0}\">Learn&nbsp;why&nbsp;this&nbsp;is&nbsp;important...</a>", new object[] { RuleHelpControl.HelpUrl });
					int paragraphEnd = description.ToLower(CultureInfo.InvariantCulture).IndexOf("</p>");
					// A result of 0 (text starts with "</p>") or -1 (no tag) falls through to
					// appending the link at the end.
					if (paragraphEnd > 0) {
						this.violationDescription = description.Substring(0, paragraphEnd) + learnMoreLink + description.Substring(paragraphEnd);
					}
					else {
						this.violationDescription = description + learnMoreLink;
					}
				}
				else {
					this.violationDescription = description;
				}
				this.correctDescription = this.rule.CorrectDescription;
				// Empty or null texts become NotAvailableHtml so the pattern never shows a blank
				// section.
				if ((this.violationDescription == null) || (this.violationDescription.Length == 0)) {
					this.violationDescription = RuleHelpControl.NotAvailableHtml;
				}
				if ((this.correctDescription == null) || (this.correctDescription.Length == 0)) {
					this.correctDescription = NotAvailableHtml;
				}
				// The blank navigation is what triggers OnDocumentComplete, where these fields are
				// written into the page; NavigateSilently also restores the sound saved by
				// SetRule.
				this.NavigateSilently("about:blank");
			}
			catch (Exception ex) {
				IHandledExceptionService exceptionService = (IHandledExceptionService) ServiceManager.Services.GetService(typeof(IHandledExceptionService));
				exceptionService.LogExceptionHandler(ex);
			}
		}
		
		internal static bool TryGetHelpPage(string url, out string pageName) {
			pageName = string.Empty;
			if (url != null) {
				if (url.Length > ("::/Html/").Length) {
					string helpFile = null;
					int htmlIndex = url.IndexOf("::/Html/");
					if (htmlIndex > 0) {
						// Strips the marker and a four-character ".htm" suffix; for
						// "mk:@MSITStore:C:\H.chm::/Html/R1.htm" (length 36, marker at 22), the
						// length is 36-22-8-4 = 2, so pageName is "R1".
						pageName = url.Substring(htmlIndex + ("::/Html/").Length, url.Length - htmlIndex - ("::/Html/").Length - (".htm").Length);
						int storeIndex = url.IndexOf("mk:@MSITStore:");
						if (storeIndex >= 0) {
							helpFile = url.Substring(("mk:@MSITStore:").Length, htmlIndex - ("mk:@MSITStore:").Length);
						}
					}
					if ((helpFile != null) && (pageName != null)) {
						// helpFile only has to be non-null here; the page is looked up in the help
						// file under InstalledAppPath, not in helpFile.
						using (CompoundStorage storage = new CompoundStorage(string.Format(CultureInfo.InvariantCulture, "{0}Help\\CodeIt.Right.chm", new object[] { FileUtilityService.InstalledAppPath }))) {
							string page = storage.GetPage(string.Format(CultureInfo.InvariantCulture, "{0}.htm", new object[] { pageName }));
							if (page != null) {
								if (page.Length > 0) {
									return true;
								}
							}
						}
					}
				}
			}
			return false;
		}
		
		/// <summary>
		/// Navigation errors are ignored, and the saved navigation sound is always written back in
		/// finally, even on failure.
		/// </summary>
		private void NavigateSilently(string url) {
			object flags = null;
			object targetFrame = null;
			object postData = null;
			object headers = null;
			try {
				this.webBrowser.Navigate(url, ref flags, ref targetFrame, ref postData, ref headers);
			}
			catch {
			}
			finally {
				this.SetNavigatingSound(RuleHelpControl.savedNavigatingSound);
			}
		}
		
		/// <summary>
		/// Returns null when the key is missing or its default value cannot be read, and
		/// SetNavigatingSound then writes nothing.
		/// </summary>
		private string GetNavigatingSound() {
			string sound = null;
			try {
				RegistryKey key = Registry.CurrentUser.OpenSubKey("AppEvents\\Schemes\\Apps\\Explorer\\Navigating\\.Current", false);
				if (key != null) {
					sound = (key.GetValue(string.Empty)).ToString();
				}
			} catch (Exception) {
			}
			return sound;
		}
		
		/// <summary>
		/// A null sound leaves the registry untouched; an empty string blanks the sound; write
		/// failures are ignored.
		/// </summary>
		private void SetNavigatingSound(string sound) {
			if (sound != null) {
				RegistryKey key = Registry.CurrentUser.OpenSubKey("AppEvents\\Schemes\\Apps\\Explorer\\Navigating\\.Current", true);
				if (key != null) {
					try {
						key.SetValue(string.Empty, sound);
					} catch (Exception) {
					}
				}
			}
		}
		
		/// <summary>
		/// Takes the host tool window with this fixed GUID, makes it visible, and, if its object is
		/// a web browser, advises a new NavigationEventSink on its DWebBrowserEvents2 connection
		/// point.
		/// </summary>
		private void AttachExternalBrowser() {
			IAmbienceAddInService addInService = (IAmbienceAddInService) ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
			if (addInService != null) {
				EnvDTE.Window window = addInService.ApplicationObject.Windows.Item("{E8B06F52-6D01-11D2-AA7D-00C04F990343}");
				window.Visible = true;
				this.externalBrowser = window.Object as SHDocVw.WebBrowser;
				if (this.externalBrowser != null) {
					this.eventSink = new RuleHelpControl.NavigationEventSink();
					this.eventSink.BrowserClosed += new EventHandler(this.OnBrowserClosed);
					System.Runtime.InteropServices.ComTypes.IConnectionPointContainer container = (System.Runtime.InteropServices.ComTypes.IConnectionPointContainer) this.externalBrowser;
					Guid eventsGuid = typeof(DWebBrowserEvents2).GUID;
					container.FindConnectionPoint(ref eventsGuid, out this.externalConnectionPoint);
					this.externalConnectionPoint.Advise(this.eventSink, out this.externalCookie);
				}
			}
		}
		
		/// <summary>
		/// Raised by the sink once a document completes, so the external browser is watched for
		/// only one finished page.
		/// </summary>
		private void OnBrowserClosed(object sender, EventArgs e) {
			this.DetachExternalBrowser();
		}
		
		/// <summary>
		/// Can be called repeatedly: the cookie check and null checks make later calls do nothing.
		/// </summary>
		private void DetachExternalBrowser() {
			if (-1 != this.externalCookie) {
				this.externalConnectionPoint.Unadvise(this.externalCookie);
			}
			this.externalCookie = -1;
			if (this.eventSink != null) {
				this.eventSink.BrowserClosed -= new EventHandler(this.OnBrowserClosed);
				this.eventSink = null;
			}
			if (this.externalBrowser != null) {
				this.externalBrowser = null;
			}
		}
		
		/// <summary>
		/// Navigates to blank again so OnDocumentComplete rebuilds the page with the new theme
		/// colors.
		/// </summary>
		private void OnThemeChanged(object sender, EventArgs e) {
			if (Constants.Version == "11.0" || Constants.Version == "12.0" || Constants.Version == "14.0" || Constants.Version == "15.0") {
				object flags = 0;
				object url = string.Empty;
				this.webBrowser.Navigate("about:blank", ref flags, ref url, ref url, ref url);
			}
		}
		
		private void ApplyThemeColors() {
			ThemeService themeService = (ThemeService) ServiceManager.Services.GetService(typeof(ThemeService));
			IHTMLDocument2 document = this.webBrowser.Document as IHTMLDocument2;
			if (document != null) {
				// Also runs when no rule is set, so even an empty page takes the theme colors.
				document.fgColor = ColorTranslator.ToHtml(themeService.GetPlainTextForeColor());
				document.bgColor = ColorTranslator.ToHtml(themeService.GetPlainTextBackColor());
			}
		}
		
		private static bool IsStyleCopUrl(string url) {
			if (url != null) {
				// Requires the URL to be longer than the prefix, so the bare prefix alone returns
				// false.
				if (url.Length > RuleHelpControl.StyleCopUrl.Length) {
					return url.StartsWith(RuleHelpControl.StyleCopUrl);
				}
			}
			return false;
		}
		
		
		// Nested Types
		private sealed class NavigationEventSink : DWebBrowserEvents2
		{
			// Fields
			private const string AboutBlank = "about:blank";
			private const string HelpPageUrlFormat = "mk:@MSITStore:{0}Help\\CodeIt.Right.chm::/Html/{1}.htm";
			/// <summary>
			/// Page name found by the last BeforeNavigate2 check; it is written into the
			/// replacement page on about:blank.
			/// </summary>
			private string pageName;
			/// <summary>
			/// Browser whose navigation was cancelled; the timer tick sends it to about:blank and
			/// then clears it.
			/// </summary>
			private SHDocVw.WebBrowser pendingBrowser;
			private Timer timer = new Timer();
			
			public NavigationEventSink() {
				// A Windows Forms timer, so the tick runs on the UI thread about 100 ms after
				// Start; the tick stops it, so it fires once per Start.
				this.timer.Interval = 100;
				this.timer.Tick += new EventHandler(this.OnTimerTick);
			}
			
			// Events
			public event EventHandler BrowserClosed;
			
			// Other methods
			private void OnTimerTick(object sender, EventArgs e) {
				// Navigates only after the event handler has returned, once the cancelled
				// navigation has ended; errors are ignored.
				try {
					this.timer.Stop();
					if (this.pendingBrowser != null) {
						object flags = 0;
						object url = string.Empty;
						this.pendingBrowser.Navigate(RuleHelpControl.NavigationEventSink.AboutBlank, ref flags, ref url, ref url, ref url);
						this.pendingBrowser = null;
					}
				}
				catch (Exception) {
				}
			}
			
			private void RaiseBrowserClosed(object sender) {
				if (this.BrowserClosed != null) {
					this.BrowserClosed(sender, EventArgs.Empty);
				}
			}
			
			void DWebBrowserEvents2.StatusTextChange(string Text) {
			}
			
			void DWebBrowserEvents2.ProgressChange(int Progress, int ProgressMax) {
			}
			
			void DWebBrowserEvents2.CommandStateChange(int Command, bool Enable) {
			}
			
			void DWebBrowserEvents2.DownloadBegin() {
			}
			
			void DWebBrowserEvents2.DownloadComplete() {
			}
			
			void DWebBrowserEvents2.TitleChange(string Text) {
			}
			
			void DWebBrowserEvents2.PropertyChange(string szProperty) {
			}
			
			void DWebBrowserEvents2.BeforeNavigate2(object pDisp, ref object URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers, ref bool Cancel) {
				if (URL != null) {
					string address = URL.ToString();
					if (address != null) {
						if ((address.Length > 0)) {
							// Lets about:blank (compared case-insensitively) through so the
							// replacement page can load.
							if ((address.Length == RuleHelpControl.NavigationEventSink.AboutBlank.Length)) {
								if (string.Compare(address, RuleHelpControl.NavigationEventSink.AboutBlank, true, CultureInfo.InvariantCulture) == 0) {
									return;
								}
							}
						}
					}
					if (RuleHelpControl.IsStyleCopUrl(address)) {
						return;
					}
					// A URL that is not a help page existing in the help file is cancelled and
					// replaced shortly afterwards by the about:blank page written in
					// DocumentComplete.
					if (!RuleHelpControl.TryGetHelpPage(address, out this.pageName)) {
						Cancel = true;
						this.pendingBrowser = pDisp as SHDocVw.WebBrowser;
						this.timer.Start();
					}
				}
			}
			
			void DWebBrowserEvents2.NewWindow2(ref object ppDisp, ref bool Cancel) {
			}
			
			void DWebBrowserEvents2.NavigateComplete2(object pDisp, ref object URL) {
			}
			
			void DWebBrowserEvents2.DocumentComplete(object pDisp, ref object URL) {
				try {
					SHDocVw.WebBrowser browser = pDisp as SHDocVw.WebBrowser;
					if (browser != null) {
						IHTMLDocument2 document = browser.Document as IHTMLDocument2;
						if ((document != null) && (URL != null)) {
							// This comparison is exact and case-sensitive, unlike the check in
							// BeforeNavigate2.
							if (URL.ToString() == RuleHelpControl.NavigationEventSink.AboutBlank) {
								ResourceManager resources = new ResourceManager(typeof(RuleHelpControl));
								string pattern = resources.GetString("HTMLContentPattern2");
								document.write(new object[] { string.Format(pattern, this.pageName) });
							}
						}
					}
				}
				catch (Exception) {
				}
				// Any completed document with a non-empty URL ends the watch; the owner then
				// detaches this sink.
				if (URL != null) {
					if ((URL.ToString().Length > 0)) {
						this.RaiseBrowserClosed(pDisp);
					}
				}
			}
			
			void DWebBrowserEvents2.OnQuit() {
			}
			
			void DWebBrowserEvents2.OnVisible(bool Visible) {
			}
			
			void DWebBrowserEvents2.OnToolBar(bool ToolBar) {
			}
			
			void DWebBrowserEvents2.OnMenuBar(bool MenuBar) {
			}
			
			void DWebBrowserEvents2.OnStatusBar(bool StatusBar) {
			}
			
			void DWebBrowserEvents2.OnFullScreen(bool FullScreen) {
			}
			
			void DWebBrowserEvents2.OnTheaterMode(bool TheaterMode) {
			}
			
			void DWebBrowserEvents2.WindowSetResizable(bool Resizable) {
			}
			
			void DWebBrowserEvents2.WindowSetLeft(int Left) {
			}
			
			void DWebBrowserEvents2.WindowSetTop(int Top) {
			}
			
			void DWebBrowserEvents2.WindowSetWidth(int Width) {
			}
			
			void DWebBrowserEvents2.WindowSetHeight(int Height) {
			}
			
			void DWebBrowserEvents2.WindowClosing(bool IsChildWindow, ref bool Cancel) {
			}
			
			void DWebBrowserEvents2.ClientToHostWindow(ref int CX, ref int CY) {
			}
			
			void DWebBrowserEvents2.SetSecureLockIcon(int SecureLockIcon) {
			}
			
			void DWebBrowserEvents2.FileDownload(ref bool Cancel) {
			}
			
			void DWebBrowserEvents2.PrintTemplateInstantiation(object pDisp) {
			}
			
			void DWebBrowserEvents2.PrintTemplateTeardown(object pDisp) {
			}
			
			void DWebBrowserEvents2.UpdatePageStatus(object pDisp, ref object nPage, ref object fDone) {
			}
			
			void DWebBrowserEvents2.PrivacyImpactedStateChange(bool bImpacted) {
			}
			
			void DWebBrowserEvents2.NewWindow3(ref object ppDisp, ref bool Cancel, uint dwFlags, string bstrUrlContext, string bstrUrl) {
			}
			
			void DWebBrowserEvents2.NavigateError(object pDisp, ref object URL, ref object Frame, ref object StatusCode, ref bool Cancel) {
			}
		}
	}
}
