namespace Metadata
{
    /// <summary>
    /// A ModuleRef row (II.22.31): its name.
    /// </summary>
    internal struct ModuleRefRow
    {
        public int Name;

        public ModuleRefRow(ValueReader reader)
        {
            Name = reader.ReadInt32();
        }
    }
}
