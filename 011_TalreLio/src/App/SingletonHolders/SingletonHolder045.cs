#pragma warning disable 1591
namespace App.SingletonHolders
{
    using System;

    /// <summary>
    /// Grows or shrinks an array the way ReDim Preserve does: the new array keeps the old items that fit.
    /// </summary>
    internal static class SingletonHolder045
    {
        public static Array CopyArray(Array source, Array destination)
        {
            return Microsoft.VisualBasic.CompilerServices.Utils.CopyArray(source, destination);
        }
    }
}
#pragma warning restore 1591
