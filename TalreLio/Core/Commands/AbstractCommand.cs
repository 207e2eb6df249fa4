using System;

using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.Core.Commands
{
    /// <summary>
    /// Represents a base class for all GhostDoc commands.
    /// </summary>
    public abstract class AbstractCommand : ICommand, IDisposable
    {
        #region Fields

        /// <summary>
        /// Stays null until Owner is set and is set back to null on disposal, so code using it must
        /// allow for null.
        /// </summary>
        private object _owner;
        
        /// <summary>
        /// Provides access to the progress data of the currently running command.
        /// </summary>
        protected IProgressMonitor _pm;

        #endregion

        #region Methods

        public abstract void Run();

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the owning object this command belongs to.
        /// </summary>
        /// <remarks>The owning object is used to get access to the GhostDoc environment.</remarks>
        public virtual object Owner
        {
            get { return _owner; }
            set { _owner = value; }
        }

        #endregion

        #region IDisposable

        /// <summary>
        /// Releases all resources last allocated by this instance.
        /// </summary>
        /// <remarks><see cref="IDisposable.Dispose"/></remarks>
        public void Dispose()
        {
            // Any cleanup a derived class adds runs through the virtual overload called here.
            Dispose(true);
        }
        
        /// <summary>
        /// Releases all resources last allocated by this instance.
        /// </summary>
        /// <param name="disposing">Indicates whether this method was called as a result of directly calling Dispose
        /// or by the finalizer.</param>
        /// <remarks>Override this method for adding cleanup logic of Dispose() in derived classes.</remarks>
        /// <seealso cref="Dispose()"/>
        protected virtual void Dispose(Boolean disposing)
        {
            // Only an explicit Dispose drops the owner reference, so the command no longer keeps
            // the environment object reachable.
            if (disposing)
            {
                if (_owner != null)
                {
                    _owner = null;
                }
                
                // Finalization is suppressed only on the explicit Dispose path; a call with
                // disposing false leaves the object registered for finalization.
                GC.SuppressFinalize(this);
            }
        }

        #endregion
    }
}
