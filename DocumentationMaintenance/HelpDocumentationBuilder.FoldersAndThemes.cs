using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml.XPath;
using System.Globalization;
using System.IO;
using System.Text;
using System.Web;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.Core.ExceptionHandling;
using TalreLio.Core.Win32;
using TalreLio.Spelling.Services;
using EnvDTE;
using TalreLio.GhostDoc.Gui.Dialogs;
#pragma warning disable 0219, 0162
namespace DocumentationMaintenance {
  partial class HelpDocumentationBuilder : AbstractService {
    #region Methods

    #region Public

    /// <summary>
    /// Handles the service initialization.
    /// </summary>
    public override void InitializeService() {
      IProjectService projectService = (IProjectService)ServiceManager.Services.GetService(
        typeof(IProjectService));
      projectService.SolutionClosed += 
        new TalreLio.CodeObjectModel.Reflection.SolutionEventHandler(OnSolutionClosed);

      ThemeService themeService = 
        (ThemeService)ServiceManager.Services.GetService(
          typeof(ThemeService));
      if(themeService != null) {
        // The theme service may be absent; in that case theme changes are not tracked.
        themeService.ThemeChanged += new EventHandler(this.OnThemeChanged);
      }
    }

    /// <summary>
    /// Handles the service unloading.
    /// </summary>
    public override void UnloadService() {
      CleanupTempFolders();
    }

    #endregion

    #region Private

    /// <summary>
    /// Collects the ids of the given table of contents nodes and of their direct children.
    /// </summary>
    /// <param name="nodes">The table of contents nodes.</param>
    /// <returns>The collected ids as keys.</returns>
    private static Dictionary<string, string> CollectTopicIds(XPathNodeIterator nodes) {
      // Used as a set: only the keys matter, so duplicate ids just overwrite a null value.
      Dictionary<string, string> topicIds = new Dictionary<string, string>();
      string id;
      foreach(XPathNavigator node in nodes) {
        id = node.GetAttribute("Id", string.Empty);
        if(!string.IsNullOrEmpty(id)) {
          topicIds[id] = null;
        }
        foreach(XPathNavigator child in node.Select("*")) {
          id = child.GetAttribute("Id", string.Empty);
          if(!string.IsNullOrEmpty(id)) {
            topicIds[id] = null;
          }
        }
      }
      return topicIds;
    }

    /// <summary>
    /// Writes the table of contents tree with the branch of the given topic expanded.
    /// </summary>
    /// <param name="topicFile">The topic file name.</param>
    /// <param name="tocNavigator">Navigator over the table of contents.</param>
    /// <param name="rootNodes">The root nodes of the table of contents.</param>
    /// <param name="builder">The builder that receives the HTML.</param>
    /// <param name="topicIds">The ids of the top level topics.</param>
    private static void AppendTopicSection(string topicFile, XPathNavigator tocNavigator, XPathNodeIterator rootNodes, ref StringBuilder builder, Dictionary<string, string> topicIds) {
      // The builder is reused, so it is emptied before the new tree is written.
      builder.Length = 0;
      List<string> expandedUrls = new List<string>();
      // The topic is looked up by its raw Url attribute, which keeps the "html/" prefix. For
      // example, topicFile "a.htm" matches Url "html/a.htm". If nothing matches, expandedUrls
      // stays empty and only the first two levels are written.
      XPathNavigator topicNode = tocNavigator.SelectSingleNode(string.Format("//HelpTOCNode[@Url='html/{0}']", topicFile));
      if(topicNode != null) {
        XPathNavigator current = topicNode.Clone();
        current.MoveTo(topicNode);
        expandedUrls.Add(current.GetAttribute("Url", string.Empty));
        string id = current.GetAttribute("Id", string.Empty);
        // A topic that is itself a collected top-level id needs no ancestors expanded; only its
        // own Url is kept.
        if(string.IsNullOrEmpty(id) || !topicIds.ContainsKey(id)) {
          // Walk upward and collect each ancestor's Url until an ancestor's id is one of the
          // collected top-level ids. If none matches, the walk runs on to the document root. A
          // missing Id reads as an empty string, so it matches only if an empty key were
          // collected, and CollectTopicIds never adds one.
          while(current.MoveToParent()) {
            id = current.GetAttribute("Id", string.Empty);
            expandedUrls.Add(current.GetAttribute("Url", string.Empty));
            if(topicIds.ContainsKey(id)) {
              break;
            }
          }
        }
      }
      AppendTocNodes(rootNodes, ref builder, expandedUrls, 1);
    }

