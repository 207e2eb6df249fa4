/*
 * Makes sure a Visual Studio project references the SDK assemblies listed in a static table. The
 * public entry points take a project or a code element and resolve its VSLangProj project. They
 * then pass each table row to EnsureReference, which adds any missing assembly from the installed
 * application folder.
 */
namespace Analysis
{
    using System.IO;

    internal sealed class SdkReferenceInstaller
    {
        public SdkReferenceInstaller(EnvDTE._DTE dte)
        {
            this.dte = dte;
        }

        public bool HasSdkReferences(EnvDTE.Project project)
        {
            VSLangProj.VSProject projectReference = project.Object as VSLangProj.VSProject;
            return HasSdkReferences(projectReference, project.Name);
        }

        public bool HasSdkReferences(EnvDTE.CodeElement element)
        {
            EnvDTE.Project project = element.ProjectItem.ContainingProject;
            VSLangProj.VSProject projectReference = element.ProjectItem.ContainingProject.Object as VSLangProj.VSProject;

            return HasSdkReferences(projectReference, project.Name);
        }

        private bool HasSdkReferences(VSLangProj.VSProject project, string projectName)
        {
            // Length counts every cell of the two-column table, so halving it gives the row count:
            // 4 cells / 2 = 2 iterations.
            for (int i = 0; i < SdkReferences.Length / 2; ++i)
            {
                EnsureReference(project, projectName,
                    SdkReferences[i, 0],
                    SdkReferences[i, 1]);
            }

            return true;
        }

        public bool EnsureReference(VSLangProj.VSProject project, string projectName,
            string assemblyName, string publicKey)
        {
            // An existing reference counts as a match only when both its name and its public key
            // token equal the row's values.
            foreach (VSLangProj.Reference reference in project.References)
            {
                if (reference.Name == assemblyName &&
                    reference.PublicKeyToken == publicKey)
                {
                    return true;
                }
            }

            try
            {
                // The file added is the assembly name plus ".dll" in the installation folder, and
                // any exception from the add is reported as false.
                VSLangProj.Reference newSdkReference = project.References.Add(Path.Combine(TalreLio.Core.Services.FileUtilityService.InstalledAppPath, assemblyName + ".dll"));
            }
            catch
            {
                return false;
            }

            return true;
        }

        private EnvDTE._DTE dte;

        /// <summary>
        /// Each row holds an assembly name in column 0 and its public key token in column 1.
        /// </summary>
        private static readonly string[,] SdkReferences;

        static SdkReferenceInstaller()
        {
            SdkReferences = new string[,]
            {
                { "TalreLio.CodeItRight.Sdk.Core", "79bc0db9740a5f04" },
                { "TalreLio.CodeItRight.Sdk", "13f8782c0c88b510" }
            };
        }
    }
}
