namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// Handles a status tick of a background job.
    /// </summary>
    public delegate void StatusTickEventHandler(object sender, StatusTickEventArgs e);
}
