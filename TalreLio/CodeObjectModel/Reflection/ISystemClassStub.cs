namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// A referenced-assembly type kept in a type database file and loaded on demand.
    /// </summary>
    public interface ISystemClassStub : IClassInterface
    {
        /// <summary>
        /// The database file the type is stored in.
        /// </summary>
        string DatabaseFileName { get; }
    }
}
