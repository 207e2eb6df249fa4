/*
 * Backs a menu item for each instant review profile, with the item's command id minus 16928
 * selecting a profile by index. GetStatus sets the caption to that profile's name and latches the
 * item whose name matches the stored current profile. Execute makes the selected profile current
 * through the profile service. Both read the list through GetProfiles, which drops one specific
 * built-in first entry.
 */
using System;
using System.Runtime.InteropServices;

using Microsoft.VisualStudio.OLE.Interop;

using TalreLio.Core.Services;
using TalreLio.CodeItRight.RulesEngine.Services;
using TalreLio.CodeObjectModel.Reflection;

namespace Singletons
{
	/// <summary>
	/// Represents an instant review profile menu item.
	/// </summary>
	internal sealed class ToolsCommand : CommandStatusHandler
	{
		public ToolsCommand(uint commandId, IntPtr commandText)
		{
			this.CommandId = commandId;
			// The caller supplies the command text buffer, which GetStatus overwrites with the
			// profile name.
			this.pCmdText = commandText;
		}

		#region Implementation of CommandStatusHandler

		public override OLECMDF GetStatus() {
			IProfileService profileService;
			string[] profiles;
			uint profileIndex;
			IPropertyService propertyService;
			string currentProfile;
			OLECMDF status;

			if(this.CommandId >= 16928u) {
				OLECMDTEXT commandText = (OLECMDTEXT)Marshal.PtrToStructure(
					pCmdText, typeof(OLECMDTEXT));

				// Example: command id 16930 gives index 2, the third name left after GetProfiles
				// has dropped the leading built-in entry.
				profileIndex = this.CommandId - 16928u;
				profileService = ServiceManager.Services.GetService(
					typeof(IProfileService)) as IProfileService;
				if(profileService != null) {
					profiles = GetProfiles();
					// A null list, an index past the end or a missing profile service falls
					// through to return 0, reporting no flags for surplus items.
					if(profiles != null && (profileIndex >= 0 && profileIndex < profiles.Length)) {
						status = OLECMDF.OLECMDF_ENABLED | OLECMDF.OLECMDF_SUPPORTED;

						// highlight current profile in the menu
						propertyService = (IPropertyService)ServiceManager.Services.GetService(
							typeof(IPropertyService));
						currentProfile = propertyService.GetProperty(
							"InstantReviewProfile", "[Built-in] TalreLio Instant Review Profile");

						// Names are compared case-insensitively under the current culture. The
						// built-in profile name is the fallback when no profile is stored.
						if(String.Compare(profiles[profileIndex], currentProfile,
							StringComparison.CurrentCultureIgnoreCase) == 0) {
							status |= OLECMDF.OLECMDF_LATCHED;
						}

						// update the text of this command
						ComResultChecker.SetMenuItemText(pCmdText, profiles[profileIndex]);

						return status;
					}
				}
			}

			return 0;
		}

		public override void Execute(IntPtr pvaIn, IntPtr pvaOut) {
			try {
				// Ids below 16928 wrap around as uint to a huge index, which the bounds check then
				// rejects.
				uint profileIndex = this.CommandId - 16928u;
				string[] profiles = GetProfiles();

				if(profiles != null) {
					if(profileIndex >= 0 && profileIndex < profiles.Length) {
						IProfileService profileService = 
							(IProfileService)ServiceManager.Services.GetService(typeof(IProfileService));
						
						profileService.SetCurrentIRProfile(profiles[profileIndex]);
					}
				}
			}
			catch(Exception ex) {
				IHandledExceptionService exceptionService =
					(IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));
				exceptionService.HandledExceptionHandler(ex);
			}
		}

		#endregion

		#region Private Members

		private string[] GetProfiles() {
            string[] retVal = null;
            
            // get the available instant review profiles
            IProfileService profileService =
				(IProfileService)ServiceManager.Services.GetService(typeof(IProfileService));
			if(profileService != null) {
				string[] profiles = profileService.GetProfileNames();
				if(profiles != null && profiles.Length > 0) {
					// When the first name equals this exact string, the rest are copied without
					// it, for example four names become three, shifting every index down by one.
					if(profiles[0].Equals("[Built-in] Microsoft Guidelines")) {
						retVal = new string[profiles.Length - 1];
                        Array.Copy(profiles, 1, retVal, 0, profiles.Length - 1);
					}
					else {
						retVal = profiles;
					}
				}
				else {
					// A null or empty list is passed through unchanged, so callers check for null
					// and length.
					retVal = profiles;
				}
			}

			return retVal;
		}

		#endregion
	}
}
