/*
 * Defines two exception types that add no members of their own; each constructor passes its
 * message, and optionally an inner exception, straight to the matching base constructor.
 */
using System;

namespace ValsaVex
{
    public class CpInvalidOperationException : InvalidOperationException
    {
        public CpInvalidOperationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        public CpInvalidOperationException(string message)
            : base(message)
        {
        }
    }

    public class CpException : Exception
    {
        public CpException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        public CpException(string message)
            : base(message)
        {
        }
    }
}
