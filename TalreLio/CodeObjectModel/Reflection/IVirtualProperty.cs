namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// A property planned by a refactoring (encapsulate field) before it is written to source.
    /// </summary>
    public interface IVirtualProperty : IProperty
    {
        /// <summary>
        /// The element the property is made for (a field).
        /// </summary>
        object Owner { get; set; }

        bool CanGet { get; }

        bool CanSet { get; }

        /// <summary>
        /// Sets which accessors the property gets (see <see cref="GetSet"/>).
        /// </summary>
        void SetGetSet(int hasGetOrSet);
    }
}
