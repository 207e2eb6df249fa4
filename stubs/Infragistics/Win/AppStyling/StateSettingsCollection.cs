// Stand-in for Infragistics.Win.AppStyling.StateSettingsCollection (Infragistics NetAdvantage, not served by any registry): a role style's settings per state.
namespace Infragistics.Win.AppStyling
{
    using System.Collections.Generic;

    public class StateSettingsCollection
    {
        private readonly Dictionary<RoleState, StateSettings> states = new Dictionary<RoleState, StateSettings>();

        /// <summary>The state's settings; null when there are none and create is false.</summary>
        public StateSettings GetState(RoleState state, bool create)
        {
            StateSettings settings;
            if (!states.TryGetValue(state, out settings) && create)
            {
                settings = states[state] = new StateSettings();
            }
            return settings;
        }
    }
}
