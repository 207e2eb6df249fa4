using System;

namespace Singletons
{
    /// <summary>
    /// The arguments of a ChangeNotifier2 notification.
    /// </summary>
    internal class ChangeNotifierEventArgs : EventArgs
    {
    }
}
