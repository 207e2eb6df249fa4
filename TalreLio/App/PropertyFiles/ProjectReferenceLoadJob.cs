/*
 * Loads a single project reference on a background thread through the reference service. It
 * reports progress to the double progress monitor and can echo a message to the output window.
 * Loading runs under a mutex shared by every instance of this class. Afterwards it forces a
 * collection, completes the monitor, clears the reference service, releases the mutex and sets the
 * status bar to "Ready".
 */
#region usings
using System.Threading;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Threading;
using TalreLio.Core.Services;
using TalreLio.Core.Win32;

#endregion

namespace App.PropertyFiles
{	
	/// <summary>
	/// Represents a background thread which is used to load a single project reference.
	/// </summary>
	internal sealed class ProjectReferenceLoadJob : ThreadBase
	{
		IProjectReference reference;
		IDoubleProgressMonitor monitor;
		
		IParserService parserService;
		IReferenceService refService;
		
		public ProjectReferenceLoadJob(IProjectReference reference, IDoubleProgressMonitor monitor)
		{
			this.reference = reference;
			this.monitor   = monitor;
			
			parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
			refService    = (IReferenceService)ServiceManager.Services.GetService(typeof(IReferenceService));
		}
		/// <summary>
		/// Because the mutex is static, Run is serialized across all instances of this class; the
		/// other parse job classes declare their own mutex, so they do not wait on this one.
		/// </summary>
		static private readonly Mutex parseMutex = new Mutex();
		public override void Run()
		{
			IStatusBarService sbs = (IStatusBarService)ServiceManager.Services.GetService(typeof(IStatusBarService));
			OutputViewService outServ = (OutputViewService)ServiceManager.Services.GetService(typeof(OutputViewService));
			IPropertyService prop = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));

			bool parseMsg = prop.GetProperty("PlaceMessagesToOutputWindow", false);

			try 
			{
				// Blocks with no timeout until no other instance is running.
				bool mutexWaitOne = parseMutex.WaitOne(); 
				if (reference != null)
				{
					FireStatusTick(StatusTickEventArgs.ThreadState.Executing);

					if (parseMsg)
					{
						outServ.AddRow("\n  Parsing references...");
					}
					InitReferencesProgress();

					refService.LoadReference(reference, monitor, LastStatus);
				}

				// When the reference is null, nothing is loaded, but Finished is still reported
				// and cleanup still runs.
				FireStatusTick(StatusTickEventArgs.ThreadState.Finished);
			}
			catch (StopRequestException) 
			{
				FireStatusTick(StatusTickEventArgs.ThreadState.Finished);
			}
			finally
			{
				// Collect all Garbage...
				try
				{
					MemoryUtil.CollectAll();
					if (monitor != null)
					{
						monitor.TotalDone();
						monitor.Done();
					}

					refService.Clear();
				}
				finally
				{
					parseMutex.ReleaseMutex();
				}
			}
			sbs.Message = "Ready";
		}
		
		/// <summary>
		/// The total is set to one unit because this job loads exactly one reference.
		/// </summary>
		private void InitReferencesProgress()
		{
			monitor.TotalBeginProgress(1);
		}
	}
}
