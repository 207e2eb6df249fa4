/*
 * Lets the host set and read the current rules profile through OLE VARIANTs. CommandStatus enables
 * the command only when an analyze service exists, no correct-all run is in progress and no
 * analysis is running. Otherwise the command stays supported but disabled. ProcessMessage first
 * applies an incoming profile index from vOut, then writes the current profile's name into pVa, so
 * one call can both select and report.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.OLE.Interop;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using TalreLio.CodeItRight.RulesEngine.Services;

namespace Analysis
{

    internal sealed class ProfileSelectionCommand : GridRuleHandlerBase
    {
        public ProfileSelectionCommand()
        {
            windowHandleValue = 8709u;
        }

        public override OLECMDF CommandStatus()
        {
            var analyzeService = (AnalyzeService)ServiceManager.Services.GetService(
                typeof(AnalyzeService));
            if (analyzeService != null)
            {
                // Looks up the command registered under this id. A missing entry or one that is
                // not a CorrectAllCommand falls through to the analysis check.
                uint commandId = 8738u;
                var commandRegistryService = (CommandRegistryService)ServiceManager.Services.GetService(
                    typeof(CommandRegistryService));
                var correctAllCommand = commandRegistryService.FindCommand(commandId) as CorrectAllCommand;
                if (correctAllCommand != null)
                {
                    // While correcting, the command is disabled whatever the analysis state.
                    if (correctAllCommand.IsCorrecting())
                    {
                        return OLECMDF.OLECMDF_SUPPORTED;
                    }
                }
                if (!analyzeService.IsAnalyzing)
                {
                    return OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED;
                }
            }
            return OLECMDF.OLECMDF_SUPPORTED;
        }

        public override void ProcessMessage(IntPtr vOut, IntPtr pVa)
        {
            try
            {
                var profileService = (IProfileService)ServiceManager.Services.GetService(
                    typeof(IProfileService));

                if (profileService != null)
                {
                    if (vOut != IntPtr.Zero)
                    {
                        // The incoming VARIANT is unboxed straight to int, so it must hold an
                        // integer index. Any other type throws and is routed to the
                        // handled-exception service.
                        profileService.SetCurrentProfile((int)Marshal.GetObjectForNativeVariant(vOut));
                    }

                    if (pVa != IntPtr.Zero)
                    {
                        var names = profileService.GetProfileNames();
                        if (names != null && names.Length > 0)
                        {
                            // CurrentProfileIndex is read after any set above, so the reported
                            // name follows whatever index the service now holds.
                            Marshal.GetNativeVariantForObject(names[profileService.CurrentProfileIndex], pVa);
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
