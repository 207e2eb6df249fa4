/*
 * Shows error, warning and info messages as a balloon in the top-right corner of the active view.
 * Each public method picks an icon and hands the text to one shared helper, which logs the text
 * before showing it.
 */
namespace DocumentationMaintenance {
	using System.Windows.Forms;
	using TalreLio.Core.ExceptionHandling;
	using TalreLio.Core.Services;
	using TalreLio.CodeObjectModel.Reflection;
	using TalreLio.GhostDoc.Gui;
	using TalreLio.GhostDoc.Gui.Growls;
	using TalreLio.GhostDoc.Package;
	using TalreLio.Core.Services;

	class GrowlMessageService : MessageService {
		
		public GrowlMessageService(EnvDTE80.DTE2 a) : base(a) {
		
		}
	
		public void ShowErrorMessage(string a) {
			ShowGrowlMessageBox(a, MessageBoxIcon.Hand);
		}
	
		public void ShowWarningMessage(string a) {
			ShowGrowlMessageBox(a, MessageBoxIcon.Exclamation);
		}
	
		public void ShowInfoMessage(string a) {
			 ShowGrowlMessageBox(a, MessageBoxIcon.Asterisk);
		}
		
		void ShowGrowlMessageBox(string a, MessageBoxIcon d) {
		
			UnhandledExceptionManager.LogHandler("ShowGrowlMessageBox: " + a);
			
			ActiveViewNative.ActiveViewInfo e = DocumentLocator.GetActiveViewInfo();
			MessageBoxBalloon i = new MessageBoxBalloon(a, d);
			
			// Subtracting the balloon width from the view's right edge makes the two right edges
			// line up; for example, Right 1200 and Width 300 give X 900.
			i.Location = new System.Drawing.Point(e.Right - i.Width,
				e.Top);

			i.Show(false);
		}
	}
}
