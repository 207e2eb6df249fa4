// Stand-in for DevExpress.Utils.DefaultBoolean (not served by any registry): a three-state boolean.
namespace DevExpress.Utils
{

    public enum DefaultBoolean
    {
        True,
        False,
        Default
    }
}
