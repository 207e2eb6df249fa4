/*
 * Defines seven item states with fixed values, where Unset is zero.
 */
namespace ErrorReporting {
    internal enum ItemStatus {
        Unset = 0,
        Pending = 1,
        Active = 2,
        Closed = 3,
        Failed = 4,
        Expired = 5,
        Archived = 6
    }
}
