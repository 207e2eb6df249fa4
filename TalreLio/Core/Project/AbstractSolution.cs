/*
 * Holds the shared state and lookups of a solution: its name, location, size, the
 * miscellaneous-files project and the list of projects. Subclasses supply how projects are added,
 * renamed and removed, and how the solution itself is renamed. Most lookups walk the project list
 * by index and match names without regard to case; file-name lookup uses the list's own string
 * key. Solution-wide operations such as exclusion filtering and clearing are applied to each
 * project in turn.
 */
using System;
using System.IO;
using System.Reflection;
using System.Collections.Generic;
using System.Data.Common;
using System.Runtime.CompilerServices;
using TalreLio.Core;
using TalreLio.Core.Services;
using TalreLio.Core.Utils;
using TalreLio.CodeObjectModel;
using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.Core.Project
{
  #region AbstractSolution
  
  [Serializable]
  internal abstract class AbstractSolution : ISolution
  {
    protected IProject _miscFilesProject = null;
        
    protected string _name = String.Empty;
    protected string _location = String.Empty;
    protected ProjectListDictionary _projects = new ProjectListDictionary();
    protected long _size = 0;
    
    #region AbstractSolution()
    
    protected AbstractSolution()
    {
    }
    
    #endregion

    #region Size
    
    public long Size
    {
      get
      {
        return _size;
      }
      set
      {
        _size = value;      
      }
    }
    
    #endregion
    
    #region Name
    
    public string Name
    {
      get
      {
        return _name;
      }
      set
      {
        _name = value;      
      }
    }
    
    #endregion
    
    #region DisplayName
    
    /// <summary>
    /// When the name is the path of an existing file, only its file name without extension is
    /// shown, so "C:\src\App.sln" gives "App". Any exception falls back to the raw name.
    /// </summary>
    public string DisplayName
    {
      get
      {
        if (_name != null)
        {
          try
          {
            if (File.Exists(_name))
            {
              return Path.GetFileNameWithoutExtension(_name);
            }
          }
          catch (Exception)
          {
          }
        }
        
        return _name;
      }
    }
    
    #endregion
    
    #region Location
    
    public string Location
    {
      get
      {
        // An empty location is filled from the BaseDirectory of the only project and then cached
        // in the field. With zero or several projects it stays empty. Later changes to the project
        // list do not update a cached value.
        if (StringUtility.IsEmpty(_location))
        {
          if (_projects != null)
          {
            if (_projects.Count == 1)
            {
              _location = _projects[0].BaseDirectory;
            }
          }
        }
        
        return _location;
      }
      set
      {
        _location = value;      
      }
    }
    
    #endregion
    
    #region MiscFilesProject
    
    public IProject MiscFilesProject
    {
      get
      {
        return _miscFilesProject;
      }
    }
    
    #endregion
    
    #region Projects
    
    public ProjectListDictionary Projects
    {
      get
      {
        return _projects;
      }
    }
    
    #endregion
    
    #region HasProjectNameDuplicates()
    
    public bool HasProjectNameDuplicates()
    {
      if (_projects != null)
      {
        // The dictionary uses the default comparer, so names differing only in case ("App" and
        // "app") do not count as duplicates. GetProjectByProjectName, by contrast, treats them as
        // equal and returns the first.
        Dictionary<string, string> dicProjectNames = new Dictionary<string, string>(_projects.Count);
        
        for (int x = 0, cntX = _projects.Count; x < cntX; x++)
        {
          IProject project = _projects[x];
          if (project != null)
          {
            string projectName = project.Name;
        
            if (dicProjectNames.ContainsKey(projectName))
            {
              return true;
            }
        
            dicProjectNames.Add(projectName, projectName);
          }
        }
      }
      
      return false;
    }
    
    #endregion
    
    #region GetProjectByProjectName()

    public IProject GetProjectByProjectName(string projectName)
    {
      // Returns the first project in list order whose name matches without regard to case, or null
      // when none does.
      for (int x = 0, cntX = _projects.Count - 1; x <= cntX; x++)
      {
        IProject project = _projects[x];
        if (String.Compare(project.Name, projectName, StringComparison.OrdinalIgnoreCase) == 0)
        {
          return project;
        }
      }
      
      return null;
    }
    
    #endregion
    
    #region GetProjectByProjectUniqueName()

    public IProject GetProjectByProjectUniqueName(string projectUniqueName)
    {
      if (_projects != null)
      {
        for (int x = 0, cntX = _projects.Count; x < cntX; x++)
        {
          IProject project = _projects[x];
          if (project != null)
          {
            if (String.Compare(project.UniqueName, projectUniqueName, StringComparison.OrdinalIgnoreCase) == 0)
            {
              return project;
            }
          }
        }
      }
      
      return null;
    }
    
    #endregion
    
    #region FilterProjectFilesByPatterns()

    public void FilterProjectFilesByPatterns()
    {
      ISolutionPropertyService solutionPropertyService = (ISolutionPropertyService)ServiceManager.Services.GetService(typeof(ISolutionPropertyService));
      
      if (solutionPropertyService != null)
      {
        // The setting is a "|"-separated list, such as "*.designer.cs|*.g.cs", which yields two
        // patterns. The same array is passed to every non-null project. A missing service or an
        // empty setting does nothing.
        string strExcludeFilePatterns = solutionPropertyService.GetProperty("ExcludeFilePatterns", String.Empty);
      
        if (!StringUtility.IsEmpty(strExcludeFilePatterns))
        {
          string[] excludeFilePatterns = strExcludeFilePatterns.Split(new char[] {'|'}, StringSplitOptions.RemoveEmptyEntries);
      
          if ((excludeFilePatterns != null) && (excludeFilePatterns.Length > 0))
          {
            if (_projects != null)
            {
              for (int x = 0, cntX = _projects.Count; x < cntX; x++)
              {
                IProject project = _projects[x];
              
                if (project != null)
                {
                  project.FilterProjectFilesByPatterns(excludeFilePatterns);
                }
              }
            }
          }
        }
      }
    }
    
    #endregion
    
    #region GetAllProjectFiles()

    /// <summary>
    /// Merges every project's files into one list keyed by full name. Null is returned only when
    /// the project list itself is null.
    /// </summary>
    public ProjectFileListDictionary GetAllProjectFiles()
    {
      if (_projects != null)
      {
        ProjectFileListDictionary allProjectFiles = new ProjectFileListDictionary();
    
        for (int x = 0, cntX = _projects.Count; x < cntX; x++)
        {
          IProject project = _projects[x];
          ProjectFileListDictionary projectFiles = project.ProjectFiles;
       
          if (projectFiles != null)
          {
            for (int y = 0, cntY = projectFiles.Count; y < cntY; y++)
            {
              IProjectFile projectFile = projectFiles[y];
            
              allProjectFiles.Add(projectFile.FullName, projectFile, false);
            }
          }
        }
      
        return allProjectFiles;
      }
      
      return null;
    }
    
    #endregion
    
    #region GetProjectByProjectFileName()

    public IProject GetProjectByProjectFileName(string projectFileName)
    {
      if (_projects != null)
      {
        if (projectFileName != null)
        {
          // Lookup is delegated to the project list's string indexer.
          return _projects[projectFileName];
        }
      }
      
      return null;
    }
    
    #endregion

    #region Clear()

    /// <summary>
    /// Each project clears its own contents before the list itself is emptied.
    /// </summary>
    public void Clear()
    {
      if (_projects != null)
      {
        for (int x = 0, cntX = _projects.Count; x < cntX; x++)
        {
          IProject project = _projects[x];        
          if (project != null)
          {
            project.Clear();
          }
        }
        
        _projects.Clear();
      }
    }
    
    #endregion
    
    #region AddProject(object projectIDEObject)

    /// <summary>
    /// Subclasses decide how an IDE project object becomes an IProject and is placed in the project
    /// list.
    /// </summary>
    public abstract IProject AddProject(object projectIDEObject);
    
    #endregion
    
    #region RenameProject(object projectIDEObject, string oldName)

    public abstract void RenameProject(object projectIDEObject, string oldName);

    #endregion
    
    #region RemoveProject(string projectFileName)

    public abstract void RemoveProject(string projectFileName);

    #endregion

    #region RenameSolution()
    
    public abstract void RenameSolution();
    
    #endregion
  }

  #endregion
}
