/*
 * Exception thrown by EstimationSession.GetNextItem when the session holds no information
 * criteria; each constructor passes its arguments on to Exception.
 */
using System;
using System.Runtime.Serialization;

namespace AdaptivityCore {

    [System.Serializable]
    public class InvalidCriteriaException : Exception {

        public InvalidCriteriaException() {
        }
        public InvalidCriteriaException(string message) : base(message) {
        }
        public InvalidCriteriaException(string message, Exception inner) : base(message, inner) {
        }
        /// <summary>
        /// Restores the exception from serialized data when it is deserialized.
        /// </summary>
        protected InvalidCriteriaException(
          SerializationInfo info,
          StreamingContext context) : base(info, context) {
        }
    }
}
