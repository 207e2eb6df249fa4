/*
 * Declares an internal callback taking two values of independently chosen types, returning
 * nothing.
 */
namespace DocumentationMaintenance
{
    internal delegate void PairAction<T1, T2>(T1 t, T2 u);
}
