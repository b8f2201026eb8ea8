/*
 * Exception for reporting an IPP submission failure, with an optional inner exception carrying the
 * underlying cause.
 */
using System;

namespace FenriVo.Ipp.Logic
{
    public sealed class IppSubmissionException : Exception
    {
        public IppSubmissionException(string message) 
            : base(message) { }

        public IppSubmissionException(string message, Exception innerException) 
            : base(message, innerException) { }
    }
}
