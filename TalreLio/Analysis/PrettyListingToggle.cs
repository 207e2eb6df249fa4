/*
 * Turns off the Basic-specific text editor's PrettyListing option through the automation object,
 * and later puts it back. EnablePrettyListing records the current value and sets the option to
 * false. DisablePrettyListing writes the recorded value back only when it was true, so it needs an
 * earlier EnablePrettyListing call on the same instance.
 */
using System;
using EnvDTE;

using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core;
using TalreLio.Core.Services;
using TalreLio.Core.Win32;

namespace Analysis
{
	internal sealed class PrettyListingToggle
	{
        /// <summary>
        /// Holds the value read by the last EnablePrettyListing call. It stays false until then, so
        /// DisablePrettyListing does nothing before that call.
        /// </summary>
        private bool originalValue;

		public PrettyListingToggle()
		{
		}

        public void EnablePrettyListing()
        {
            ChangeToValue(true);
        }

        public void DisablePrettyListing()
        {
            ChangeToValue(false);
        }

        private void ChangeToValue(bool forOn)
        {
            Properties optActiveProps = null;
            EnvDTE.Property optProperty = null;
            try
            {
                IAmbienceAddInService addins = (IAmbienceAddInService)ServiceManager.Services.GetService(typeof(IAmbienceAddInService));
                optActiveProps = addins.ApplicationObject.get_Properties("TextEditor", @"Basic-Specific");
                optProperty = optActiveProps.Item("PrettyListing");
                if (optProperty != null)
                {
                    if (forOn)
                    {
                        originalValue = (bool)optProperty.Value;
                        optProperty.Value = false;
                    }
                    else if (originalValue == true)
                    {
                        optProperty.Value = originalValue;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a missing service, category or property, is only logged
                // and not rethrown.
                IHandledExceptionService hex = (IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService));

                hex.LogExceptionHandler(String.Format(System.Globalization.CultureInfo.CurrentCulture , "Failed to set PrettyListing property: {0}",ex));
            }
            finally
            {
                // The COM wrappers are released whether or not the update succeeded.
                MemoryUtil.ReleaseComObject<EnvDTE.Property>(ref optProperty);
                MemoryUtil.ReleaseComObject<EnvDTE.Properties>(ref optActiveProps);
            }
        }

	} //PrettyListingToggle
}
