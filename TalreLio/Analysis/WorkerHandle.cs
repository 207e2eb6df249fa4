/*
 * Pairs a FileAnalyzer with a ThreadController. Both are fixed in the constructor and exposed
 * read-only, so the pairing never changes.
 */
using TalreLio.Core.Threading;

namespace Analysis
{
	internal sealed class WorkerHandle
	{
		private ThreadController controller;
		private FileAnalyzer worker;

		public WorkerHandle(ThreadController controller, FileAnalyzer worker)
		{
			this.controller = controller;
			this.worker = worker;
		}

		public ThreadController Controller
		{
			get
			{
				return this.controller;
			}
		}

		public FileAnalyzer Worker
		{
			get
			{
				return this.worker;
			}
		}
	}
}
