/*
 * Defines an exception type whose four constructors pass their arguments unchanged to the matching
 * System.Exception constructors.
 */
using System;
using System.Runtime.Serialization;

namespace Zenritro.ZENLELIX.Business.ModelCP2
{
    public class BatchStreamException : Exception
    {
        public BatchStreamException()
        {
        }

        public BatchStreamException(string message)
            : base(message)
        {
        }

        public BatchStreamException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// The serialization constructor lets the exception be rebuilt from SerializationInfo
        /// during deserialization.
        /// </summary>
        public BatchStreamException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
