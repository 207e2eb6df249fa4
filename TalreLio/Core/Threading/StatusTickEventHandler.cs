using TalreLio.CodeObjectModel.Reflection;

namespace TalreLio.Core.Threading
{
    /// <summary>
    /// Receives the status ticks a worker thread reports.
    /// </summary>
    public delegate void StatusTickEventHandler(object sender, StatusTickEventArgs e);
}
