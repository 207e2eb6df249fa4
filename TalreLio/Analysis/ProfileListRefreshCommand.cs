/*
 * Fills an OLE VARIANT with the profile names from the profile service when the host runs this
 * command, and always reports the command as supported and enabled. Exceptions other than memory
 * exhaustion go to the handled-exception service instead of propagating.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.OLE.Interop;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.CodeItRight.RulesEngine.Services;

namespace Analysis
{

    internal sealed class ProfileListRefreshCommand : GridRuleHandlerBase
    {
        public ProfileListRefreshCommand()
        {
            windowHandleValue = 8710u;
        }

        public override OLECMDF CommandStatus()
        {
            return OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED;
        }
        public override void ProcessMessage(IntPtr vOut, IntPtr pVa)
        {
            try
            {
                var profileService = (IProfileService)ServiceManager.Services.GetService(
                    typeof(IProfileService));

                if (profileService != null)
                { if (pVa != IntPtr.Zero)
                    {
                        var names = profileService.GetProfileNames();
                        if (names != null)
                        {
                            // A null name array leaves the output VARIANT untouched.
                            Marshal.GetNativeVariantForObject(names, pVa);
                        }
                    }
                }
            }
            catch (InsufficientMemoryException)
            {
                throw;
            }
            catch (OutOfMemoryException)
            {
                throw;
            }
            catch (Exception exc)
            {
                IHandledExceptionService handler = ((IHandledExceptionService)ServiceManager.Services.GetService(typeof(IHandledExceptionService)));
                handler.HandledExceptionHandler(exc);
            }
        }
    }
}
