/*
 * Exposes the static exception and logging routines of UnhandledExceptionManager as an instance
 * service. Each method passes its argument unchanged to the manager method of the same name and
 * shape, and ThrowExceptionOut reads and writes the manager's static flag.
 */
namespace TalreLio.Core.Services
{
    using System;

    using TalreLio.CodeObjectModel.Reflection;
    using TalreLio.Core.ExceptionHandling;

    public sealed class HandledExceptionService : AbstractService, IHandledExceptionService
    {
        public HandledExceptionService()
        {
        }

        /// <summary>
        /// Backed by static state, so setting it through any instance changes it for every caller
        /// of UnhandledExceptionManager, not just this service.
        /// </summary>
        public bool ThrowExceptionOut
        {
            get
            {
                return UnhandledExceptionManager.ThrowExceptionOut;
            }

            set
            {
                UnhandledExceptionManager.ThrowExceptionOut = value;
            }
        }

        public void HandledExceptionHandler(Exception ex)
        {
            UnhandledExceptionManager.GenericExceptionHandler(ex);
        }

        public void HandledExceptionHandler(string message)
        {
            UnhandledExceptionManager.GenericExceptionHandler(message);
        }

        public void LogExceptionHandler(Exception ex)
        {
            UnhandledExceptionManager.LogExceptionHandler(ex);
        }

        public void LogExceptionHandler(string message)
        {
            UnhandledExceptionManager.LogExceptionHandler(message);
        }

        public void LogHandler(string message)
        {
            UnhandledExceptionManager.LogHandler(message);
        }

        /// <summary>
        /// fileName is handed through as is; the one-argument overload leaves the choice of target
        /// entirely to the manager.
        /// </summary>
        public void LogHandler(string message, string fileName)
        {
            UnhandledExceptionManager.LogHandler(message, fileName);
        }
    }
}
