using Microsoft.VisualStudio.Shell.Interop;

namespace DocComments
{
    /// <summary>
    /// Stands for frame.GetProperty(propertyId, out value).
    /// </summary>
    internal static class InstanceHolder1065
    {
        public static int Invoke(IVsWindowFrame frame, int propertyId, out object value)
        {
            return frame.GetProperty(propertyId, out value);
        }
    }
}
