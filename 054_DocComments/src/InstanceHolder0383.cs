using System.Windows.Forms;

namespace DocComments
{
    /// <summary>
    /// Stands for listView.SmallImageList.
    /// </summary>
    internal static class InstanceHolder0383
    {
        public static ImageList Invoke(ListView listView)
        {
            return listView.SmallImageList;
        }
    }
}
