// Stand-in for NAnt's task base (NAnt.Core.Task; NAnt is not served by any registry).
// Only the members the NAnt build task (part 001) calls, and Execute, by which the host runs a task.
using System;

namespace NAnt.Core
{
    /// <summary>
    /// A build-file task: the host sets its attributes and calls <see cref="Execute"/>.
    /// </summary>
    public abstract class Task
    {
        public bool FailOnError { get; set; }

        public bool Verbose { get; set; }

        /// <summary>
        /// Runs the task; a failure is rethrown when FailOnError is set, else only logged.
        /// </summary>
        public void Execute()
        {
            try
            {
                ExecuteTask();
            }
            catch (BuildException ex)
            {
                if (FailOnError)
                {
                    throw;
                }
                Log(Level.Error, ex.Message);
            }
        }

        protected abstract void ExecuteTask();

        /// <summary>
        /// Writes a message to the build log (the console), as NAnt's default logger does.
        /// </summary>
        public virtual void Log(Level messageLevel, string message, params object[] args)
        {
            string text = args == null || args.Length == 0 ? message : string.Format(message, args);
            Console.Out.WriteLine("[{0}] {1}", messageLevel, text);
        }
    }
}
