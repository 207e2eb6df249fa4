using System;
using TalreLio.GhostDoc.Package;

namespace DocumentationMaintenance
{
    /// <summary>
    /// UpdateInstaller.InitializeComponent: the designer adds no components, so none is created.
    /// </summary>
    internal static class Marker127
    {
        public static readonly Action<UpdateInstaller> Fallback = installer => { };
    }
}