    /// <summary>
    /// Writes the given table of contents nodes as HTML tree nodes.
    /// </summary>
    /// <param name="nodes">The nodes to write.</param>
    /// <param name="builder">The builder that receives the HTML.</param>
    /// <param name="expandedUrls">The urls of the nodes whose children are written.</param>
    /// <param name="level">The current nesting level.</param>
    private static void AppendTocNodes(XPathNodeIterator nodes, ref StringBuilder builder, List<string> expandedUrls, int level) {
      string url, target, title;
      foreach(XPathNavigator node in nodes) {
        title = node.GetAttribute("Title", string.Empty);
        url = node.GetAttribute("Url", string.Empty);
        if(node.HasChildren) {
          if(!string.IsNullOrEmpty(url)) {
            target = " target=\"TopicContent\"";
          } else {
            // A branch without its own page links to "#" and gets no target, so clicking it only
            // expands it.
            url = "#";
            target = string.Empty;
          }
          builder.AppendFormat("<div class=\"TreeNode\">\r\n<img class=\"TreeNodeImg\" onclick=\"javascript: Toggle(this);\" src=\"../Collapsed.png\"/><a class=\"UnselectedNode\" onclick=\"javascript: return Expand(this);\" href=\"{0}\"{1}>{2}</a>\r\n<div class=\"Hidden\">\r\n",
            url.Replace("html/", string.Empty), target, HttpUtility.HtmlEncode(title));
          // Children of level-1 nodes are always written. Deeper children are written only when
          // this node's Url is on the expanded branch, so a tree at level 3 or below shows one
          // path only. The check uses the Url before "html/" is stripped, matching the form stored
          // in expandedUrls.
          if(level < 2 || expandedUrls != null && expandedUrls.IndexOf(url) >= 0) {
            AppendTocNodes(node.Select("*"), ref builder, expandedUrls, level + 1);
          }
          // The Hidden container is closed even when no children were written, so every TreeNode
          // div stays balanced.
          builder.Append("</div>\r\n</div>\r\n");
        } else {
          if(string.IsNullOrEmpty(url)) {
            // A leaf without a Url still gets a link so the tree markup stays uniform.
            url = "about:blank";
          }
          builder.AppendFormat("<div class=\"TreeItem\">\r\n<img src=\"../Item.gif\"/><a class=\"UnselectedNode\" onclick=\"javascript: return SelectNode(this);\" href=\"{0}\" target=\"TopicContent\">{1}</a>\r\n</div>\r\n",
            url.Replace("html/", string.Empty), HttpUtility.HtmlEncode(title));
        }
      }
    }

    /// <summary>
    /// Cleans the default output folder when the theme changes.
    /// </summary>
    /// <param name="sender">sender</param>
    /// <param name="e">e</param>
    private void OnThemeChanged(object sender, EventArgs e) {
      if(defaultOutputDirectory != null) {
        bool cleanHelpFileIntermediates = ((IPropertyService)ServiceManager.Services.GetService(
          typeof(IPropertyService))).GetProperty("CleanHelpFileIntermediates", true);

        if(cleanHelpFileIntermediates) {
          FileUtilityService.DeleteFilesFromDirectory(new DirectoryInfo(defaultOutputDirectory));
        }

        // The field is cleared even when the property turns deletion off.
        defaultOutputDirectory = null;
      }
    }

    /// <summary>
    /// Cleans the created intermediates
    /// </summary>
    /// <param name="sender">sender</param>
    /// <param name="e">e</param>
    void OnSolutionClosed(object sender, SolutionEventArgs e) {
      CleanupTempFolders();
    }

    /// <summary>
    /// Handles the tick event.
    /// </summary>
    /// <param name="sender">sender</param>
    /// <param name="e">e</param>
    private void OnWaitTimerTick(object sender, EventArgs e) {
      // The timer is stopped and unsubscribed so this handler runs only once per subscription.
      progressTimer.Enabled = false;
      progressTimer.Tick -= new EventHandler(OnWaitTimerTick);
      if(waitDialog != null) {
        waitDialog.Close();
        // Lets the closed dialog's window go away before processing continues.
        Application.DoEvents();
        waitDialog = null;
      }
    }

    /// <summary>
    /// Determines whether an IDictionary&lt;Object, StringBuilder&gt; contains only namesaces as keys.
    /// </summary>
    /// <param name="namespacesAndCode">The IDictionary&lt;Object, StringBuilder&gt; to check.</param>
    /// <returns>
    /// 	<see langword="true"/> if the IDictionary&lt;Object, StringBuilder&gt; contains only namesaces as keys; otherwise <see langword="false"/>.
    /// </returns>
    private bool HasOnlyNamespaces(IDictionary<object, StringBuilder> namespacesAndCode) {
      // An empty dictionary returns true.
      foreach (object key in namespacesAndCode.Keys) {
        if(!(key is INamespace) && !(key is CodeNamespace)) {
          return false;
        }
      }
      UnhandledExceptionManager.LogHandler("HasOnlyNamespaces: true");
      return true;
    }

    #endregion

    #region In Use

