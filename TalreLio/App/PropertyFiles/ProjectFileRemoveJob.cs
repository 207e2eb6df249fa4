/*
 * Removes one project file from the parser service's parse information on a background thread. It
 * reports Started before the removal and Finished after it.
 */
#region usings
using System.Threading;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Threading;
using TalreLio.Core.Services;

#endregion

namespace App.PropertyFiles
{	
	/// <summary>
	/// Represents a background thread which is used to remove a project file
	/// from the parse information.
	/// </summary>
	internal sealed class ProjectFileRemoveJob : ThreadBase
	{
		IProjectFile fileInformation;

		IParserService parserService;
		
		public ProjectFileRemoveJob(IProjectFile fileInformation)
		{
			this.fileInformation = fileInformation;
			parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
		}
		
		public override void Run()
		{
			try 
			{
				FireStatusTick(StatusTickEventArgs.ThreadState.Started);

				parserService.RemoveProjectFileFromParseInformation(fileInformation);

				FireStatusTick(StatusTickEventArgs.ThreadState.Finished);
			} 
			catch (StopRequestException) 
			{
				FireStatusTick(StatusTickEventArgs.ThreadState.Finished);
			}
		}
	}
}
