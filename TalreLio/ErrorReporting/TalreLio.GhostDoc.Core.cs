/*
 * Exception type with one fixed message saying a property file cannot be loaded.
 */
using System;

namespace ErrorReporting {
    internal sealed class PropertyFileException : Exception {
        private const string DefaultMessage = "Cannot load a property file";
        public PropertyFileException() : base("Cannot load a property file") {
        }
    }
}
