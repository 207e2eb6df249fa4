using System;
using Microsoft.VisualStudio.OLE.Interop;

namespace TalreLio.CodeObjectModel.Reflection
{
  /// <summary>
  /// Gives access to host IDE services through a managed lookup or through the OLE service
  /// provider.
  /// </summary>
  public interface IPackageService
  {
    object GetService(Type serviceType);

    Microsoft.VisualStudio.OLE.Interop.IServiceProvider ServiceProvider { get; }

    /// <summary>
    /// The host package the add-in runs in.
    /// </summary>
    object Package { get; }
  }
}
