// Stand-in for ActiproSoftware.Text.TextOffsetTrackingMode (a code editor library; not served on NuGet for net48 here): how an offset moves with a text change.
namespace ActiproSoftware.Text
{
    public enum TextOffsetTrackingMode
    {
        Default = 0,
    }
}
