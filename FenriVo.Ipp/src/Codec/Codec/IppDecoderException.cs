using System;

namespace FenriVo.Ipp.Codec.Codec
{
    /// <summary>
    /// An exception thrown while decoding an IPP message.
    /// </summary>
    public sealed class IppDecoderException : Exception
    {


        /// <summary>
        /// Initializes a new <see cref="IppDecoderException"/> instance.
        /// </summary>
        public IppDecoderException()
        {
        }


    }
}
