/*
 * Adds a toolbar-button command that reuses DocumentThisCommand, setting its options to
 * FeatureFlags.Enabled and giving it its own identifier.
 */
using TalreLio.GhostDoc;


namespace DocComments {
	internal class
		ToolbarButtonCommand
		:
			DocumentThisCommand {
		#region Constructors
		public ToolbarButtonCommand () {
			Options = FeatureFlags.Enabled;
			commandId = 0x2003;
		}

		#endregion
	}
}
