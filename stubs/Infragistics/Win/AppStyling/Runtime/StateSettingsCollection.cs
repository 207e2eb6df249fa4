// Stand-in for Infragistics.Win.AppStyling.Runtime.StateSettingsCollection (Infragistics NetAdvantage, not served by any registry): a role's appearance per state.
namespace Infragistics.Win.AppStyling.Runtime
{
    using System.Collections.Generic;

    public class StateSettingsCollection
    {
        private readonly Dictionary<RoleState, StateSettings> states = new Dictionary<RoleState, StateSettings>();

        /// <summary>The state's settings; new ones when <paramref name="createIfNotFound"/>, else null when they are missing.</summary>
        public StateSettings GetState(RoleState state, bool createIfNotFound)
        {
            StateSettings settings;
            if (!states.TryGetValue(state, out settings) && createIfNotFound)
            {
                settings = new StateSettings();
                states[state] = settings;
            }

            return settings;
        }
    }
}