    /// <summary>
    /// Cleans the created intermediates
    /// </summary>
    void CleanupTempFolders() {
      // Exceptions are swallowed so a failing delete cannot interrupt solution close or service
      // unload.
      try {
        if (defaultOutputDirectory != null) {
          bool cleanHelpFileIntermediates = ((IPropertyService)ServiceManager.Services.GetService(
            typeof(IPropertyService))).GetProperty("CleanHelpFileIntermediates", true);

          if(cleanHelpFileIntermediates) {
            FileUtilityService.DeleteFilesFromDirectory(new DirectoryInfo(defaultOutputDirectory));
          }

          // The field is cleared even when the property turns deletion off, so the folder is never
          // cleaned again by this service.
          defaultOutputDirectory = null;
        }

        if (modernOutputDirectory != null) {
          bool cleanHelpFileIntermediates = ((IPropertyService)ServiceManager.Services.GetService(
            typeof(IPropertyService))).GetProperty("CleanHelpFileIntermediates", true);

          if(cleanHelpFileIntermediates) {
            FileUtilityService.DeleteFilesFromDirectory(new DirectoryInfo(modernOutputDirectory));
          }

          modernOutputDirectory = null;
        }

        if (flatOutputDirectory != null) {
          bool cleanHelpFileIntermediates = ((IPropertyService)ServiceManager.Services.GetService(
            typeof(IPropertyService))).GetProperty("CleanHelpFileIntermediates", true);

          if(cleanHelpFileIntermediates) {
            FileUtilityService.DeleteFilesFromDirectory(new DirectoryInfo(flatOutputDirectory));
          }

            flatOutputDirectory= null;
          }

          if (commentsDocument != null) {
            commentsDocument = null;
          }

          if (contentDocument != null) {
            contentDocument = null;
          }

          if (sandboxDomain != null) {
            sandboxDomain = null;
          }
        } catch(Exception) {
      }
    }

    internal static string GetUniqueHelpFolder(bool forceDefault) {
      // This overload always uses the standard folder name format.
      return GetUniqueHelpFolder(false, false, forceDefault, false);
    }

    /// <summary>
    /// Determines whether the temporary folder can be reached through its administrative share.
    /// </summary>
    /// <returns>True if the share exists; otherwise false.</returns>
    internal static bool IsTempFolderShared() {
      try {
        return Directory.Exists(string.Format("\\\\127.0.0.1\\{0}", GetTempFolderPath(false).Replace(":", "$")));
      } catch(Exception) {
      }
      return false;
    }

    static string GetTempFolderPath(bool forceDefault) {
      string sysTempName = Path.GetTempPath();
      string tempRoot = ((IPropertyService)ServiceManager.Services.GetService(
          typeof(IPropertyService))).GetProperty("TempFolderPath", sysTempName);

      // An empty setting or the literal text "%TEMP%" means the system temp path is used.
      if (string.IsNullOrEmpty(tempRoot) || tempRoot.Equals("%TEMP%")) {
        tempRoot = sysTempName;
      } else if(!Directory.Exists(tempRoot)) {
        //try to create the user defined folder; an illegal path format throws
        try {
          // An invalid path format throws here, and that is ignored. The Directory.Exists check
          // below decides whether to fall back.
          DirectoryInfo di = Directory.CreateDirectory(tempRoot);
        } catch(Exception) {
        }


        if(!Directory.Exists(tempRoot)) {
          string errMessage = string.Format("User defined TEMP folder {0} does not exist - using the system %TEMP%", tempRoot);
          UnhandledExceptionManager.LogHandler(errMessage);

          // forceDefault only decides whether the user is told about the fallback. The system temp
          // path is used either way.
          if(forceDefault) {
            try {
              HelpOutput.PromptOutputString(errMessage);
            } catch(Exception) {
            }

            // There was a problem with the user defined TEMP folder and must use the default
          }

          tempRoot = sysTempName;
        } else {
          UnhandledExceptionManager.LogHandler(string.Format("User defined TEMP folder {0}", tempRoot));
        }
      } else {
        UnhandledExceptionManager.LogHandler(string.Format("User defined TEMP folder {0}", tempRoot));
      }
      return tempRoot;
    }

