using System.Collections.Generic;
using System.ComponentModel;

namespace DocumentationMaintenance
{
    /// <summary>
    /// Stands for new BindingList&lt;T&gt;(items).
    /// </summary>
    internal static class SingletonHolder1152
    {
        public static BindingList<T> CreateList<T>(IList<T> items)
        {
            return new BindingList<T>(items);
        }
    }
}
