namespace App
{
    /// <summary>Holder for copying part of one array into another.</summary>
    internal static class InstanceHolder42
    {
        internal static void CopyArray(System.Array source, int sourceIndex, System.Array destination, int destinationIndex, int length)
        {
            System.Array.Copy(source, sourceIndex, destination, destinationIndex, length);
        }
    }
}
