/*
 * Loads and unloads references at solution, project or single-reference level, reporting through
 * an IDoubleProgressMonitor and StatusTickEventArgs. It also exposes an IsBusy flag, a
 * ReferenceLoaded event and GetSystemClassAssembly for a system type.
 */
using System;

namespace TalreLio.CodeObjectModel.Reflection
{
  public interface IReferenceService
  {
    bool IsBusy { get; }

    event EventHandler ReferenceLoaded;

    void LoadSolutionReferences(ISolution solution, IDoubleProgressMonitor pm, StatusTickEventArgs status);
    void LoadProjectReferences(IProject project, IDoubleProgressMonitor pm, StatusTickEventArgs status);
    void LoadReference(IProjectReference reference, IDoubleProgressMonitor pm, StatusTickEventArgs status);
    void LoadReference(IProjectReference reference, IDoubleProgressMonitor pm, StatusTickEventArgs status, bool addToOutput);
    void LoadMscorlibReferences(ISolution solution);
    void UnloadReference(IProjectReference reference, IDoubleProgressMonitor pm);
    void Clear();

    string GetSystemClassAssembly(IType systemType);
  }
}
