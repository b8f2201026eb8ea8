/*
 * Declares an exception for invalid configuration, with empty, message, and message-plus-cause
 * constructors that pass their arguments to Exception.
 */
using System;

namespace FenriVo.SmartClient.Data.Configuration {
    public class InvalidIppConfigurationException:Exception {
        public InvalidIppConfigurationException() { }
        public InvalidIppConfigurationException(string message) : base(message) { }
        /// <summary>
        /// Keeps the underlying failure available as InnerException.
        /// </summary>
        public InvalidIppConfigurationException(string message, Exception innerException) : base(message, innerException) { }
    }
}
