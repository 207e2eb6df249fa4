using System.Windows.Forms;

namespace DocComments
{
    internal partial class GeneralOptionsPanel : UserControl, ILabeled
    {
    }
}
