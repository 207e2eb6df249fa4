using TalreLio.Core.Services;

namespace Analysis
{
    internal sealed class SessionService : AbstractService
    {
        /// <summary>
        /// May be null; set from outside through SetSession.
        /// </summary>
        private RuleHelpControl session;
        public SessionService()
        {}
        public RuleHelpControl GetSession()
        {
            return session;
        }
        public void SetSession(
            RuleHelpControl value)
        {
            session = value;
        }
        public void ReleaseSession()
        {
            if (session == null)
            {
                return;
            }
            // Releasing twice is harmless: the null check above returns early, and the field is
            // cleared only after the control is disposed.
            session.Dispose();
            session = null;
        }
        public override void InitializeService()
        {}
        public override void UnloadService()
        {
            ReleaseSession();
        }
    }
}
