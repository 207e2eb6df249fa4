#region Using directives

using System;
using TalreLio.CodeObjectModel.Reflection;
using IService = TalreLio.CodeObjectModel.Reflection.IService;

#endregion

namespace TalreLio.Core.Services
{
    /// <summary>
    /// Handle exceptions
    /// </summary>
    public sealed class HandledExceptionService : AbstractService, IHandledExceptionService
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HandledExceptionService"/> class.
        /// </summary>
        public HandledExceptionService()
        {
        }

        /// <summary>
        /// Gets or sets a value indicating whether to throw exception out.
        /// </summary>
        /// <value>
        ///     <c>true</c> if throw exception out; otherwise, <c>false</c>.
        /// </value>
        public bool ThrowExceptionOut
        {
            // The flag lives on the shared UnhandledExceptionManager, so reading it here reports
            // the process-wide setting, not one owned by this service instance.
            get
            { return ExceptionHandling.UnhandledExceptionManager.ThrowExceptionOut; }

            // Setting it changes behaviour for every caller of UnhandledExceptionManager, not only
            // for code using this service.
            set
            { ExceptionHandling.UnhandledExceptionManager.ThrowExceptionOut = value; }
        }

        /// <summary>
        /// Handled the exception handler.
        /// </summary>
        /// <param name="ex">The ex.</param>
        public void HandledExceptionHandler(Exception ex)
        {
            // Every overload forwards to the static UnhandledExceptionManager; this class keeps no
            // state of its own, so any instance gives the same result.
            ExceptionHandling.UnhandledExceptionManager.GenericExceptionHandler(ex);
        }

        /// <summary>
        /// Handled the exception handler.
        /// </summary>
        /// <param name="message">
        ///     Contains the message that will be submitted for exception details.
        /// </param>
        public void HandledExceptionHandler(string message)
        {
            // The string overload hands over a bare message with no exception object, so whatever
            // the handler shows carries no stack trace.
            ExceptionHandling.UnhandledExceptionManager.GenericExceptionHandler(message);
        }

        /// <summary>
        /// Log the exception handler.
        /// </summary>
        /// <param name="ex">The ex.</param>
        public void LogExceptionHandler(Exception ex)
        {
            // Goes to the log path rather than the generic handler, which is where
            // HandledExceptionHandler differs from this method.
            ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler(ex);
        }

        /// <summary>
        /// Log the exception handler.
        /// </summary>
        /// <param name="message">
        ///     Contains the message that will be log it for exception details.
        /// </param>
        public void LogExceptionHandler(string message)
        {
            ExceptionHandling.UnhandledExceptionManager.LogExceptionHandler(message);
        }

        /// <summary>
        /// Log the exception handler.
        /// </summary>
        /// <param name="message">
        ///     Contains the message that will be log it for exception details.
        /// </param>
        public void LogHandler(string message)
        {
            // Despite the wording of the summary, this writes a plain log message and has no
            // exception to report.
            ExceptionHandling.UnhandledExceptionManager.LogHandler(message);
        }

        /// <summary>
        /// Log the exception handler.
        /// </summary>
        /// <param name="message">
        ///     Contains the message that will be log it for exception details.
        /// </param>
        /// <param name="fileName">
        ///     Contains the log file name.
        /// </param>
        public void LogHandler(string message, string fileName)
        {
            // The file name is passed through unchanged; choosing and checking the target file is
            // left to UnhandledExceptionManager.
            ExceptionHandling.UnhandledExceptionManager.LogHandler(message, fileName);
        }
    }
}
