/*
 * Part of the help documentation builder: it shows and updates a wait dialog during a build, and
 * produces three kinds of help output from generated HTML: a compiled CHM file, an MS Help Viewer
 * package, and a browsable website. Each build method follows the same pattern: report a stage to
 * the progress monitor and output view, pump the message loop with Application.DoEvents, run a
 * generator step, then call ConfirmStopHelpFile before the next stage. The ref overallProgress
 * counter is shared with the caller and advances once per reported stage. Each build method
 * returns a path on success and null when a generator step or a file copy fails.
 */
namespace DocumentationMaintenance
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Text;
    using System.Windows.Forms;
    using System.Xml.XPath;
    using System.Collections.Generic;

    using TalreLio.Core.Services;
    using TalreLio.GhostDoc.Gui.Dialogs;
    using TalreLio.Spelling.Services;
    using TalreLio.CodeObjectModel.Reflection;

    internal partial class HelpDocumentationBuilder : AbstractService
    {
        /// <summary>
        /// Creates a new wait dialog each call. With an owner it is placed over the rectangle of
        /// the active view from DocumentLocator; with no owner it is shown with its default
        /// placement.
        /// </summary>
        internal void ShowWaitDialog(IWin32Window owner)
        {
            this.waitDialog = new WaitDialogForm();
            this.waitDialog.Caption = "Please wait...";

            if (owner != null)
            {
                ActiveViewNative.ActiveViewInfo viewInfo = DocumentLocator.GetActiveViewInfo();

                this.waitDialog.ShowWindow(
                    owner, viewInfo.Left,
                    viewInfo.Top,
                    viewInfo.Width,
                    viewInfo.Height);
            }
            else
            {
                this.waitDialog.Show();
            }
        }

        internal void SetWaitCaption(string caption)
        {
            // Does nothing when no dialog is open, either before ShowWaitDialog or after
            // CloseWaitDialog.
            if (this.waitDialog != null)
            {
                this.waitDialog.Caption = caption;
            }
        }

        /// <summary>
        /// Starts a WinForms timer that raises OnWaitTimerTick on the UI thread once per second,
        /// since Interval is in milliseconds.
        /// </summary>
        internal void StartProgressTimer()
        {
            this.progressTimer = new System.Windows.Forms.Timer();
            this.progressTimer.Tick += new System.EventHandler(this.OnWaitTimerTick);
            this.progressTimer.Interval = 1000;
            this.progressTimer.Enabled = true;
        }

        internal void CloseWaitDialog()
        {
            if (this.waitDialog != null)
            {
                this.waitDialog.Close();
                // Lets the close be processed before the build continues. Clearing the field
                // afterwards makes a repeated close and later caption updates no-ops.
                Application.DoEvents();
                this.waitDialog = null;
            }
        }

        private string CompileChmHelp(ISolution solution, string destinationPath,
            string helpName, IDoubleProgressMonitor progressMonitor, string outputPath,
            string saveFullPath, string codeFilter, bool showCommandPrompt,
            ref int overallProgress)
        {
            // Post-increment reports the current stage number and then advances the caller's
            // counter, so overallProgress 3 reports 3 and leaves 4.
            if(progressMonitor != null)
            {
                progressMonitor.Worked("Building HTML help index file..." +
                    "This may take some time...", overallProgress++);
            }

            if (showCommandPrompt)
            {
                ((OutputViewService)ServiceManager.Services.GetService(
                    typeof(OutputViewService))).AddRow("  " +
                    "Building HTML help index file...\n");
            }

            // Pumps pending window messages so the UI stays responsive during the long generator
            // calls that follow.
            Application.DoEvents();

            // If HTML extraction fails, the method returns null before any project is generated or
            // compiled.
            if (!HelpFileGenerator.RunHtmlExtractor(solution,
                saveFullPath))
            {
                return null;
            }

            this.ConfirmStopHelpFile();

            // Builds the help project from the Templates folder under saveFullPath. The final
            // false is the same flag that BuildWebSite sets from the theme.
            string hppFileName = HelpFileGenerator.GenerateHelpProject(
                saveFullPath, "Help1x.hhp", solution.DisplayName,
                Path.Combine(saveFullPath, @"Templates\"),
                codeFilter, false);

            if(progressMonitor != null)
            {
                progressMonitor.Worked("Compiling HTML help file..." +
                    "This may take some time...", overallProgress++);
            }

            if (showCommandPrompt)
            {
                ((OutputViewService)ServiceManager.Services.GetService(
                    typeof(OutputViewService))).AddRow("  " +
                    "Compiling HTML help file...\n");
            }

            Application.DoEvents();

            HelpFileGenerator.CompileChmHelp(outputPath);

            if(progressMonitor != null)
            {
                progressMonitor.TotalWorked();
            }

            Application.DoEvents();

            this.ConfirmStopHelpFile();

            // The third argument is true only when no progress monitor was supplied. A failed copy
            // turns the result into null.
            if (!SafeFileCopy(String.Concat(
                solution.DisplayName, ".chm"), Path.Combine(destinationPath,
                String.Concat(solution.DisplayName, ".chm")), progressMonitor == null))
            {
                saveFullPath = null;
            }

            return saveFullPath;
        }

        private string CompileHelpViewerFile(
            ISolution solution, string destinationPath, string helpName,
            IDoubleProgressMonitor progressMonitor, string outputPath,
            string codeFilter, bool showCommandPrompt,
            ref int overallProgress)
        {
            if(progressMonitor != null)
            {
                progressMonitor.Worked("Compiling MS Help Viewer file..." +
                    "This may take some time...", overallProgress++);
            }

            if (showCommandPrompt)
            {
                ((OutputViewService)ServiceManager.Services.GetService(
                    typeof(OutputViewService))).AddRow("  " +
                    "Compiling MS Help Viewer file...\n");
            }

            Application.DoEvents();

            // Adds a 10px left padding to the topic, footer and header divs of every generated
            // page. Files are read and written with Encoding.Default, the system ANSI code page.
            foreach (string htmlFile in FileUtilityService.EnumerateFiles(
                Path.Combine(outputPath, "html"), "*.htm"))
            {
                string fileContent = File.ReadAllText(htmlFile, Encoding.Default);
                fileContent = fileContent.Replace("<div class=\"topic\">",
                    "<div class=\"topic\" style=\"padding-left:10px\">");
                fileContent = fileContent.Replace("<div class=\"footer\">",
                    "<div class=\"footer\" style=\"padding-left:10px\">");
                // This pattern leaves out the closing bracket, so it also matches a header div
                // that carries more attributes. The topic and footer patterns match only the exact
                // tag.
                fileContent = fileContent.Replace("<div class=\"header\"",
                    "<div class=\"header\" style=\"padding-left:10px\"");

                FileUtilityService.SaveContentToFile(htmlFile,
                    fileContent, Encoding.Default);
            }

            this.ConfirmStopHelpFile();

            // Setup files are written before the package is created. The copies below then move
            // the package and its install, remove and launcher files to the destination.
            HelpFileGenerator.WriteMshcSetupFiles(
                outputPath, helpName, Path.Combine(outputPath, @"Templates\"),
                codeFilter);

            HelpFileGenerator.CreateMshcPackage(
                outputPath, destinationPath, helpName);

            // The || chain short-circuits, so the first failed copy skips the rest and the method
            // returns null.
            if (!SafeFileCopy(String.Concat(
                helpName, ".msha"), Path.Combine(destinationPath,
                String.Concat(helpName, ".msha")), progressMonitor == null)
                || !SafeFileCopy(String.Concat(
                "Install_", helpName, ".bat"),
                Path.Combine(destinationPath, String.Concat(
                "Install_", helpName, ".bat")), progressMonitor == null)
                || !SafeFileCopy(String.Concat(
                "Remove_", helpName, ".bat"),
                Path.Combine(destinationPath, String.Concat(
                "Remove_", helpName, ".bat")), progressMonitor == null)
                || !SafeFileCopy(
                "HelpLibraryManagerLauncher.exe",
                Path.Combine(destinationPath,
                "HelpLibraryManagerLauncher.exe"), progressMonitor == null))
            {
                outputPath = null;
                return outputPath;
            }

            if(progressMonitor != null)
            {
                progressMonitor.TotalWorked();
            }

            Application.DoEvents();

            this.ConfirmStopHelpFile();

            return outputPath;
        }

        private string BuildWebSite(ISolution solution, string destinationPath,
            string helpName, IDoubleProgressMonitor progressMonitor, 
            string outputPath, bool showCommandPrompt, ref int overallProgress,
            string codeFilter)
        {
            if(progressMonitor != null)
            {
                progressMonitor.Worked("Building web site index file..." +
                    "This may take some time...", overallProgress++);
            }

            if (showCommandPrompt)
            {
                ((OutputViewService)ServiceManager.Services.GetService(
                    typeof(OutputViewService))).AddRow("  " +
                    "Building web site index file...\n");
            }

            Application.DoEvents();

            // Extracts the website HTML into outputPath. The index step below reads the html
            // subfolder that this extraction fills.
            HelpFileGenerator.ExtractWebsiteHtml(solution, outputPath);

            this.ConfirmStopHelpFile();

            if(progressMonitor != null)
            {
                progressMonitor.Worked("Generating full-text index for the " +
                    "website...This may take some time...", overallProgress++);
            }

            if (showCommandPrompt)
            {
                ((OutputViewService)ServiceManager.Services.GetService(
                    typeof(OutputViewService))).AddRow("  Generating " +
                    "full-text index for the website...\n");
            }

            Application.DoEvents();

            // Indexes every page under html with the stop word list and en-US culture. It writes
            // the index files to the fti folder, which is copied to the destination at the end.
            FullTextIndexer fullTextIndexer = new
                FullTextIndexer(Path.Combine(outputPath,
                "StopWordList.txt"), CultureInfo.GetCultureInfo("en-US"));
            fullTextIndexer.IndexDirectory(
                Path.Combine(outputPath, "html"));
            fullTextIndexer.SaveIndexFiles(String.Concat(
                outputPath, @"\fti\"));

            if(progressMonitor != null)
            {
                progressMonitor.Worked("Generating website...This may take " +
                    "some time...", overallProgress++);

                Application.DoEvents();
            }

            if (showCommandPrompt)
            {
                ((OutputViewService)ServiceManager.Services.GetService(
                    typeof(OutputViewService))).AddRow("  " +
                    "Generating website...\n");
            }

            Application.DoEvents();

            // Both the table of contents and the keyword index XML must reach the destination. If
            // either copy fails, the method returns null.
            if (!SafeFileCopy(Path.Combine(outputPath, "WebTOC.xml"),
                Path.Combine(destinationPath, "WebTOC.xml"), progressMonitor == null))
            {
                outputPath = null;
                return outputPath;
            }
            if (!SafeFileCopy(Path.Combine(outputPath, "WebKI.xml"),
                Path.Combine(destinationPath, "WebKI.xml"), progressMonitor == null))
            {
                outputPath = null;
                return outputPath;
            }

            // TOC regeneration is on only when the active configuration has a non-empty theme
            // without ".Frame" in it, ignoring case. For example, "Classic" turns it on and
            // "Classic.Frame" leaves it off. A missing service or configuration set also leaves it
            // off.
            bool regenerateTOC = false;

            SolutionPropertyService solutionPropertyService =
                (SolutionPropertyService)ServiceManager.Services.GetService(
                typeof(SolutionPropertyService));
            if (solutionPropertyService != null)
            {
                if (solutionPropertyService.HelpConfigurations != null)
                {
                    string theme = solutionPropertyService.HelpConfigurations.
                        _helpConfigurations[solutionPropertyService.
                        HelpConfigurations.ActiveConfiguration].Theme;
                    if (!String.IsNullOrEmpty(theme))
                    {
                        if (theme.IndexOf(@".Frame",
                            StringComparison.OrdinalIgnoreCase) < 0)
                        {
                            regenerateTOC = true;
                        }
                    }
                }
            }

            string[] webFilesInBuilding = FileUtilityService.EnumerateFiles(
                Path.Combine(outputPath, "Web"), "*.*");
            for (int i = 0; i < webFilesInBuilding.Length; i++)
            {
                string file = webFilesInBuilding[i];

                // Endings are tested without a dot, so any name ending in html, aspx or php counts
                // as a page template.
                if (file.EndsWith("html", StringComparison.OrdinalIgnoreCase) ||
                    file.EndsWith("aspx", StringComparison.OrdinalIgnoreCase) ||
                    file.EndsWith("php", StringComparison.OrdinalIgnoreCase))
                {
                    // Each page template is turned into a generated page in outputPath, with the
                    // regenerateTOC flag passed through.
                    string hhpName = HelpFileGenerator.GenerateHelpProject(outputPath,
                        Path.GetFileName(file), solution.DisplayName,
                        Path.Combine(outputPath, "Web"), codeFilter, regenerateTOC);

                    // TOC.html is generated but not copied. It is read back from outputPath below
                    // as the template that wraps every topic page.
                    if (String.Compare(Path.GetFileName(file), "TOC.html",
                        StringComparison.CurrentCultureIgnoreCase) == 0)
                    {
                        continue;
                    }

                    // Copy the generated page over.
                    string newPath = Path.Combine(destinationPath,
                        Path.GetFileName(file));

                    // The source here is the bare file name, while the branch below passes the
                    // full path from the Web folder.
                    if (!SafeFileCopy(Path.GetFileName(file),
                        newPath, progressMonitor == null))
                    {
                        outputPath = null;
                        return outputPath;
                    }
                    
                }
                else
                {
                    // Copy the other files over.
                    string newPath = Path.Combine(destinationPath,
                        Path.GetFileName(file));
                    if (!SafeFileCopy(file, newPath,
                        progressMonitor == null))
                    {
                        outputPath = null;
                        return outputPath;
                    }
                }
            }


            if (regenerateTOC)
            {
                if(progressMonitor != null)
                {
                    progressMonitor.Worked("Preparing TOC...This may take " +
                        "some time...", overallProgress++);

                    Application.DoEvents();
                }

                // Loads the generated TOC.html. It becomes the page template, with {@HtmlTOC},
                // {@HtmlContent} and {@HtmlHeader} placeholders.
                StringBuilder html = new StringBuilder(4096);
                FileUtilityService.GetContentFromFile(Path.Combine(outputPath, "TOC.html"), html);

                // StringBuilder.Replace changes html in place and returns the same instance. All
                // three variables therefore refer to html, and all three rewrites apply to it.
                // Image paths gain "../" and "html/" prefixes are removed, because the rewritten
                // pages sit inside the html folder.
                StringBuilder imagesCollapsed = html.Replace("Collapsed.png", "../Collapsed.png");
                StringBuilder imagesExpanded = html.Replace("Item.gif", "../Item.gif");
                StringBuilder htmlReplaced = html.Replace("html/", String.Empty);

                // Now find out mappings for each pages to Help ID
                Encoding encoding = Encoding.UTF8;
                XPathDocument doc;
                // The TOC XML is read with UTF-8 as the starting encoding, which the call may
                // update. It is parsed from the returned string, and the iterator covers the
                // top-level children of HelpTOC.
                using (StringReader reader = new StringReader(
                    FileUtilityService.ReadWithEncoding(Path.Combine(outputPath, "WebTOC.xml"), ref encoding)))
                {
                    doc = new XPathDocument(reader);
                }
                XPathNavigator navigator = doc.CreateNavigator();
                XPathNodeIterator iterator = navigator.Select("HelpTOC/*");

                // The anchor builder is created once, outside the loop, and passed by ref to
                // AppendTopicSection for every page. The page-to-ID map is built once from the
                // same iterator.
                StringBuilder anchor = new StringBuilder(4096);
                Dictionary<string, string> pageIdMap = CollectTopicIds(iterator);

                foreach (string file in FileUtilityService.EnumerateFiles(
                    Path.Combine(outputPath, "html"), "*.htm"))
                {
                    string fileContents = File.ReadAllText(file, Encoding.Default);

                    if (!String.IsNullOrEmpty(fileContents))
                    {
                        // Pages that are empty or no longer than the placeholder marker are left
                        // unchanged.
                        if (fileContents.Length >
                            "<div class=\"contentPlaceHolder\"".Length)
                        {
                            int contents_index =
                                fileContents.IndexOf("<div class=\"contentPlaceHolder\"");

                            // The check is > 0, so a marker at position 0 is treated the same as a
                            // missing one and the page is skipped.
                            if (contents_index > 0)
                            {
                                // Content runs from the placeholder div to the last "</div>" in
                                // the whole file, including that closing tag.
                                int contents_index_end = fileContents.LastIndexOf(
                                    "</div>") +
                                    "</div>".Length;

                                string contents = fileContents.Substring(
                                    contents_index, contents_index_end - contents_index);

                                string header = String.Empty;
                                int header_index = fileContents.IndexOf(@"<div class=""header""");
                                if (header_index > 0)
                                {
                                    // The header ends after the second "</div>" following its
                                    // start. Moving contents_index back to the header start keeps
                                    // the header out of the prefix. For example, with the header
                                    // at 500, the placeholder at 900 and the last "</div>" at
                                    // 4000: the prefix is 0–499, the content is 900–4005, and the
                                    // suffix starts at 4006.
                                    int header_index_end = fileContents.IndexOf(
                                        "</div>", header_index) + "</div>".Length;
                                    header_index_end = fileContents.IndexOf("</div>", header_index_end) + "</div>".Length;

                                    header = fileContents.Substring(
                                        header_index, header_index_end - header_index);

                                    contents_index = header_index;
                                }

                                string hereHtml = fileContents.Substring(0, contents_index);
                                string nextHTML = fileContents.Substring(contents_index_end);

                                AppendTopicSection(Path.GetFileName(file), navigator, iterator, ref anchor, pageIdMap);

                                // The page prefix and suffix are kept around a copy of the TOC
                                // template, with the TOC anchors, content and header put into its
                                // placeholders.
                                string newFileContents = hereHtml + html.ToString().
                                    Replace("{@HtmlTOC}", anchor.ToString()).Replace(
                                    "{@HtmlContent}", contents).Replace("{@HtmlHeader}", header) + nextHTML;

                                // Adds the tree script hooks, favicon, TOC stylesheet and script.
                                // Link targets change from the TopicContent frame to the same
                                // page. The body and head matches only hit tags that carry no
                                // attributes.
                                newFileContents =
                                    newFileContents.Replace("<body>", "<body onload=\"javascript: Initialize();\" onresize=\""
                                    + "javascript: ResizeTree();\">")
                                    .Replace("<head>", "<head><link rel=\"shortcut icon\" href=\"../favicon.ico\" />")
                                    .Replace("</head>", "<link rel=\"stylesheet\" href=\""
                                    + "../TOC.css\"><script type=\"text/javascript\" src=\"../TOC.js\"></script></head>")
                                    .Replace("target=\"TopicContent\"", "target=\"_self\"");

                                FileUtilityService.SaveContentToFile(file,
                                    newFileContents, Encoding.Default);
                            }
                        }
                    }
                }
            }

            if (progressMonitor != null)
            {
                progressMonitor.Worked("Copy web files to destination " +
                    "directory...", overallProgress++);

                Application.DoEvents();
            }

            // Now copy these required directories
            if (!CopyDirectoryWithRetry(Path.Combine(outputPath, "fti"), Path.Combine(destinationPath, "fti")) ||
                !CopyDirectoryWithRetry(Path.Combine(outputPath, "html"), Path.Combine(destinationPath, "html")) ||
                !CopyDirectoryWithRetry(Path.Combine(outputPath, "icons"), Path.Combine(destinationPath, "icons")) ||
                !CopyDirectoryWithRetry(Path.Combine(outputPath, "scripts"), Path.Combine(destinationPath, "scripts")) ||
                !CopyDirectoryWithRetry(Path.Combine(outputPath, "Images"), Path.Combine(destinationPath, "images")) ||
                !CopyDirectoryWithRetry(Path.Combine(outputPath, "styles"), Path.Combine(destinationPath, "styles")) ||
                !CopyDirectoryWithRetry(Path.Combine(outputPath, "userimages"), Path.Combine(destinationPath, "userimages")))
            {
                outputPath = null;
                return outputPath;
            }

            if(progressMonitor != null)
            {
                progressMonitor.TotalWorked();
            }

            Application.DoEvents();

            this.ConfirmStopHelpFile();

            // On success the caller gets the output folder path. Every failure path above returns
            // null.
            return outputPath;
        }
    }
}
