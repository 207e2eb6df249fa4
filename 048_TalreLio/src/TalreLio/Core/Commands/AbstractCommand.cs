/*
 * Base class for commands: a subclass supplies Run, and the base holds an owner object and a
 * progress monitor field, which Dispose(bool) leaves unchanged.
 */
using System;

using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.Core.Commands {
    public abstract class AbstractCommand : ICommand, IDisposable {
        private object owner = null;

        public virtual object Owner {
            get {
                return this.owner;
            }
            set {
                this.owner = value;
            }
        }

        protected IProgressMonitor ProgressMonitor = null;

        public abstract void Run();

        public void Dispose() {
            this.Dispose(true);
        }
        /// <summary>
        /// Only the disposing path clears the owner and suppresses finalization; the class declares
        /// no finalizer, so the false path does nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing) {
            if (disposing) {
                if (this.owner != null) {
                    this.owner = null;
                }
                GC.SuppressFinalize(this);
            }
        }
    }
}
