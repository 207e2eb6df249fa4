using System.Windows.Forms;

/// <summary>
/// Stands for control.AutoScroll = value and control.ResumeLayout(performLayout); callers name it from the global namespace.
/// </summary>
internal static class AutoScrollSetter
{
    public static void Set(ScrollableControl control, bool value)
    {
        control.AutoScroll = value;
    }

    public static void Apply(ScrollableControl control, bool value)
    {
        control.AutoScroll = value;
    }

    public static void ResumeControlLayout(Control control, bool performLayout)
    {
        control.ResumeLayout(performLayout);
    }

    public static void ResumeFormLayout(Form form, bool performLayout)
    {
        form.ResumeLayout(performLayout);
    }
}
