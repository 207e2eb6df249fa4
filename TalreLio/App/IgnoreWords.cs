/*
 * Keeps two file-backed lists of words to ignore: a per-user list stored in the same directory as
 * the unhandled-exception log file, and a per-solution list stored in the open solution's
 * location. The user list is loaded once in its constructor. The solution list is loaded for a
 * solution that is already open and again on each later SolutionOpened event. Both write their
 * file in OnChanged before calling the base. Any exception from loading or saving goes to the
 * handled-exception service, so a bad file stops neither construction nor the change notification.
 */
using System;

namespace App
{
    internal abstract class IgnoreWordListBase : FileBackedRepository<TalreLio.Spelling.State.IgnoreWord>
    {
        protected IgnoreWordListBase()
        {
        }
    }

    internal class UserDictionaryLoader : IgnoreWordListBase
    {
        private const string FileName = "user.dic";

        public UserDictionaryLoader()
        {
        	try
        	{
        		// Loaded only here, once per instance, so edits made to the file on disk
        		// afterwards are not picked up.
        		this.Load(GetFile());
        	}
        	catch (Exception ex)
        	{
        	    ((TalreLio.CodeObjectModel.Reflection.IHandledExceptionService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService))).LogExceptionHandler(ex);
        	}
        }

        /// <summary>
        /// A failed save is logged and swallowed, and base.OnChanged still runs, so listeners are
        /// notified even when the file was not written.
        /// </summary>
        protected internal override void OnChanged()
        {
        	try
        	{
        		this.Save(GetFile());
        	}
        	catch (Exception ex)
        	{
        	    ((TalreLio.CodeObjectModel.Reflection.IHandledExceptionService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService))).LogExceptionHandler(ex);
			}
            base.OnChanged();
        }

        private System.IO.FileInfo GetFile()
        {
        	return new System.IO.FileInfo(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(TalreLio.Core.ExceptionHandling.UnhandledExceptionManager.LogFileName), FileName));
        }
    }

    internal class SolutionDictionaryLoader : IgnoreWordListBase
    {
        private const string FileName = ".GhostDoc.user.dic";

        public SolutionDictionaryLoader()
        {
            TalreLio.CodeObjectModel.Reflection.IProjectService projectService = (TalreLio.CodeObjectModel.Reflection.IProjectService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IProjectService));
            // Without a project service the list is neither loaded nor subscribed to solution
            // events.
            if (projectService != null)
            {
                if (projectService.CurrentOpenSolution != null)
                {
                    // The direct call covers a solution that was opened before this instance
                    // existed, and the subscription below covers solutions opened later.
                    OnSolutionOpened(this, new TalreLio.CodeObjectModel.Reflection.SolutionEventArgs(projectService.CurrentOpenSolution));
                }
                projectService.SolutionOpened += OnSolutionOpened;
            }
        }

        private void OnSolutionOpened(object sender, TalreLio.CodeObjectModel.Reflection.SolutionEventArgs e)
        {
        	try
        	{
                System.IO.FileInfo fileInfo = new System.IO.FileInfo(System.IO.Path.Combine(e.Solution.Location, FileName));
                // Every solution open calls Load again on this same instance, so what happens to
                // words from a previous solution is decided by Load.
                this.Load(fileInfo);
            }
            catch (Exception ex)
        	{
                ((TalreLio.CodeObjectModel.Reflection.IHandledExceptionService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService))).LogExceptionHandler(ex);
        	}
        }

        protected internal override void OnChanged()
        {
        	try
        	{
        	    TalreLio.CodeObjectModel.Reflection.IProjectService service = (TalreLio.CodeObjectModel.Reflection.IProjectService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IProjectService));
        		// If the service lookup returns null, the resulting exception is caught and logged
        		// below. Changes made while no solution is open are not saved.
        		if (service.CurrentOpenSolution != null)
                {
                    System.IO.FileInfo fileInfo = new System.IO.FileInfo(System.IO.Path.Combine(service.CurrentOpenSolution.Location, FileName));
                    this.Save(fileInfo);
                }
        	}
        	catch (Exception ex)
        	{
        	    ((TalreLio.CodeObjectModel.Reflection.IHandledExceptionService)TalreLio.Core.Services.ServiceManager.Services.GetService(typeof(TalreLio.CodeObjectModel.Reflection.IHandledExceptionService))).LogExceptionHandler(ex);
			}
            base.OnChanged();
        }
    }
}
