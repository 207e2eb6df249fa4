/*
 * Defines a two-valued switch; Disabled is zero, so defaults start disabled.
 */
namespace ErrorReporting {
    internal enum ToggleState2 {
        Disabled = 0,
        Enabled = 1
    }
}
