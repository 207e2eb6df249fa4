namespace Metadata
{
    /// <summary>
    /// An InterfaceImpl row (II.22.23): the class and the interface it implements.
    /// </summary>
    internal struct InterfaceImplRow
    {
        public int Class;
        public int Interface;

        public InterfaceImplRow(ValueReader reader)
        {
            Class = reader.ReadTableIndex(2);
            Interface = reader.ReadCodedIndex(64);
        }
    }
}
