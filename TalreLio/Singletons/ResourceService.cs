namespace Singletons
{
    using TalreLio.Core.Services;

    #region Class ResourceService

    /// <summary>
    /// Holds the current <see cref="Analysis.RuleHelpControl"/> and releases it on unload.
    /// </summary>
    internal sealed class ResourceService : AbstractService
    {
        #region Private Members

        private Analysis.RuleHelpControl resource;

        #endregion

        #region Public Interface

        public Analysis.RuleHelpControl Resource
        {
            get { return resource; }
            // Replacing the value does not release the old one; call ReleaseResource first or it
            // stays held.
            set { resource = value; }
        }

        /// <summary>
        /// Releases the current <see cref="Analysis.RuleHelpControl"/>.
        /// </summary>
        public void ReleaseResource()
        {
            if (resource != null)
            {
                // The field is cleared only after release returns, so a throwing release leaves it
                // set and a later call retries it.
                resource.Dispose();
                resource = null;
            }
        }

        /// <value>
        /// Is called when this service is loaded.
        /// </value>
        public override void InitializeService()
        {
        }

        /// <value>
        /// Is called when this service is unloaded.
        /// </value>
        public override void UnloadService()
        {
            // Repeated unloads are harmless because a null field is skipped.
            ReleaseResource();
        }

        #endregion
    }

    #endregion
}
