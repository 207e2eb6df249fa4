/*
 * Base for grid-row command handlers that pair a message service, fetched once at construction,
 * with a wrapper around the host application object that is built on first request. Its helpers
 * resolve a grid row to the rule it shows and then to the project or project file behind it, all
 * through the global service manager. Command status and message processing do nothing by default,
 * so derived handlers override them. Dispose clears the stored object handle, and only the first
 * call has any effect.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Infragistics.Win.UltraWinGrid;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using TalreLio.CodeItRight.Services;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.CodeItRight.Sdk.Core.Rules;

namespace Analysis
{
    internal class GridRuleHandlerBase : System.IDisposable
    {
        /// <summary>
        /// Exposed read-only through WindowHandle(); this class never assigns it, so it stays zero
        /// unless a derived class sets it.
        /// </summary>
        protected uint windowHandleValue;

        protected TalreLio.Core.Services.MessageService messageService;

        protected System.IntPtr objectHandleValue;

        private TalreLio.Core.Utils.WinWrapper winWrapper;

        /// <summary>
        /// Guards ReleaseResources so repeated Dispose calls do their work only once.
        /// </summary>
        private bool wasDisposed;

        public GridRuleHandlerBase()
        {
            objectHandleValue = System.IntPtr.Zero;
            // Resolved eagerly, so a handler built before the message service is registered keeps
            // a null reference.
            messageService = (TalreLio.Core.Services.MessageService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.Core.Services.MessageService));
        }

        internal TalreLio.Core.Utils.WinWrapper ApplicationWrapper()
        {
            {
                // The wrapper is created lazily and cached; while the ambience service or its
                // application object is missing, the method returns null and retries on the next
                // call.
                if (winWrapper == null)
                {
                    TalreLio.Core.Services.AmbienceAddInService ambienceService = (TalreLio.Core.Services.AmbienceAddInService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.Core.Services.AmbienceAddInService));
                    if (ambienceService != null)
                    {
                        if (ambienceService.ApplicationObject != null)
                        {
                            winWrapper = new TalreLio.Core.Utils.WinWrapper();
                            winWrapper.applicationObject = ambienceService.ApplicationObject;
                        }
                    }
                }
                return winWrapper;
            }
        }

        public System.IntPtr ObjectHandle
        {
            get
            {
                return objectHandleValue;
            }
            set
            {
                objectHandleValue = value;
            }
        }

        public uint WindowHandle()
        {
            return windowHandleValue;
        }

        public virtual OLECMDF CommandStatus()
        {
            // Zero means no OLECMDF flags are set, so the base handler reports the command as
            // neither supported nor enabled.
            return 0;
        }

        public virtual void ProcessMessage(System.IntPtr pvaIn, System.IntPtr pvaOut)
        {
        }

        /// <summary>
        /// Group-by rows carry no rule of their own, so this recurses into each group's first child
        /// until it reaches a data row. For example, a Project group holding a File group holding
        /// rule rows descends twice and returns the first rule; an empty group, or a non-group row
        /// without a rule, yields null.
        /// </summary>
        protected TalreLio.CodeItRight.Sdk.Core.Rules.IRule ResolveRuleFromRow(Infragistics.Win.UltraWinGrid.UltraGridRow row)
        {
            TalreLio.CodeItRight.Sdk.Core.Rules.IRule rule = row.ListObject as TalreLio.CodeItRight.Sdk.Core.Rules.IRule;
            if (rule == null)
            {
                Infragistics.Win.UltraWinGrid.UltraGridGroupByRow groupByRow = row as Infragistics.Win.UltraWinGrid.UltraGridGroupByRow;
                if (groupByRow != null)
                {
                    if (groupByRow.Rows != null)
                    {
                        if (groupByRow.Rows.Count > 0)
                        {
                            return ResolveRuleFromRow(groupByRow.GetChild(Infragistics.Win.UltraWinGrid.ChildRow.First));
                        }
                    }
                }
            }
            return rule;
        }

        /// <summary>
        /// Treats the group row's value as a project name and looks it up in the currently open
        /// solution; it returns null when there is no project service, no open solution, or no
        /// group value.
        /// </summary>
        protected TalreLio.CodeObjectModel.Reflection.IProject FindProjectForGroup(Infragistics.Win.UltraWinGrid.UltraGridGroupByRow row)
        {
            IProjectService projectService = (IProjectService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(IProjectService));
            if (projectService != null)
            {
                ISolution sln = projectService.CurrentOpenSolution;
                if (sln != null)
                {
                    if (row.Value != null)
                    {
                        // Appending the empty string turns the group value into its string form.
                        return sln.GetProjectByProjectName(row.Value + string.Empty);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The project and file are taken from the rule on the group's first child row, so every
        /// row in the group is assumed to share that file; a rule with a null or empty file name
        /// gives null.
        /// </summary>
        protected TalreLio.CodeObjectModel.Reflection.IProjectFile FindProjectFileForRow(Infragistics.Win.UltraWinGrid.UltraGridGroupByRow row)
        {
            TalreLio.CodeItRight.Sdk.Core.Rules.IRule rule = row.GetChild(Infragistics.Win.UltraWinGrid.ChildRow.First).ListObject as TalreLio.CodeItRight.Sdk.Core.Rules.IRule;
            if (rule != null)
            {
                string fullFileName = rule.GetFullFileName();
                string projectName = rule.Project;
                if (fullFileName != null)
                {
                    if (fullFileName.Length > 0)
                    {
                        IProjectService projectService = (IProjectService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IProjectService));
                        return projectService.GetProjectFileByFileName(projectName, fullFileName);
                    }
                }
            }
            return null;
        }

        protected internal static string GetAssemblyVersionString()
        {
            string result = string.Empty;
            System.Reflection.Assembly asm = System.Reflection.Assembly.LoadWithPartialName("TalreLio.CodeItRight");
            if (asm != null)
            {
                System.Version v = asm.GetName().Version;
                System.Collections.Generic.IList<string> versionString = new System.Collections.Generic.List<string>();
                versionString.Add(v.Major.ToString());
                versionString.Add(".");
                versionString.Add(v.Minor.ToString());
                versionString.Add(".");
                versionString.Add(v.Build.ToString());
                result = string.Join(string.Empty, versionString.ToArray());
            }
            return result;
        }

        /// <summary>
        /// Returns the folder of the solution's location, for example dir\App.sln gives dir, and
        /// falls back to the solution name when there is no location. Any exception, including a
        /// null solution, is logged and turns into a null result.
        /// </summary>
        internal static string GetSolutionDirectory(TalreLio.CodeObjectModel.Reflection.ISolution solution)
        {
            TalreLio.CodeObjectModel.Reflection.IHandledExceptionService ex = (TalreLio.CodeObjectModel.Reflection.IHandledExceptionService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService));
            string pathToSln = string.Empty;
            try
            {
                if (solution.Location != null)
                {
                    pathToSln = solution.Location;
                }
                else
                {
                    ex.LogHandler("GetDirectoryName: location is Null, using Name instead");
                    pathToSln = solution.Name;
                }
                return System.IO.Path.GetDirectoryName(pathToSln);
            }
            catch (System.Exception exc)
            {
                ex.LogExceptionHandler(exc);
                ex.LogHandler("GetDirectoryName exception '" + pathToSln + "'");
            }
            return null;
        }

        /// <summary>
        /// Returns true only when three checks pass in order: the Visual Studio solution reports
        /// its boolean property as set, its integer property is above zero, and the project service
        /// says it has projects. A missing service at any step gives false.
        /// </summary>
        protected internal bool HasOpenProjects()
        {
            TalreLio.CodeObjectModel.Reflection.IPackageService packageService = (TalreLio.CodeObjectModel.Reflection.IPackageService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IPackageService));
            if (packageService != null)
            {
                IVsSolution vsSolution = (Microsoft.VisualStudio.Shell.Interop.IVsSolution)packageService.GetService(typeof(Microsoft.VisualStudio.Shell.Interop.IVsSolution));
                if (SolutionPropertyReader.GetSolutionBoolProperty(vsSolution))
                {
                    if (SolutionPropertyReader.GetSolutionIntProperty(vsSolution) > 0)
                    {
                        TalreLio.CodeObjectModel.Reflection.IProjectService projectService = (TalreLio.CodeObjectModel.Reflection.IProjectService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IProjectService));
                        if (projectService != null)
                        {
                            if (projectService.HasProjects)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// The disposed flag is set first, so a second call skips everything. Finalization is
        /// suppressed only on the explicit Dispose path, where disposing is true.
        /// </summary>
        protected virtual void ReleaseResources(bool disposing)
        {
            if (!wasDisposed)
            {
                wasDisposed = true;
                if (objectHandleValue != System.IntPtr.Zero)
                {
                    objectHandleValue = System.IntPtr.Zero;
                }
                if (disposing)
                {
                    System.GC.SuppressFinalize(this);
                }
            }
        }

        public void Dispose()
        {
            ReleaseResources(true);
        }
    }
}
