/*
 * Holds one ThreadPoolCallbackState and one FileAnalyzer together, handing each back unchanged
 * through its own getter.
 */
namespace Analysis
{
    internal sealed class DependencyHolder
    {
        private ThreadPoolCallbackState callbackState;
        private FileAnalyzer fileAnalyzer;

        /// <summary>
        /// Stores both references as passed, with no null checks, so a null argument comes back
        /// from its getter.
        /// </summary>
        public DependencyHolder(ThreadPoolCallbackState state, FileAnalyzer analyzer) { callbackState = state; fileAnalyzer = analyzer; }
        public ThreadPoolCallbackState GetFirstDependency() { return (callbackState); }
        public FileAnalyzer GetSecondDependency() { return (fileAnalyzer); }
    }
}
