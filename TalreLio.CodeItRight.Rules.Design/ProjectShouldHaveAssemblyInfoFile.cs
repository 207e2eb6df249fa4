/*
 * Flags a non-ASP project that has an assembly model but no project file named AssemblyInfo.cs
 * (AssemblyInfo.vb for VB.NET), and offers to add one. Check compares each project file's Name
 * with that name, ignoring case. The only correction, Correct_0, works from the project file's
 * folder and first checks that the file and the folder exist. It then calls AddAssemblyInfo when
 * the assembly has no attribute sections, or else adds an AssemblyInfo file path beside the
 * project file. AutoCorrectionOptions offers the fix only when the project file exists, which is
 * Correct_0's first precondition.
 */
using System;
using System.Globalization;
using System.IO;

using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Utils;

namespace TalreLio.CodeItRight.Rules.Design
{
   [Serializable]
   [Category("TalreLio.Design")]
   [ModificationDate("02/10/2010")]
   public class ProjectShouldHaveAssemblyInfoFile : TalreLioDesignRuleBase
   {
      #region Constants
      private const string AssemblyInfoFileName = "AssemblyInfo";
      private const string TITLE = "Project should have AssemblyInfo file";
      private const SeverityLevel SEVERITY = SeverityLevel.CriticalWarning;
      private const RuleScopes SCOPES = RuleScopes.DesignLogical;
      private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Project;
      #endregion
      #region Fields
      #endregion
      #region Properties
      /// <summary>
      /// The option needs a non-null AssemblyInfo and a project file present on disk. Correct_0
      /// checks the file again and throws if it has gone.
      /// </summary>
      public override string[] AutoCorrectionOptions
      {
         get
         {
            IProjectInfo project = Element as IProjectInfo;
            if (project != null)
            {
               IAssemblyInfo assemblyInfo = project.AssemblyInfo;
               if (assemblyInfo != null && project.FileName != null && System.IO.File.Exists(project.FileName))
               {
                  return new string[] {string.Format(CultureInfo.InvariantCulture,
                     "Add AssemblyInfo file to the \"{0}\" assembly", assemblyInfo.Name)};
               }
            }

            return new string[0];
         }
      }
      #region Overridable
      public override string ID
      {
         get { return "DE00019"; }
      }
      public override RuleTargets AvailableTargets
      {
         get { return AVAILABLE_TARGETS; }
      }
      public override string ViolationDescription
      {
         get 
         {
            if (Element != null)
            {
               IProjectInfo project = Element as IProjectInfo;
               if (project != null)
               {
                  return GetDesignRulesViolationDescription(project.Name);
               }
            }

            return string.Empty;
         }
      }
      public override string CorrectDescription
      {
         get
         {
            if (Element != null)
            {
               IProjectInfo project = Element as IProjectInfo;
               if (project != null)
               {
                  return GetDesignRulesFixDescription(project.Name);
               }
            }

            return string.Empty;
         }
      }
      #endregion
      #endregion
      #region Methods
      public override bool Check(IElementInfo element)
      {
         IProjectInfo project = element as IProjectInfo;
         if (project != null)
         {
            if (RuleUtilities.IsAspProject(project))
            {
               return false;
            }

            // The expected name depends only on Language: "AssemblyInfo.vb" for VB.NET,
            // "AssemblyInfo.cs" for every other language.
            string projectFileName = "AssemblyInfo.cs";
            if (project.Language == ProjectInfoLanguage.VBNet)
            {
               projectFileName = "AssemblyInfo.vb";
            }
            
            IAssemblyInfo assemblyInfo = project.AssemblyInfo;
            if (assemblyInfo != null)
            {
               IProjectFileInfo[] projectFiles = project.GetProjectFiles();
               if (projectFiles != null)
               {
                  // The length test filters before the compare. With "AssemblyInfo.cs" (15
                  // characters), "MyAssemblyInfo.cs" (17) is rejected without comparing.
                  // "assemblyinfo.CS" matches because the compare ignores case.
                  int projectFileNameLength = projectFileName.Length;
                  for (int n = 0; n < projectFiles.Length; n++) 
                  {
                     IProjectFileInfo projectFile = projectFiles[n];
                     string fileName = projectFile.Name;
                     if (fileName != null && fileName.Length == projectFileNameLength 
                        && string.Compare(projectFile.Name, projectFileName, true) == 0)
                     {
                        return false;
                     }
                  }

                  // An empty file list also reaches this point and is flagged. A null list or a
                  // null AssemblyInfo leaves the project unflagged.
                  _canCorrect = false;
                  return true;
               }
            }
         }

         return false;
      }
      private bool Correct_0(IElementInfo elementInfo)
      {
         IProjectInfo project = elementInfo as IProjectInfo;
         if (project != null)
         {
            string projectFileName = project.FileName;
            if (projectFileName == null || !System.IO.File.Exists(projectFileName))
            {
               throw new CirCorrectException(string.Format("Internal error - Project \"{0}\" file name not exist.",
                  project.Name));
            }

            // The folder holding the project file: "src\App\App.csproj" gives "src\App", and the
            // new file path is built there rather than in a subfolder.
            string folderName = Path.GetDirectoryName(projectFileName);
            if (!Directory.Exists(folderName))
            {
               throw new CirCorrectException(String.Format("Internal error - Directory \"{0}\" not exist.", folderName));
            }

            bool hasAttribute = false;
            IAssemblyInfo assemblyInfo = project.AssemblyInfo;
            if (assemblyInfo != null)
            {
               IAttributeSectionInfo[] attributeSections = assemblyInfo.GetAttributes();
               // A null or empty section array leaves hasAttribute false, and that selects the
               // AddAssemblyInfo branch below.
               if (attributeSections != null && attributeSections.Length > 0)
               {
                  hasAttribute = true;
               }
            }

            // With no attribute sections the SDK's AddAssemblyInfo is used. Otherwise only AddFile
            // is called, with the combined path, e.g. "src\App\AssemblyInfo.cs", named by the same
            // language rule as in Check.
            if (!hasAttribute)
            {
               project.AddAssemblyInfo();
            }
            else
            {
               string fileName = "AssemblyInfo.cs";
               if (project.Language == ProjectInfoLanguage.VBNet)
               {
                  fileName = "AssemblyInfo.vb";
               }

               project.AddFile(Path.Combine(folderName, fileName));
            }

            return true;
         }

         return false;
      }
      #endregion
      #region Constructors
      public ProjectShouldHaveAssemblyInfoFile()
      {
         Title = TITLE;
         Severity = SEVERITY;
         Targets = AvailableTargets;
         Scopes = SCOPES;
      }
      #endregion
      #region IRule Implementation
      /// <summary>
      /// Base Correct runs first. Any index other than 0 returns false.
      /// </summary>
      public override bool Correct(int correctionOptionIndex)
      {
         base.Correct(correctionOptionIndex);

         switch (correctionOptionIndex)
         {
            case 0:
               return Correct_0(Element);
         }

         return false;
      }
      #endregion
   }
}
