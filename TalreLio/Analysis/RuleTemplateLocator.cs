/*
 * Resolves template and wizard file paths for rule projects under the application directory,
 * choosing between C# and VB variants. Most methods switch on the project's code-model language
 * string, uppercased, against two fixed values: the first selects the C# file, the second the VB
 * file, and any other value yields an empty string. GetProjectTemplatePath instead looks for
 * marker text inside a kind string. AddAssemblyInfoItem adds a file to the project from a
 * template, and FindFirstCodeNamespace scans a file's code model. The class keeps no state beyond
 * constants.
 */
using System;
using EnvDTE;
using VSLangProj;
using System.IO;

namespace Analysis
{
    sealed class RuleTemplateLocator
    {
        const string UnitTestDevKitAssemblyPath = @"PublicAssemblies\UnitTestDevKit.dll";

        const string ProjectTypeGuid = "{E6FDF8BF-F3D1-11D4-8576-0002A516ECE8}";

        const string DefaultTemplatePath = "";
        const string CSharpRuleTemplate = "Templates\\Rule.cs.template";
        const string VBRuleTemplate = "Templates\\Rule.vb.template";

        const string CSharpProjectTemplate = @"Templates\CustomRules.csproj";
        const string VBProjectTemplate = @"Templates\CustomRules.vbproj";

        const string CSharpAddRuleWizard =
            @"Templates\CSharpProjectItems\CSharpAddRuleClassWizard.vsz";

        const string VBAddRuleWizard =
            @"Templates\VBProjectItems\VBAddRuleClassWizard.vsz";

        const string TestSuiteWizardTemplateFileName = "TestSuiteWizard.vsz";

        const string RuleItemName = "Rule";

        const string CSharpExtension = ".cs";
        const string VBExtension = ".vb";

        /// <summary>
        /// The kind is searched, ignoring case, for "CSPROJ" and then for "VBPROJ", and the first
        /// hit wins, so a string holding both gets the C# project template. Because the test is
        /// greater than zero, a match at the very first character does not count and gives an empty
        /// string.
        /// </summary>
        internal static string GetProjectTemplatePath(string kind)
        {

            string projName = VBAddRuleWizard;


            if (kind.IndexOf("CSPROJ", StringComparison.OrdinalIgnoreCase) > 0)
            {
                projName = CSharpProjectTemplate;

            }
            else if (kind.IndexOf("VBPROJ", StringComparison.OrdinalIgnoreCase) > 0)
            {
                projName = VBProjectTemplate;

            }
            else
            {
                return string.Empty;
            }

            if (projName.Length > 0)
            {
                return Path.Combine(TalreLio.Core.Constants.ApplicationDirectory, projName);
            }

            return string.Empty;
        }

        internal static string GetRuleTemplatePath(Project thisProject)
        {
            string template = string.Empty;

            // Uppercasing lets a lowercase form of either language value still hit its case label.
            switch (thisProject.CodeModel.Language.ToUpperInvariant())
            {
                case "{B5E9BD34-6D3E-4B5D-925E-8A43B79820B4}":
                    template = CSharpRuleTemplate;
                    break;
                case "{B5E9BD33-6D3E-4B5D-925E-8A43B79820B4}":
                    template = VBRuleTemplate;
                    break;
                default:
                    return string.Empty;
            }

            // Only the two matched cases reach this point, and both set a non-empty relative path,
            // which is then joined to the application directory.
            if (template.Length > 0)
            {
                return Path.Combine(TalreLio.Core.Constants.ApplicationDirectory, template);
            }
            return string.Empty;
        }

        internal static void AddAssemblyInfoItem(Project thisProject)
        {

            string ext = string.Empty;
            // The same two-way language choice as above, but it yields a file extension instead of
            // a template name.
            switch (thisProject.CodeModel.Language.ToUpperInvariant())
            {
                case "{B5E9BD34-6D3E-4B5D-925E-8A43B79820B4}":
                    //Detect the selected language and add the project items
                    ext = CSharpExtension;
                    break;
                case "{B5E9BD33-6D3E-4B5D-925E-8A43B79820B4}":
                    ext = VBExtension;
                    break;
                default:
                    ext = string.Empty;
                    break;
            }

            string template = string.Empty;
            if (ext.Length > 0)
            {
                // For ext ".cs" this builds "Templates\AssemblyInfo.cs.template", which is then
                // joined to the application directory.
                var templateFile = string.Concat(@"Templates\AssemblyInfo", string.Concat(ext, ".template"));
                template = Path.Combine(TalreLio.Core.Constants.ApplicationDirectory, templateFile);
            }

            // The new item is named "AssemblyInfo" plus the extension, for example
            // "AssemblyInfo.vb" in a VB project.
            var assemblyInfoFile = thisProject.ProjectItems.AddFromTemplate(template, string.Concat("AssemblyInfo", ext));


        }

        
        /// <summary>
        /// Returns the first top-level namespace in the item's file code model, or null when the
        /// item, its code model or such a namespace is missing. Nested elements are not searched.
        /// </summary>
        internal static CodeNamespace FindFirstCodeNamespace(ProjectItem prjItem)
        {
            if (prjItem != null)
                if (prjItem.FileCodeModel != null)
                {
                    var fcm = prjItem.FileCodeModel;
                    // EnvDTE code element collections are 1-based, so the loop runs from 1 to
                    // Count inclusive.
                    for (int i = 1; i <= fcm.CodeElements.Count; i++)
                    {
                        var currentele = fcm.CodeElements.Item(i);

                        if (currentele.Kind == vsCMElement.vsCMElementNamespace)
                        {
                            return (CodeNamespace)currentele;
                        }
                    }
                }
            return null;
        }

        internal static string GetNewRuleItemPath(Project activeProject)
        {
            // The as-cast yields null when the project's automation object is not a VSProject, and
            // the method then returns an empty string.
            var vsProject = activeProject.Object as VSProject;
            string ext = string.Empty;
            switch (activeProject.CodeModel.Language.ToUpperInvariant())
            {
                case "{B5E9BD34-6D3E-4B5D-925E-8A43B79820B4}":
                    ext = CSharpExtension;
                    break;
                case "{B5E9BD33-6D3E-4B5D-925E-8A43B79820B4}":
                    ext = VBExtension;
                    break;
                default:
                    ext = string.Empty;
                    break;
            }
            if (vsProject != null)
            {
                // Asks the project for a file name based on "Rule" and the chosen extension, which
                // is empty for an unknown language.
                return vsProject.GetUniqueFilename(activeProject, RuleItemName, ext);
            }
            return string.Empty;
        }

        /// <summary>
        /// Joins the application directory with the language's add-rule wizard .vsz path, or
        /// returns an empty string for any other language.
        /// </summary>
        internal static string GetAddRuleWizardPath(_DTE dte, Project activeProject)
        {
            string fileapth = TalreLio.Core.Constants.ApplicationDirectory;
            switch (activeProject.CodeModel.Language.ToUpperInvariant())
            {
                case "{B5E9BD34-6D3E-4B5D-925E-8A43B79820B4}":
                    fileapth = Path.Combine(fileapth, CSharpAddRuleWizard);
                    break;

                case "{B5E9BD33-6D3E-4B5D-925E-8A43B79820B4}":
                    fileapth = Path.Combine(fileapth, VBAddRuleWizard);
                    break;

                default:
                    return string.Empty;
            }
            return fileapth;
        }
    }
}
