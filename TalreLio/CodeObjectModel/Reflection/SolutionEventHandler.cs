namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// Handles an event about the solution.
    /// </summary>
    public delegate void SolutionEventHandler(object sender, SolutionEventArgs e);
}
