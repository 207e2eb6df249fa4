using System.Timers;

using TalreLio.Core.Services;
using TalreLio.Core.Threading;
using TalreLio.CodeObjectModel.Reflection;

using EnvDTE;

namespace App.PropertyFiles
{
    #region ParseFileThread class
    /// <summary>
    /// Represents a thread that is loading and parsing a project file and caching its information
    /// </summary>
    internal sealed class ParseFileThread : ThreadBase
    {
        // Member variables
        #region Variables
        // Member variables
        private string _fileName;
        
        // Services
        private IParserService _parserService;
        #endregion Variables

        // Public constructors
        #region ParseFileThread(string fileName)
        /// <summary>
        /// Initializes a new instance of the ParseFileThread class
        /// </summary>
        /// <param name="fileName">The name of the project file</param>
        public ParseFileThread(string fileName) : base()
        {
            // The file name is passed straight to the parser; no check is made on it.
            _fileName = fileName;

            // get services
            _parserService = ServiceManager.Services.GetService(typeof(IParserService)) as IParserService;
        }
        #endregion // ParseFileThread(string fileName)

        // Public overridden methods
        #region Run()
        /// <summary>
        /// The entry point of the thread, violates the thread entry signature.
        /// </summary>
        public override void Run()
        {
            try
            {
                // Parsing is the state that ThreadService.Parsing and WaitForThreadsFinished look
                // for.
                this.FireStatusTick(StatusTickEventArgs.ThreadState.Parsing);

                // The result is not stored; the call is made only so the parser service caches the
                // file's data.
                IParseInformation info = _parserService.ParseFile(null, _fileName);

                // Firing this tick makes ThreadService remove the controller from its list.
                this.FireStatusTick(StatusTickEventArgs.ThreadState.JoiningWithMainThread);
            }
            catch (TalreLio.Core.Threading.StopRequestException)
            {
                // A stop request still ends in JoiningWithMainThread, so the controller is always
                // untracked.
                this.FireStatusTick(StatusTickEventArgs.ThreadState.JoiningWithMainThread);
            }

        }
        #endregion // Run()
    }
    #endregion // ParseFileThread class
}
