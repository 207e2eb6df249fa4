/*
 * Describes a loaded project: its identity (Name, Guid, UniqueName, FileName), language and case
 * sensitivity, and build settings such as configurations, signing and output type. It also holds
 * references to assemblies and other projects and its project files. It exposes property access by
 * name, two Hashtables for assembly attributes, and the state flags IsInDeferredState and
 * WasParsed. IComparable lets projects be sorted.
 */
using System;
using System.Collections;

namespace TalreLio.CodeObjectModel.Reflection
{
  public interface IProject: IComparable
  {
    string RootNamespace { get; }
    CustomStringCollection Imports { get; }
    CustomStringCollection TagPrefixes { get; }
    bool IsManaged { get; }
    /// <summary>
    /// Signing values can be set through these properties or through SetSignAssembly and
    /// SetAssemblyOriginatorKeyFile further down.
    /// </summary>
    bool SignAssembly { get; set; }
    string AssemblyOriginatorKeyFile { get; set; }
    bool Unsupported { get; }
    bool IsAspProject { get; }
    bool IsDotNetCoreProject { get; }

    /// <summary>
    /// Configurations is an untyped ArrayList, so callers must cast each item, typically to
    /// IConfiguration.
    /// </summary>
    ArrayList Configurations { get; }

    IConfiguration ActiveConfiguration { get; set; }

    string CompiledOutputName { get; }
    string AssemblyName { get; }

    bool CaseSensitive { get; }
    ProjectLanguage Language { get; }
    string FileName { get; set; }
    string DocumentationFile { get; set; }
    string StartupObject { get; set; }

    ProjectReferencesArray ReferencedAssemblies { get; }
    ProjectReferenceDictionary ReferencedProjects { get; }

    string BaseDirectory { get; }
    string Guid { get; }
    string Name { get; set; }
    string DisplayName { get; }
    string UniqueName { get; }

    ProjectFileListDictionary ProjectFiles { get; }

    void Clear();

    ISolution Solution { get; }

    bool IsContainsReferencedProject(string projectName);

    object GetProperty(string propertyName);
    void SetProperty(string propertyName, object value);

    ProjectOutputType OutputType { get; }

    Hashtable AssemblyAttributesCache { get; }
    Hashtable AssemblyAttributes { get; }

    bool IsInDeferredState { get; set; }

    void SetAssemblyOriginatorKeyFile(string fileName);
    void SetSignAssembly(bool sign);

    void CacheProperties();

    bool WasParsed { get; set; }

    void FilterProjectFilesByPatterns(string[] patterns);
    void AfterProjectLoadComplete();
  }
}
