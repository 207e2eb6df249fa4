using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Services;

namespace DocumentationMaintenance
{
	internal class PreviewCommentPanel : UserControl
	{
		private const string DocumentHeader = "<!-- saved from url=(0014)about:internet -->";

		private ProjectLanguage _language;
		private int _height;
		private bool _initialized;

		public PreviewCommentPanel()
		{
			InitializeComponent();

			this.webBrowser.DocumentCompleted += WebBrowser_DocumentCompleted;

			var themeService = (ThemeService)ServiceManager.Services.GetService(typeof(ThemeService));
			if (themeService != null)
			{
				themeService.ThemeChanged += ThemeService_ThemeChanged;
			}

			ThemeService_ThemeChanged(this, EventArgs.Empty);
		}

		private void WebBrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
		{
			var browser = (WebBrowser)sender;
			if (browser.Url.ToString() == "about:blank")
			{
				var themeService = (IThemeService)ServiceManager.Services.GetService(typeof(IThemeService));
				if (themeService != null)
				{
					browser.Document.BackColor = themeService.GetPlainTextBackColor();
				}

				return;
			}

			if (e.Url.AbsolutePath != browser.Url.AbsolutePath)
			{
				return;
			}

			var htmlDocument = browser.Document;
			var csharpElement = htmlDocument.GetElementById("CSharpCodeId");
			var csharpTabElement = htmlDocument.GetElementById("CSharpTabId");
			var visualBasicElement = htmlDocument.GetElementById("VisualBasicCodeId");
			var visualBasicTabElement = htmlDocument.GetElementById("VisualBasicTabId");
			var managedCPlusPlusElement = htmlDocument.GetElementById("ManagedCPlusPlusCodeId");
			var managedCPlusPlusTabElement = htmlDocument.GetElementById("ManagedCPlusPlusTabId");

			if (csharpElement == null ||
				csharpTabElement == null ||
				visualBasicElement == null ||
				visualBasicTabElement == null ||
				managedCPlusPlusElement == null ||
				managedCPlusPlusTabElement == null)
			{
				return;
			}

			var curentLanguage = _language;

			if (e.Url.Fragment != null &&
				e.Url.Fragment.Length > 0)
			{
				var doctypeString = e.Url.Fragment;

				if (doctypeString == "#CSharp")
				{
					curentLanguage = ProjectLanguage.CSharp;
				}
				else
				if (doctypeString == "#VisualBasic")
				{
					curentLanguage = ProjectLanguage.VisualBasic;
				}
				else
				if (doctypeString == "#ManagedCPlusPlus")
				{
					curentLanguage = ProjectLanguage.CPlusPlus;
				}
			}

			switch (curentLanguage)
			{
				case ProjectLanguage.CSharp:
					{
						csharpElement.Style = "display:block";
						visualBasicElement.Style = "display:none";
						managedCPlusPlusElement.Style = "display:none";

						csharpTabElement.Style = "background:white;border-bottom-color:White";
						visualBasicTabElement.Style = "background:#dfedfe;border-top:solid 1px #bbb;border-bottom:solid 2px #d0d2d2";
						managedCPlusPlusTabElement.Style = "background:#dfedfe;border-top:solid 1px #bbb;border-bottom:solid 2px #d0d2d2";
					}
					break;

				case ProjectLanguage.VisualBasic:
					{
						csharpElement.Style = "display:none";
						visualBasicElement.Style = "display:block";
						managedCPlusPlusElement.Style = "display:none";

						csharpTabElement.Style = "background:#dfedfe;border-top:solid 1px #bbb;border-bottom:solid 2px #d0d2d2";
						visualBasicTabElement.Style = "background:white;border-bottom-color:White";
						managedCPlusPlusTabElement.Style = "background:#dfedfe;border-top:solid 1px #bbb;border-bottom:solid 2px #d0d2d2";
					}
					break;

				case ProjectLanguage.CPlusPlus:
					{
						csharpElement.Style = "display:none";
						visualBasicElement.Style = "display:none";
						managedCPlusPlusElement.Style = "display:block";

						csharpTabElement.Style = "background:#dfedfe;border-top:solid 1px #bbb;border-bottom:solid 2px #d0d2d2";
						visualBasicTabElement.Style = "background:#dfedfe;border-top:solid 1px #bbb;border-bottom:solid 2px #d0d2d2";
						managedCPlusPlusTabElement.Style = "background:white;border-bottom-color:White";
					}
					break;
			}

			try
			{
                if (this._height > 0)
                {
                    if (this.webBrowser.Document != null)
                    {
                        if (this.webBrowser.Document.Window != null)
                        {
                            this.webBrowser.Document.Window.ScrollTo(0, this._height);
                        }
                    }
                }
			}
			catch (Exception err)
			{
				UnhandledExceptionManager.LogExceptionHandler("PreviewCommentPanel->WebBrowser_DocumentCompleted: ", err);
			}
		}

		private void ThemeService_ThemeChanged(object sender, EventArgs e)
		{
			try
			{
				if (_initialized)
				{
					var ambienceAddInService = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
					if (ambienceAddInService != null)
					{
						var htmlGenerator = new ViewGeneratedXmlCommand();
						htmlGenerator.RunPreview(ambienceAddInService.ApplicationObject, false, true);
					}
				}
				else
				{
					this.webBrowser.Navigate("about:blank", false);
				}
			}
			catch (Exception err)
			{
				LoggingService.Error("SyncContentCommandImplementation -> Execute exception", err);
			}
		}

	    public void Navigate(ProjectLanguage language, string fileUrl)
		{
			var documentText = File.ReadAllText(fileUrl);
			if (documentText.IndexOf(DocumentHeader) < 0)
			{
				var bodyIndex = documentText.IndexOf("[]>");
				if (bodyIndex < 0)
				{
					documentText = documentText.Insert(0, DocumentHeader + Environment.NewLine);
				}
				else
				{
					documentText = documentText.Insert(bodyIndex + "[]>".Length, Environment.NewLine + DocumentHeader);
				}

				File.WriteAllText(fileUrl, documentText);
			}
			
			try
			{
				var document = this.webBrowser.Document;
				if (document != null)
				{
					_height = document.GetElementsByTagName("HTML")[0].ScrollTop;
				}
			}
			catch (Exception err)
			{
				UnhandledExceptionManager.LogExceptionHandler("PreviewCommentPanel->Navigate: ", err);
			}

			_language = language;

			this.webBrowser.Navigate("file:///" + fileUrl, false);
			_initialized = true;
		}

		internal void ClearContent()
		{
			this.webBrowser.DocumentText = "";
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.webBrowser = new System.Windows.Forms.WebBrowser();
			this.webBrowser.SuspendLayout();
			this.SuspendLayout();
			// 
			// webBrowser
			// 
			this.webBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
			this.webBrowser.IsWebBrowserContextMenuEnabled = false;
			this.webBrowser.Location = new System.Drawing.Point(0, 0);
			this.webBrowser.MinimumSize = new System.Drawing.Size(20, 20);
			this.webBrowser.Name = "webBrowser";
			this.webBrowser.Size = new System.Drawing.Size(150, 150);
			this.webBrowser.TabIndex = 0;
			// 
			// PreviewCommentPanel
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.webBrowser);
			this.Name = "PreviewCommentPanel";
			this.webBrowser.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.WebBrowser webBrowser;
	}
}
