/*
 * Parses a whole solution on a background thread in two phases. First the parser service parses
 * the solution's files. Then the reference service loads the references of its projects, using the
 * files parsed in phase one. Runs are serialized by a mutex that is static to this class. In all
 * cases the finally block collects garbage, completes the progress monitor, clears the reference
 * service and releases the mutex.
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
	/// Represents a background thread which is used to parse the solution. The parse
	/// thread parses the solution and then loads the references of its projects.
	/// </summary>
	internal sealed class SolutionParseJob : ThreadBase
	{
		ISolution solution;
		Languages language;
		IDoubleProgressMonitor monitor;
		
		IParserService parserService;
		IReferenceService refService;
		
		public SolutionParseJob(ISolution solution, Languages language, IDoubleProgressMonitor monitor)
		{
			this.solution = solution;
			this.language = language;
			this.monitor  = monitor;
			
			parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
			refService    = (IReferenceService)ServiceManager.Services.GetService(typeof(IReferenceService));
		}
		/// <summary>
		/// Shared by every SolutionParseJob, so two solution parses never overlap; other job
		/// classes use their own mutex.
		/// </summary>
		static private readonly Mutex parseMutex = new Mutex();
		public override void Run()
		{
			IStatusBarService sbs = (IStatusBarService)ServiceManager.Services.GetService(typeof(IStatusBarService));
			OutputViewService outServ = (OutputViewService)ServiceManager.Services.GetService(typeof(OutputViewService));
			IPropertyService prop = (IPropertyService)ServiceManager.Services.GetService(typeof(IPropertyService));

			// Output window messages are off unless the property is set.
			bool parseMsg = prop.GetProperty("PlaceMessagesToOutputWindow", false);

			try 
			{
				bool mutexWaitOne = parseMutex.WaitOne(); 
				if (solution != null)
				{
					FireStatusTick(StatusTickEventArgs.ThreadState.Started);

					// first: parse the files from the solution
					bool parseOk = parserService.ParseSolution(solution, language, monitor, parseMsg);
					
					// Reached whatever ParseSolution returned, so references are loaded even after
					// an unsuccessful parse.
					FireStatusTick(StatusTickEventArgs.ThreadState.Executing);

					// second: load all references; files are "preparsed" now through parser service
					if (parseMsg)
					{
						outServ.AddRow("\n  Parsing references...");
					}
					// The total must be set before loading begins so that each loaded reference
					// counts toward it.
					InitReferencesProgress();

					refService.LoadSolutionReferences(solution, monitor, LastStatus);
				}
			
				// A null solution skips both phases but still reports Finished and runs the
				// cleanup.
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
				if (monitor != null)
				{
					monitor.TotalDone();
					monitor.Done();
				}
				
				refService.Clear();
				parseMutex.ReleaseMutex();
			}
			// Reached only when Run ends normally or through a stop request.
			sbs.Message = "Ready";
		}
		
		/// <summary>
		/// Sums the referenced assembly counts of all projects and skips null projects and null
		/// reference lists. For example, projects with 3 and 5 references plus one null project
		/// give a total of 8.
		/// </summary>
		private void InitReferencesProgress()
		{
			int allReferencesCount = 0;
			
			ProjectListDictionary projects = this.solution.Projects;
			for (int pi = 0, pmax = projects.Count; pi < pmax; ++pi) 
			{
				IProject project = projects[pi];
				if (project != null) 
				{
					ProjectReferencesArray referencesCollection = project.ReferencedAssemblies;
					if (referencesCollection != null)
					{
						allReferencesCount += referencesCollection.Count;
					}
				}
			}
			monitor.TotalBeginProgress(allReferencesCount);
		}
	}
}
