using System.ComponentModel;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for list.RaiseListChangedEvents = value.
    /// </summary>
    internal static class Singleton038
    {
        public static void Apply<T>(BindingList<T> list, bool value)
        {
            list.RaiseListChangedEvents = value;
        }
    }
}
