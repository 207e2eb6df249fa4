#region usings
using System.Threading;
using System.Collections.ObjectModel;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Threading;
using TalreLio.Core.Services;
using TalreLio.Core.Win32;

#endregion

namespace App.PropertyFiles
{	
	/// <summary>
	/// Represents a background thread which is used to parse a set of projects. The parse
	/// thread parses each project and then loads the references of each project.
	/// </summary>
	internal sealed class ProjectsParseJob : ThreadBase
	{
		Collection<IProject> projects;
		Languages language;
		IDoubleProgressMonitor monitor;
		
		IParserService parserService;
		IReferenceService refService;
		
		public ProjectsParseJob(Collection<IProject> projects, Languages language, IDoubleProgressMonitor monitor)
		{
			this.projects = projects;
			this.language = language;
			this.monitor  = monitor;
			
			parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
			refService    = (IReferenceService)ServiceManager.Services.GetService(typeof(IReferenceService));
		}
		/// <summary>
		/// Each job class declares its own static mutex, so this one serializes only
		/// ProjectsParseJob runs against each other, not against solution or reference jobs.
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
				// Taken inside the try, so the finally releases it; the wait has no timeout and
				// blocks until the previous run of this class finishes.
				bool mutexWaitOne = parseMutex.WaitOne(); 
				if (projects != null)
				{
					FireStatusTick(StatusTickEventArgs.ThreadState.Started);

					// first: parse the files from the projects
					foreach (IProject project in projects)
						parserService.ParseProject(project, language, monitor, parseMsg);

					FireStatusTick(StatusTickEventArgs.ThreadState.Executing);

					// second: load all references; files are "preparsed" now through parser service
					foreach (IProject project in projects)
					{
						// References load only after every project is parsed, because the
						// reference service works from the files the parser service has already
						// parsed.
						refService.LoadProjectReferences(project, monitor, LastStatus);

						// Advances the outer progress bar one step per project.
						monitor.TotalWorked();
					}
				}

				FireStatusTick(StatusTickEventArgs.ThreadState.Finished);
			}
			catch (StopRequestException) 
			{
				FireStatusTick(StatusTickEventArgs.ThreadState.Finished);
			}
			finally
			{
				// Collect all Garbage...
				MemoryUtil.CollectAll();
				// A null monitor is tolerated here, yet the parse loop above casts and uses it
				// unconditionally.
				if (monitor != null)
				{
					monitor.TotalDone();
					monitor.Done();
				}

				// Clears the reference service state on every exit path, including a stop request.
				refService.Clear();
				parseMutex.ReleaseMutex();
			}
			// Reached only when no exception other than StopRequestException escaped; other
			// exceptions skip this status reset.
			sbs.Message = "Ready";
		}
	}
}
