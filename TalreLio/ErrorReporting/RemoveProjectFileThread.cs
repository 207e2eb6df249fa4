#region Using Directives

using System.Threading;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.Core.Threading;

#endregion

namespace ErrorReporting
{
  #region RemoveProjectFileThread

  /// <summary>
  /// Removes the specified file from the parse information.
  /// </summary>
  internal sealed class RemoveProjectFileThread : ThreadBase
  {
    private readonly IParserService parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
    private readonly IProjectFile file;

    #region RemoveProjectFileThread(IProjectFile)

    /// <summary>
    /// Constructs and initializes a new instance of RemoveProjectFileThread class.
    /// </summary>
    /// <param name="currentFile">File to remove.</param>
    public RemoveProjectFileThread(IProjectFile currentFile)
    {
      this.file = currentFile;
    }

    #endregion

    #region Functions/Methods
    #region Run()

    /// <summary>
    /// Removes the file from the parse information.
    /// </summary>
    public override void Run()
    {
      // Unlike the parse jobs, this one takes no mutex, frees no memory and sets no status bar
      // text.
      try
      {
        FireStatusTick(StatusTickEventArgs.ThreadState.Started);
        this.parserService.RemoveProjectFileFromParseInformation(this.file);
        FireStatusTick(StatusTickEventArgs.ThreadState.Stopped);
      }
      catch (StopRequestException)
      {
        // A stop request still reports Stopped; any other exception is not caught and reports no
        // final state.
        FireStatusTick(StatusTickEventArgs.ThreadState.Stopped);
      }
    }

    #endregion
    #endregion
  }

  #endregion
}
