/*
 * Declares a one-argument generic delegate and a three-value processing-stage enum; Pending is
 * zero, the default.
 */
namespace DocumentationMaintenance
{
    internal delegate TResult ValueTransform<TResult, T1>(T1 t);
}
namespace DocumentationMaintenance
{
    internal enum ProcessingStage {
        Pending,
        Running,
        Finished
    }
}
