// Stand-in for Visual Studio's shell service (IVsShell, SVsShell, supplied by the IDE): keeps the packages'
// property-event sinks and raises the shell's property changes (the end of the zombie state on load) to them;
// answers the properties the packages read (the install directory: the folder of the running IDE's program) and whether a
// package is loaded (those the host sited; S_FALSE and none for any other). Only the members the packages call.
using System;
using System.Collections.Generic;
using Microsoft.VisualStudio.Shell.Interop;

namespace VisualStudio.StandIn
{
    public class StandInShell : IVsShell, SVsShell
    {
        private const int VirtualRegistryRoot = -9002;
        private readonly Dictionary<uint, IVsShellPropertyEvents> sinks = new Dictionary<uint, IVsShellPropertyEvents>();
        private uint lastCookie;
        private bool zombie = true;
        private readonly List<object> packages = new List<object>();

        public int AdviseShellPropertyChanges(IVsShellPropertyEvents pSink, out uint pdwCookie)
        {
            pdwCookie = ++lastCookie;
            sinks[pdwCookie] = pSink;
            return 0;
        }

        public int UnadviseShellPropertyChanges(uint dwCookie)
        {
            sinks.Remove(dwCookie);
            return 0;
        }

        public int GetProperty(int propid, out object pvar)
        {
            pvar = null;
            if (propid == (int)__VSSPROPID.VSSPROPID_Zombie)
            {
                pvar = zombie;
            }
            else if (propid == VirtualRegistryRoot)
            {
                pvar = "Software\\Microsoft\\VisualStudio\\15.0";
            }
            else if (propid == (int)__VSSPROPID.VSSPROPID_InstallDirectory)
            {
                pvar = AppDomain.CurrentDomain.BaseDirectory;
            }
            return pvar == null ? unchecked((int)0x80004001) : 0;
        }

        /// <summary>A package the host has sited.</summary>
        public void Loaded(object package)
        {
            packages.Add(package);
        }

        public int IsPackageLoaded(ref Guid guidPackage, out IVsPackage ppPackage)
        {
            Guid guid = guidPackage;
            ppPackage = packages.Find(p => p.GetType().GUID == guid) as IVsPackage;
            return ppPackage == null ? 1 : 0;
        }

        /// <summary>The shell has finished loading: the zombie state ends and every sink hears of it.</summary>
        public void EndZombieState()
        {
            zombie = false;
            foreach (IVsShellPropertyEvents sink in new List<IVsShellPropertyEvents>(sinks.Values))
            {
                sink.OnShellPropertyChange((int)__VSSPROPID.VSSPROPID_Zombie, false);
            }
        }

        // The interfaces' members: those above forward there, the rest are not called by the packages.
        int Microsoft.VisualStudio.Shell.Interop.IVsShell.GetPackageEnum(out Microsoft.VisualStudio.Shell.Interop.IEnumPackages ppenum) { throw new NotImplementedException(); }
        int Microsoft.VisualStudio.Shell.Interop.IVsShell.GetProperty(int propid, out object pvar) { return GetProperty(propid, out pvar); }
        int Microsoft.VisualStudio.Shell.Interop.IVsShell.SetProperty(int propid, object var) { throw new NotImplementedException(); }
        int Microsoft.VisualStudio.Shell.Interop.IVsShell.AdviseBroadcastMessages(Microsoft.VisualStudio.Shell.Interop.IVsBroadcastMessageEvents pSink, out uint pdwCookie) { throw new NotImplementedException(); }
        int Microsoft.VisualStudio.Shell.Interop.IVsShell.UnadviseBroadcastMessages(uint dwCookie) { throw new NotImplementedException(); }
        int Microsoft.VisualStudio.Shell.Interop.IVsShell.AdviseShellPropertyChanges(Microsoft.VisualStudio.Shell.Interop.IVsShellPropertyEvents pSink, out uint pdwCookie) { return AdviseShellPropertyChanges(pSink, out pdwCookie); }
        int Microsoft.VisualStudio.Shell.Interop.IVsShell.UnadviseShellPropertyChanges(uint dwCookie) { return UnadviseShellPropertyChanges(dwCookie); }
        int Microsoft.VisualStudio.Shell.Interop.IVsShell.LoadPackage(ref System.Guid guidPackage, out Microsoft.VisualStudio.Shell.Interop.IVsPackage ppPackage) { throw new NotImplementedException(); }
        int Microsoft.VisualStudio.Shell.Interop.IVsShell.LoadPackageString(ref System.Guid guidPackage, uint resid, out string pbstrOut) { throw new NotImplementedException(); }
        int Microsoft.VisualStudio.Shell.Interop.IVsShell.LoadUILibrary(ref System.Guid guidPackage, uint dwExFlags, out System.IntPtr phinstOut) { throw new NotImplementedException(); }
        int Microsoft.VisualStudio.Shell.Interop.IVsShell.IsPackageInstalled(ref System.Guid guidPackage, out int pfInstalled) { throw new NotImplementedException(); }
        int Microsoft.VisualStudio.Shell.Interop.IVsShell.IsPackageLoaded(ref System.Guid guidPackage, out Microsoft.VisualStudio.Shell.Interop.IVsPackage ppPackage) { return IsPackageLoaded(ref guidPackage, out ppPackage); }
    }
}
