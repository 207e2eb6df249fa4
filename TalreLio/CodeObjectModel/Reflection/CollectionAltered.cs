using System;

namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// Represents the method that will handle collection altered events.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
    public delegate void CollectionAlteredEventHander(object sender, EventArgs e);
}
