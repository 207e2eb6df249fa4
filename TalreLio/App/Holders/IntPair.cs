/*
 * Holds two 32-bit integers together as one mutable value type.
 */
#pragma warning disable 1591
namespace App.Holders
{
    using System;

    internal struct IntPair
    {
        public Int32 FirstValue;
        public Int32 SecondValue;
    }
}
#pragma warning restore 1591