    internal static string GetUniqueHelpFolder(bool isPreview, bool isWysiwyg, bool forceDefault, bool isCCPreview) {
      int intermediatesFolderCounter = 1;
      string baseFolder = GetTempFolderPath(forceDefault);
      string tempFolderName = string.Empty;

      // The counter starts at 1 and rises until a name is found that does not exist yet. Invariant
      // culture keeps the number's digits the same under any UI culture.
      if(isPreview) {
        // create a unique temp folder name
        do {
          tempFolderName = Path.Combine(baseFolder, string.Format(CultureInfo.InvariantCulture,
            HelpDocumentationBuilder.PreviewTypeNameFormat,
            intermediatesFolderCounter++));
        } while(Directory.Exists(tempFolderName));
      } else if(isWysiwyg) {
        // create a unique temp folder name
        do {
          tempFolderName = Path.Combine(baseFolder, string.Format(CultureInfo.InvariantCulture,
            HelpDocumentationBuilder.WysiwygTypeNameFormat,
            intermediatesFolderCounter++));
        } while(Directory.Exists(tempFolderName));
      } else if (isCCPreview) {
        do {
          tempFolderName = Path.Combine(baseFolder, string.Format(CultureInfo.InvariantCulture,
            HelpDocumentationBuilder.CcPreviewTypeNameFormat,
            intermediatesFolderCounter++));
        } while (Directory.Exists(tempFolderName));
      } else {
        // create a unique temp folder name
        do {
          tempFolderName = Path.Combine(baseFolder, string.Format(CultureInfo.InvariantCulture,
            HelpDocumentationBuilder.StandardTypeNameFormat,
            intermediatesFolderCounter++));
        } while(Directory.Exists(tempFolderName));
      }
      DirectoryInfo di = Directory.CreateDirectory(tempFolderName);
      return tempFolderName;
    }

    /// <summary>
    /// Adds the theme data.
    /// </summary>
    /// <param name="tempFolderName">Temporary folder's name.</param>
    /// <returns>True if the data could be added; otherwise false.</returns>
    static bool ApplyHtmlHelpTheme(string tempFolderName) {
      return ApplyHtmlHelpTheme(tempFolderName, null);
    }

    static bool ApplyHtmlHelpTheme(string tempFolderName, string defaultTheme) {
      bool result = false;

      Stream stream = new MemoryStream(UiResources.HtmlHelp);
      // The base help package is unpacked first. The theme archive is read from the unpacked Theme
      // folder, so it can only be applied after this step.
      result = ExtractResourceFiles(tempFolderName, stream);

      if (result) {
        if(ServiceManager.Services.GetService(typeof(SolutionPropertyService)) is SolutionPropertyService
          && ((SolutionPropertyService)ServiceManager.Services.GetService(
          typeof(SolutionPropertyService))).HelpConfigurations != null) {

          string theme = ((SolutionPropertyService)ServiceManager.Services.GetService(
            typeof(SolutionPropertyService))).HelpConfigurations._helpConfigurations[
            ((SolutionPropertyService)ServiceManager.Services.GetService(
            typeof(SolutionPropertyService))).HelpConfigurations.ActiveConfiguration].Theme;
          // An explicit defaultTheme overrides the configured theme. An empty configured theme
          // falls back to "FlatGray".
          if (!string.IsNullOrEmpty(defaultTheme)) {
            theme = defaultTheme;
          } else if (string.IsNullOrEmpty(theme)) {
            theme = "FlatGray";
          }
          if (!string.IsNullOrEmpty(theme)) {
            string themeFile = Path.Combine(tempFolderName, string.Format("Theme\\{0}.theme", theme));
            // If the theme file is missing, the result of the base extraction stands. Otherwise
            // the theme extraction decides the result.
            if (File.Exists(themeFile)) {
              using(FileStream themeStream = File.Open(themeFile, FileMode.Open, FileAccess.Read, FileShare.Read)) {
                result = ExtractResourceFiles(tempFolderName, themeStream);
              }
            }
          }
        }
      }

      return result;
    }

    static bool ApplyWysiwygTheme(string tempFolderName, string defaultTheme) {
      bool result = false;

      Stream stream = new MemoryStream(UiResources.HtmlHelpWYSIWYG);
      result = ExtractResourceFiles(tempFolderName, stream);

      if (result) {
        // The WYSIWYG package never reads the solution configuration; a theme is applied only when
        // defaultTheme is given.
        string theme = null;
          if (!string.IsNullOrEmpty(defaultTheme)) {
            theme = defaultTheme;
          }
          if (!string.IsNullOrEmpty(theme)) {
            string themeFile = Path.Combine(tempFolderName, string.Format("Theme\\{0}.theme", theme));
            if (File.Exists(themeFile)) {
              using(FileStream themeStream = File.Open(themeFile, FileMode.Open, FileAccess.Read, FileShare.Read)) {
                result = ExtractResourceFiles(tempFolderName, themeStream);
              }
            }
          }
      }

      return result;
    }

    /// <summary>
    /// Extracts the resource files.
    /// </summary>
    /// <param name="tempFolderName">Temporary folder's name.</param>
    /// <param name="resourceStream">Resource stream to write.</param>
    /// <returns>True if the asset could be written; otherwise false.</returns>
    static bool ExtractResourceFiles(string tempFolderName, Stream resourceStream) {
      return ExtractZipStream(tempFolderName, resourceStream, false);
    }
    #endregion

    #endregion
  }
}
