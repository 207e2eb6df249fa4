/*
 * Implements a COM-visible Visual Studio wizard that collects rule settings in a NewRuleWizard
 * dialog and produces a new rule source file. It has two entry points. Execute, the IDTWizard
 * path, fills a template into a temporary file and adds it to the active project.
 * RunWizardAndSetReplacements only fills the template engine's replacement dictionary. Both first
 * choose ProjLanguage, from the project's code model or from the file extension, because the
 * snippet, quote and operator helpers in the other part of the class read that field.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using EnvDTE;
using TalreLio.Core.Utils;
using Analysis;

using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.IO;

namespace TalreLio.CodeItRight
{
    [ComVisible(true)]
    [Guid("485FBBC1-EDFA-4775-94F3-79ED9D5CE70E")]
    [ProgId("TalreLio.CodeItRight.RuleClassWizard2005")]
    public sealed partial class RuleClassWizard : IDTWizard
    {
        /// <summary>
        /// Template placeholders; the same strings are searched for in the template text by
        /// CreateRuleClassFile and are used as dictionary keys by AddReplacements.
        /// </summary>
        private const string SAFE_NAMESPACE_NAME = "[!output SAFE_NAMESPACE_NAME]";
        private const string SAFE_CLASS_NAME = "[!output SAFE_CLASS_NAME]";
        private const string SAFE_NAME = "[!output SAFE_NAME]";
        private const string SAFE_ID = "[!output SAFE_ID]";
        private const string SAFE_TITLE = "[!output SAFE_TITLE]";
        private const string SAFE_SEVERITY = "[!output SAFE_SEVERITY]";
        private const string SAFE_SCOPES = "[!output SAFE_SCOPES]";
        private const string SAFE_STATUS = "[!output SAFE_STATUS]";
        private const string SAFE_CATEGORY = "[!output SAFE_CATEGORY]";
        private const string SAFE_AUTHOR = "[!output SAFE_AUTHOR]";
        private const string SAFE_EMAIL = "[!output SAFE_EMAIL]";
        private const string SAFE_URL = "[!output SAFE_URL]";
        private const string SAFE_AVAILABLE_TARGETS = "[!output SAFE_AVAILABLE_TARGETS]";
        private const string SAFE_VIOLATION_DESCRIPTION = "[!output SAFE_VIOLATION_DESCRIPTION]";
        private const string AUTO_CORRECTION_OPTIONS = "[!output AUTO_CORRECTION_OPTIONS]";
        private const string AUTO_CORRECTION_METHOD = "[!output AUTO_CORRECTION_METHOD]";
        private const string CORRECTION_METHOD = "[!output CORRECTION_METHOD]";
        /// <summary>
        /// Name of the project property read by GetDefaultNamespace.
        /// </summary>
        private const string DEFAULT_NAMESPACE_PROPERTY = "DefaultNamespace";

        /// <summary>
        /// Target language chosen at the start of each wizard run; it is not reset between runs, so
        /// if neither language test matches, the value from an earlier run or the enum default
        /// remains.
        /// </summary>
        private TalreLio.CodeObjectModel.Reflection.ProjectLanguage ProjLanguage;

        public void Execute(object Application, IntPtr hwndOwner, 
            ref object[] ContextParams, ref object[] CustomParams,
            ref EnvDTE.wizardResult retval)
        {
            // Only a _DTE host is handled; any other Application object skips all work yet still
            // reports success.
            EnvDTE._DTE dte = Application as EnvDTE._DTE;
            if (dte != null)
            {
                try
                {
                    Project proj = null;
                    object activeProjects = null;
                    // Reading ActiveSolutionProjects may throw; the exception is swallowed and the
                    // code falls back to the first project of the solution, whose Projects
                    // collection is 1-based.
                    try
                    {
                        activeProjects = dte.ActiveSolutionProjects;
                    }
                    catch (Exception) { }

                    Array projects = activeProjects as Array;
                    if (projects != null && projects.Length > 0)
                        proj = projects.GetValue(0) as Project;
                    else
                        proj = dte.Solution.Projects.Item(1);

                    if (proj != null)
                    {
                        // Case-insensitive match of the code model language GUID; the first GUID
                        // selects C# and the second Visual Basic, as the assignments show.
                        if (String.Compare(proj.CodeModel.Language, "{B5E9BD34-6D3E-4B5D-925E-8A43B79820B4}", true) == 0)
                            ProjLanguage = TalreLio.CodeObjectModel.Reflection.ProjectLanguage.CSharp;
                        else if (String.Compare(proj.CodeModel.Language, "{B5E9BD33-6D3E-4B5D-925E-8A43B79820B4}", true) == 0)
                            ProjLanguage = TalreLio.CodeObjectModel.Reflection.ProjectLanguage.VisualBasic;

                        string templatePath = RuleTemplateLocator.GetRuleTemplatePath(proj);

                        string targetFolder = string.Empty;
                        // ContextParams[4] carries the target folder; when the host passes none,
                        // RuleTemplateLocator supplies a default folder for new rule items.
                        if (ContextParams[4] == null)
                            targetFolder = RuleTemplateLocator.GetNewRuleItemPath(proj);
                        else
                            targetFolder = ContextParams[4].ToString();

                        // The DTE is wrapped so it can be passed as the owner of the modal dialog.
                        WinWrapper wwin = new WinWrapper();
                        wwin.applicationObject = (EnvDTE80.DTE2) dte;

                        using (NewRuleWizard frm = new NewRuleWizard(targetFolder))
                        {
                            if (frm.ShowDialog(wwin) == DialogResult.OK)
                            {
                                string defaultNamespace = GetDefaultNamespace(proj);
                                
                                // AddFromTemplate reads the temporary file, so the file may be
                                // deleted only after that call returns.
                                string templateFilePath = CreateRuleClassFile(templatePath, defaultNamespace, frm);

                                ProjectItem newItem = proj.ProjectItems.AddFromTemplate(templateFilePath, targetFolder);
                                //remove temporary file
                                File.Delete(templateFilePath);

                                SdkReferenceInstaller installer = new SdkReferenceInstaller(dte);
                                installer.HasSdkReferences(proj);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure is rethrown as a plain Exception that carries only the original
                    // message.
                    throw new Exception(ex.Message);
                }
            }
            // Success is reported even when the dialog is cancelled.
            retval = wizardResult.wizardResultSuccess;
        }

        /// <summary>
        /// Returns true only when the dialog is confirmed and the dictionary is filled without
        /// error; item wizards are recognised by the $rootname$ key, which also supplies the file
        /// name.
        /// </summary>
        public bool RunWizardAndSetReplacements(object Application, Dictionary<string, string> replacementsDictionary)
        {
            EnvDTE80.DTE2 dte = Application as EnvDTE80.DTE2;
            bool isItemWizard = replacementsDictionary.ContainsKey("$rootname$");
            // Default file name whose extension later picks the language: a project template with
            // $vblanguage$ gets .vb, any other gets .cs, and an item wizard's $rootname$ decides
            // instead.
            string fileName = "Rule1.cs";
            if (isItemWizard)
                fileName = replacementsDictionary["$rootname$"];
            else if (replacementsDictionary.ContainsKey("$vblanguage$"))
                fileName = "Rule1.vb";

            WinWrapper wwin = new WinWrapper();
            wwin.applicationObject = dte;

            using (NewRuleWizard frm = new NewRuleWizard(fileName))
            {
                if (frm.ShowDialog(wwin) == DialogResult.OK)
                {
                    try
                    {
                        // The extension decides the language, e.g. MyRule.vb selects Visual Basic;
                        // any other extension leaves ProjLanguage unchanged.
                        if (String.Compare(Path.GetExtension(fileName), ".cs", true) == 0)
                            ProjLanguage = TalreLio.CodeObjectModel.Reflection.ProjectLanguage.CSharp;
                        else if (String.Compare(Path.GetExtension(fileName), ".vb", true) == 0)
                            ProjLanguage = TalreLio.CodeObjectModel.Reflection.ProjectLanguage.VisualBasic;

                        // Each pattern chosen in the dialog becomes one numbered correction method
                        // and one switch case.
                        int correctionsCount = 0;
                        if (frm.Patterns() != null)
                            correctionsCount = frm.Patterns().Count;

                        AddReplacements(replacementsDictionary, frm, correctionsCount);

                        // Item wizards add to an existing project, so SDK references are checked
                        // there; project templates instead get $cirsdkpath$, the folder holding
                        // this assembly.
                        if (isItemWizard)
                        {
                            Project proj = null;
                            object activeProjects = null;
                            try
                            {
                                activeProjects = dte.ActiveSolutionProjects;
                            }
                            catch (Exception) { }

                            Array projects = activeProjects as Array;
                            if (projects != null && projects.Length > 0)
                                proj = projects.GetValue(0) as Project;
                            else
                                proj = dte.Solution.Projects.Item(1);

                            SdkReferenceInstaller installer = new SdkReferenceInstaller(dte);
                            installer.HasSdkReferences(proj);
                        }
                        else
                        {
                            replacementsDictionary.Add("$cirsdkpath$", GetSdkPath());
                        }
                        return true;
                    }
                    catch (Exception ex)
                    {
                        // Errors are logged and reported as false rather than propagated to the
                        // host.
                        TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler(ex);
                        return false;
                    }
                }

                // On cancel, a project template still receives all placeholders with zero
                // corrections plus the SDK path, yet the method returns false.
                if (!isItemWizard)
                {
                    AddReplacements(replacementsDictionary, frm, 0);
                    replacementsDictionary.Add("$cirsdkpath$", GetSdkPath());
                }
            }
            return false;
        }

        private static string GetSdkPath()
        {
            // The directory of the executing assembly serves as the SDK path.
            return Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
        }
    }
}
