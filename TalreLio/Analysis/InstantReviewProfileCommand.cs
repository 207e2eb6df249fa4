/*
 * Each instance is one menu slot in a list of Instant Review profiles, and its slot index is the
 * command id minus 16928. CommandStatus labels the slot with the profile name at that index and
 * latches it when the name matches the stored InstantReviewProfile. ProcessMessage makes that
 * profile current. Both methods read the list through GetProfileRuleNames.
 */
using Microsoft.VisualStudio.OLE.Interop;
using TalreLio.CodeItRight.RulesEngine.Services;
using TalreLio.CodeObjectModel.Reflection;
using TalreLio.Core.Services;
using System;

namespace Analysis
{
  internal sealed class InstantReviewProfileCommand : GridRuleHandlerBase
  {
    public InstantReviewProfileCommand(uint menuCommandId, IntPtr applicationObject)
    {
      this.windowHandleValue = menuCommandId;
      this.objectHandleValue = applicationObject;
    }

    public override OLECMDF CommandStatus()
    {
      // Ids below the base get no slot, because the subtraction happens only after this guard.
      if (this.windowHandleValue >= 16928U)
      {
        uint num = this.windowHandleValue - 16928U;
        IProfileService service = (IProfileService) ServiceManager.Services.GetService(typeof (IProfileService));
        if (service != null)
        {
          string[] profileRuleNames = this.GetProfileRuleNames();
          if (profileRuleNames != null)
          {
            int length = profileRuleNames.Length;
            // Slots past the end return zero flags. With three profiles, ids 16928 to 16930 show
            // and 16931 does not.
            if (num < length)
            {
              IPropertyService service2 = (IPropertyService) ServiceManager.Services.GetService(typeof (IPropertyService));
              string property = service2.GetProperty<string>("InstantReviewProfile", "[Built-in] TalreLio Instant Review Profile");
              OLECMDF olecmdf = OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED;
              // Names compare case-insensitively, so "MyProfile" latches against a stored
              // "myprofile".
              if (string.Compare(profileRuleNames[num], property, StringComparison.CurrentCultureIgnoreCase) == 0)
                olecmdf |= OLECMDF.OLECMDF_LATCHED;
              NativeMethods.SetCommandText(this.objectHandleValue, profileRuleNames[num]);
              return olecmdf;
            }
          }
        }
      }
      return default (OLECMDF);
    }

    public override void ProcessMessage(IntPtr pvaIn, IntPtr pvaOut)
    {
      try
      {
        // An id below the base wraps to a very large unsigned value, which fails the length check,
        // so nothing is set.
        uint num = this.windowHandleValue - 16928U;
        string[] profileRuleNames = this.GetProfileRuleNames();
        if (profileRuleNames != null)
        {
          int length = profileRuleNames.Length;
          if (num < length)
          {
            IProfileService service = (IProfileService) ServiceManager.Services.GetService(typeof (IProfileService));
            service.SetCurrentIRProfile(profileRuleNames[num]);
          }
        }
      }
      catch (Exception ex)
      {
        ((IHandledExceptionService) ServiceManager.Services.GetService(typeof (IHandledExceptionService))).HandledExceptionHandler(ex);
      }
    }

    private string[] GetProfileRuleNames()
    {
      string[] strArray = null;
      IProfileService service = (IProfileService) ServiceManager.Services.GetService(typeof (IProfileService));
      if (service != null)
      {
        string[] profileNames = service.GetProfileNames();
        // The first entry is dropped only when it is exactly this name. For that name followed by
        // "A" and "B", the result is "A" and "B". Any other array, including null, is returned
        // unchanged.
        if (profileNames != null && profileNames.Length > 0 && profileNames[0] == "[Built-in] Microsoft Guidelines")
        {
          strArray = new string[profileNames.Length - 1];
          Array.Copy(profileNames, 1, strArray, 0, profileNames.Length - 1);
        }
        else
          strArray = profileNames;
      }
      return strArray;
    }
  }
}
