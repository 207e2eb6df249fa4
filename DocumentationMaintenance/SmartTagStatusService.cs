using System.Windows.Forms;
using TalreLio.Core.Services;

namespace DocumentationMaintenance
{
    /// <summary>
    /// The status of the editor's spelling smart tags: the timer that runs while a smart tag's
    /// menu is pending. An action taken from the menu stops it.
    /// </summary>
    internal class SmartTagStatusService : AbstractService
    {
        private readonly Timer timer = new Timer();

        public void StopTimer()
        {
            timer.Stop();
        }
    }
}
