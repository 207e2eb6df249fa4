// Stand-in for ActiproSoftware.Text.Utility.PropertyDictionary (a code editor library; not served on NuGet for net48 here): objects kept with a document, by key.
using System.Collections.Generic;

namespace ActiproSoftware.Text.Utility
{
    public class PropertyDictionary : Dictionary<object, object>
    {
        public delegate T Creator<T>();

        /// <summary>The object kept under the key; made by the creator and kept there the first time.</summary>
        public T GetOrCreateSingleton<T>(object key, Creator<T> creator)
        {
            object value;
            if (!TryGetValue(key, out value))
            {
                value = creator();
                this[key] = value;
            }

            return (T)value;
        }
    }
}
