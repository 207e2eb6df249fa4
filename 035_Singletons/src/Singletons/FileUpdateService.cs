/*
 * Two small holder types: a timer subclass that carries a file name as its lookup key, and a pair
 * bundling a ThreadController with a FileReviewer exposed as Context.
 */
using System.Timers;
using TalreLio.Core.Threading;

namespace Singletons
{
	sealed class NamedTimer : Timer
	{
		string filename;
		public NamedTimer(string file)
		{
			filename = file;
		}

		/// <summary>
		/// Read-only, so the key stays fixed to the name given at construction.
		/// </summary>
		public string Key
		{
			get { return filename; }
		}
	}

	sealed class ThreadControllerPair
	{
		ThreadController timerThread;
        FileReviewer fileUpdateService;
		public ThreadControllerPair(ThreadController threadController, FileReviewer fus)
		{
			this.timerThread = threadController;
			this.fileUpdateService = fus;
		}

		public ThreadController Controller
		{
			get { return timerThread; }
		}

        public FileReviewer Context
		{
			get { return fileUpdateService; }
		}
	}
}
