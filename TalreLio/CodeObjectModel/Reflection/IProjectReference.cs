/*
 * Describes a reference with name, identity, kind, path, version and strong name, an Error flag
 * and a settable class table; it can update itself and report use by other projects.
 */
using System;

namespace TalreLio.CodeObjectModel.Reflection
{
  public interface IProjectReference
  {
    string Name { get; }
    string Identity { get; }
    ReferenceType ReferenceType { get; }
    string ReferencePath { get; }
    bool Error { get; }
    string Version { get; }
    string StrongName { get; }
    ClassListDictionary Classes { get; set; }

    void UpdateProjectReference();

    bool UsedInOtherProjects();
  }
}
