/*
 * Returns strings by name, optionally from an assembly path, and bitmaps and icons by name and
 * assembly path.
 */
using System.Drawing;
using System.Windows.Forms;

namespace TalreLio.CodeObjectModel.Reflection
{
  public interface IResourceService
  {
    string GetString(string name);
    string GetString(string name, string assemblyPath);

    Bitmap GetBitmap(string name, string assemblyPath);
    Icon GetIcon(string name, string assemblyPath);
  }
}
