/*
 * Flags a non-web project whose assembly-level attribute sections sit in a source file other than
 * an AssemblyInfo or global-suppressions file, and offers to move or comment out that section.
 * Check walks the sections of project.AssemblyInfo, stores the first offending section in
 * _attributeSection and points the displayed element at it. The description properties, the
 * correction options and both Correct paths read that field, so they give empty text or false
 * until Check has found a section. Correct sends option 0 to Correct_0, which moves the section,
 * and option 1 to Correct_1, which comments it out. The move is refused when an attribute of the
 * same type already exists in another file.
 */
using System;
using System.Globalization;
using System.IO;

using TalreLio.CodeItRight.Sdk.Core.Exceptions;
using TalreLio.CodeItRight.Sdk.Core.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Utils;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.CodeItRight.Rules.Design
{
   [Serializable]
   [Category("TalreLio.Design")]
   [ModificationDate("06/22/2011")]
   public class DoNotPlaceAssemblyAttributesOutsideOfAssemblyInfoFile : TalreLioDesignRuleBase
   {
      #region Constants
      private const string TITLE = "Do not place assembly attributes outside of AssemblyInfo file";
      private const SeverityLevel SEVERITY = SeverityLevel.Warning;
      private const RuleScopes SCOPES = RuleScopes.DesignLogical;
      private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Project;
      #endregion
      #region Properties
      /// <summary>
      /// Section found by the last Check that returned true, or null before that. Every property
      /// and correction below reads it, so their output describes that one section.
      /// </summary>
      private IAttributeSectionInfo _attributeSection;
      #region Overridable
      /// <summary>
      /// Entry order matters: the switch in Correct maps entry 0 to Correct_0 (move) and entry 1 to
      /// Correct_1 (comment out). The list is empty when no section is stored.
      /// </summary>
      public override string[] AutoCorrectionOptions
      {
         get
         {
            IProjectInfo project = Element as IProjectInfo;
            if (project != null && _attributeSection != null)
            {
               string attributesText = SecurityRuleUtilities.GetAttributesText(_attributeSection.GetAttributes());
               return new string[2] {string.Format(CultureInfo.InvariantCulture,
                  "Move assembly-level attribute \"{0}\" to the AssemblyInfo file", attributesText),
                  "Comment out the attribute section"};
            }

            return new string[0];
         }
      }
      public override string ID
      {
         get { return "DE00021"; }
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
               if (project != null && _attributeSection != null)
               {
                  string attributesText = SecurityRuleUtilities.GetAttributesText(_attributeSection.GetAttributes());
                  return GetDesignRulesViolationDescription(attributesText);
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
               if (project != null && _attributeSection != null)
               {
                  string attributesText = SecurityRuleUtilities.GetAttributesText(_attributeSection.GetAttributes());
                  return GetDesignRulesFixDescription(attributesText);
               }
            }

            return string.Empty;
         }
      }
      #endregion
      #endregion
      #region Methods
      /// <summary>
      /// Returns true at the first qualifying section, so one call reports at most one section even
      /// when several files hold assembly attributes.
      /// </summary>
      public override bool Check(IElementInfo element)
      {
         IProjectInfo project = element as IProjectInfo;
         if (project != null)
         {
            // If project is not web project check project file name and assembly info file name
            // if it's not then return true to display it on the grid else return false
            if (RuleUtilities.IsAspProject(project))
            {
               return false;
            }

            IAssemblyInfo assemblyInfo = project.AssemblyInfo;
            if (assemblyInfo != null)
            {
               IAttributeSectionInfo[] attributeSections = assemblyInfo.GetAttributes();
               if (attributeSections != null)
               {
                  for (int n = 0; n < attributeSections.Length; n++)
                  {
                     IAttributeSectionInfo attributeSection = attributeSections[n];
                     IProjectFileInfo projectFile = attributeSection.ProjectFile;
                     // A section whose file is not on disk is skipped rather than flagged.
                     if (projectFile != null && System.IO.File.Exists(projectFile.FullName))
                     {
                        // The name is compared lower-cased, without folder or extension.
                        // "Properties\AssemblyInfo.cs" gives "assemblyinfo" and
                        // "GlobalSuppressions.cs" gives "globalsuppressions", and both are exempt.
                        // "Program.cs" gives "program" and goes on to the checks below.
                        string projectFileName = Path.GetFileNameWithoutExtension(projectFile.FullName).ToLower();
                        if (projectFileName != "assemblyinfo" &&
                           projectFileName != "globalsuppression" &&
                           projectFileName != "globalsuppressions")
                        {
                           // A longer name ending in "assemblyinfo", such as "MyAssemblyInfo.cs"
                           // (14 characters against 12), ends the whole check with false instead
                           // of moving on. Once such a file is reached, no section of this project
                           // is reported.
                           if (projectFileName.Length > "assemblyinfo".Length &&
                              projectFileName.EndsWith("assemblyinfo"))
                           {
                              return false;
                           }

                           IAttributeInfo[] attributes = attributeSection.GetAttributes();
                           // An empty section is passed over; only a section with at least one
                           // attribute is stored and shown.
                           if (attributes != null && attributes.Length > 0)
                           {
                              _attributeSection = attributeSection;
                              SetDisplayedElement(_attributeSection);
                              _canCorrect = false;
                              return true;
                           }
                        }
                     }
                  }
               }
            }
         }

         return false;
      }
      /// <summary>
      /// Each attribute is first looked up elsewhere in the assembly. A duplicate aborts the move
      /// with a CirCorrectException after setting SelectedCorrectionIndex to 1, the comment-out
      /// option, and the section is left as it was.
      /// </summary>
      private bool Correct_0(IElementInfo elementInfo)
      {
         IProjectInfo project = elementInfo as IProjectInfo;
         if (project != null && _attributeSection != null)
         {
            IAttributeInfo[] attributes = _attributeSection.GetAttributes();
            if (attributes != null)
            {
               for (int n = 0; n < attributes.Length; n++)
               {
                  IAttributeInfo attributeInfo = attributes[n];
                  if (ProjectAlreadyHasTheAttribute(project, _attributeSection.ProjectFile, attributeInfo))
                  {
                     SelectedCorrectionIndex = 1;
                     throw new CirCorrectException(
                        string.Format(CultureInfo.InvariantCulture, "Assembly already has \"{0}\" attribute.", attributeInfo.Name));
                  }
               }
            }

            // Reached only when no attribute in the section is duplicated elsewhere; the SDK moves
            // the stored section.
            _attributeSection.MoveToAssemblyInfo();
            return true;
         }

         return false;
      }
      /// <summary>
      /// Comments the stored section out where it is. No duplicate check is needed here because
      /// nothing is added to another file.
      /// </summary>
      private bool Correct_1(IElementInfo elementInfo)
      {
         IProjectInfo project = elementInfo as IProjectInfo;
         if (project != null && _attributeSection != null)
         {
            _attributeSection.Comment();
            return true;
         }

         return false;
      }
      #endregion
      #region Constructors
      public DoNotPlaceAssemblyAttributesOutsideOfAssemblyInfoFile()
      {
         Title = TITLE;
         Severity = SEVERITY;
         Targets = AvailableTargets; 
         Scopes = SCOPES;
      }
      #endregion
      #region IRule Implementation
      /// <summary>
      /// Base Correct runs first. Any index other than 0 or 1 returns false without touching code.
      /// </summary>
      public override bool Correct(int correctionOptionIndex)
      {
         base.Correct(correctionOptionIndex);

         switch (correctionOptionIndex)
         {
            case 0:
               return Correct_0(Element);
            case 1:
               return Correct_1(Element);
         }

         return false;
      }
      #endregion
      #region Private Methods
      /// <summary>
      /// Scans every attribute of every section in the assembly for one whose type has the same
      /// fully qualified name as attributeInfo's and whose section lives in a file other than
      /// projectFileInfo. SuppressMessageAttribute entries never count as a match, so repeated
      /// suppressions do not block the move.
      /// </summary>
      private bool ProjectAlreadyHasTheAttribute(IProjectInfo projectInfo, IProjectFileInfo projectFileInfo, 
         IAttributeInfo attributeInfo)
      {
         ITypeInfo attributeType = attributeInfo.GetType();
         if (attributeType != null)
         {
            // CaseSensitive is passed negated as the ignore-case argument. In a case-sensitive
            // project "system.CLSCompliantAttribute" does not match
            // "System.CLSCompliantAttribute"; otherwise it does.
            bool ignoreCase = projectInfo.CaseSensitive;
            IAssemblyInfo assemblyInfo = projectInfo.AssemblyInfo;
            if (assemblyInfo != null)
            {
               IAttributeSectionInfo[] attributeSections = assemblyInfo.GetAttributes();
               if (attributeSections != null)
               {
                  for (int n = 0; n < attributeSections.Length; n++)
                  {
                     IAttributeSectionInfo attributeSection = attributeSections[n];
                     IAttributeInfo[] attributes = attributeSection.GetAttributes();
                     if (attributes != null)
                     {
                        for (int m = 0; m < attributes.Length; m++)
                        {
                           IAttributeInfo attribute = attributes[m];
                           ITypeInfo suppressMessageAttributeType = attribute.GetType();
                           if (suppressMessageAttributeType == null || String.Compare("System.Diagnostics.CodeAnalysis.SuppressMessageAttribute",
                              suppressMessageAttributeType.FullyQualifiedName, !ignoreCase, CultureInfo.InvariantCulture) != 0)
                           {
                              // Requiring CompareTo to be non-zero excludes the section's own
                              // file, so the attributes being moved are not counted as duplicates
                              // of themselves.
                              if (suppressMessageAttributeType != null && String.Compare(attributeType.FullyQualifiedName,
                                 suppressMessageAttributeType.FullyQualifiedName, !ignoreCase, CultureInfo.InvariantCulture) == 0 &&
                                 attribute.ParentAttributeSectionInfo != null && attribute.ParentAttributeSectionInfo.ProjectFile != null &&
                                 attribute.ParentAttributeSectionInfo.ProjectFile.CompareTo(projectFileInfo) != 0)
                              {
                                 return true;
                              }
                           }
                        }
                     }
                  }
               }
            }
         }

         return false;
      }
      #endregion
   }
}
