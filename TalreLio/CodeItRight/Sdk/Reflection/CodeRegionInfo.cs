/*
 * Keeps a small serializable record of a preprocessor region: its name, its position in the file's
 * region list and the owning project file. It reaches the parsed code only on demand. GetPPRegion
 * finds the live region again by loading the project file, asking the parser service for its
 * compilation unit and indexing the unit's region list with the stored position. Both reading the
 * raw code and renaming go through that lookup. Renaming stores the new name first and then runs a
 * save command against the region it found.
 */
namespace TalreLio.CodeItRight.Sdk.Reflection
{
   using System;

   using TalreLio.CodeItRight.Sdk.Commands;
   using TalreLio.CodeItRight.Sdk.Core.Exceptions;
   using TalreLio.CodeItRight.Sdk.Core.Reflection;
   using TalreLio.CodeObjectModel.Reflection;
   using TalreLio.Core.Services;

   [Serializable()]
   public class CodeRegionInfo : ElementInfo, ICodeRegionInfo
   {
      #region Private Instance Members
      string             _name;
      /// <summary>
      /// Position in the compilation unit's region list. GetPPRegion uses it as the only key, so it
      /// must still match the parsed file when the region is read or renamed.
      /// </summary>
      int                _index;
      IProjectFileInfo   _projectFileInfo;
      #endregion    // Private Instance Members


      internal IProjectFileInfo ProjectFileInfo
      {
         get { return (_projectFileInfo); }
      }


      internal int Index
      {
         get { return (_index); }
      }


      #region Constructors
      /// <summary>
      /// Copies only the name and index from the parsed region and keeps no reference to the region
      /// object itself.
      /// </summary>
      public CodeRegionInfo(IPPRegion ppRegion, IProjectFileInfo projectFileInfo)
      {
         _name = ppRegion.Name;
         _index = ppRegion.Index;
         _projectFileInfo = projectFileInfo;
      }
      #endregion


      #region ICodeRegionInfo Implementation
      string ICodeRegionInfo.Name
      {
         get { return (_name); }
         set
         {
            // Stored before the save runs. Assigning null therefore makes SetCodeRegionName skip
            // the save, while the stored name still becomes null.
            _name = value;

            SetCodeRegionName(_name);
         }
      }


      string ICodeRegionInfo.RawCode
      {
         get
         {
            IProjectFile projectFile;

            IPPRegion ppRegion = GetPPRegion(out projectFile);

            if ((ppRegion != null) && (ppRegion.Region != null))
            {
               // EndColumn is set on the result of Clone rather than on ppRegion.Region itself.
               IRegion  region = ppRegion.Region.Clone();

               region.EndColumn = 0;

               return (FileUtilityService.GetProjectFileRegionContent(projectFile, region));
            }

            // Null when the project file, compilation unit or indexed region can't be found, or
            // when the region has no Region.
            return (null);
         }
      }
      #endregion ICodeRegionInfo Implementation


      #region Protected Members
      /// <summary>
      /// Returns only 0 or -1, so it tests equality and does not order. A match needs the same
      /// name, the same index and a project file comparing as 0. The other object is cast to
      /// CodeRegionInfo, so it must be this class or derive from it. A record with no project file
      /// matches nothing, not even itself.
      /// </summary>
      protected override int CompareTo(IElementInfo elementInfo)
      {
         ICodeRegionInfo value = elementInfo as ICodeRegionInfo;

         if ((value != null) &&
             (value.Name == _name) &&
             (((CodeRegionInfo)value).Index == _index) &&
             (_projectFileInfo != null) && (_projectFileInfo.CompareTo(((CodeRegionInfo)value).ProjectFileInfo) ==0)
            )
         {
            return (0);
         }

         return (-1);
      }
      #endregion Protected Members


      #region Private Helper Methods
      private IPPRegion GetPPRegion(out IProjectFile projectFile)
      {
         // The out value is set before any check, so callers get the project file even when no
         // region is returned.
         projectFile = CodeElementFactory.GetProjectFile(_projectFileInfo);

         if (projectFile != null)
         {
            IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));

            ICompilationUnit compilationUnit = parserService.GetCompilationUnitFromProjectFile(projectFile);

            if (compilationUnit != null)
            {
               PPRegionCollection ppRegions = compilationUnit.PPRegions;

               // A negative index, an empty list and an index past the end of the list are rejected.
               if ((ppRegions != null) &&
                   (compilationUnit.PPRegions.Count > 0) &&
                   (_index >= 0) && (_index < ppRegions.Count)
                  )
               {
                  return (ppRegions[_index]);
               }
            }
         }

         return (null);
      }


      private void SetCodeRegionName(string newName)
      {
         // Nothing is saved when the name is null or the region or file can't be located, and the
         // rename then has no effect on the code. The command is disposed right after Run.
         if (_name != null)
         {
            IProjectFile projectFile;

            IPPRegion ppRegion = GetPPRegion(out projectFile);

            if ((ppRegion != null) && (projectFile != null))
            {
               using (SaveCodeRegionName command = new SaveCodeRegionName(ppRegion, projectFile, newName))
               {
                  command.Run();
               }
            }
         }
      }
      #endregion
   }
}
