/*
 * Background worker that parses a single file through the parser service, bracketing the call with
 * Executing and Finished ticks so the thread service can track it and then remove it. A stop
 * request still reports Finished; only StopRequestException is caught.
 */
using TalreLio.Core.Services;
using TalreLio.Core.Threading;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Win32;

namespace ErrorReporting
{
  internal sealed class ParseFileWorker : ThreadBase
  {
    #region Private Fields
    private string fileName;
	private IParserService parserService;
    #endregion

    #region Constructors
    /// <summary>
    /// Initializes a new instance of the <see cref="ParseFileWorker"/> class.
    /// </summary>
    /// <param name="fileName">Name of the file.</param>
    public ParseFileWorker(string fileName)
    {
      this.fileName = fileName;
	  parserService = (IParserService)ServiceManager.Services.GetService(typeof(IParserService));
    }
    #endregion

    #region Public Methods
    public override void Run()
    {
      try
      {
        FireStatusTick(StatusTickEventArgs.ThreadState.Executing);

        // Passes null as the first argument together with the file name; the returned information
        // is kept in a local and not used further.
        IParseInformation parseInformation = parserService.ParseFile(null, fileName);

        FireStatusTick(StatusTickEventArgs.ThreadState.Finished);
      }
      catch (StopRequestException)
      { FireStatusTick(StatusTickEventArgs.ThreadState.Finished); }
    }
    #endregion
  }
}
