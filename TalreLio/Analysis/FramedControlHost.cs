/*
 * Frames a rule help control in the given color, passing it to the session service before hosting
 * it.
 */
namespace Analysis
{
  using System.Drawing;
  using TalreLio.CodeItRight.Gui;
  using TalreLio.Core.Services;
  using System.Windows.Forms;

  internal sealed class FramedControlHost : FramedViewControl
  {
    public FramedControlHost(RuleHelpControl ruleHelpControl, Color frameColor)
      : base(frameColor)
    {
      var sessionService = (SessionService)ServiceManager.Services.GetService(typeof(SessionService));
      // Without a registered session service, this constructor never assigns Control.
      if (sessionService != null)
      {
        RuleHelpControl control;
        sessionService.SetSession(control = ruleHelpControl);
        this.Control = control;
      }
    }
  }
}
