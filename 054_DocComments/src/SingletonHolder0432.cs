using System.Windows.Forms;

namespace DocComments
{
    /// <summary>
    /// Stands for form.Width.
    /// </summary>
    internal static class SingletonHolder0432
    {
        public static int Invoke(Form form)
        {
            return form.Width;
        }
    }
}
