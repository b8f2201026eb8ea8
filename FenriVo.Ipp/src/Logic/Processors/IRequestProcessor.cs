using System.Threading.Tasks;
using FenriVo.Ipp.Codec;
using System.Collections.Generic;
using FenriVo.Ipp.Codec.Attributes;

namespace FenriVo.Ipp.Logic.Processors
{
    /// <summary>
    /// Handler for one request operation. SupportedAttributes lists the attribute names the
    /// operation accepts.
    /// </summary>
    public interface IRequestProcessor
    {
        /// <summary>
        ///     Gets a list of <see cref="AttributeName"/> of
        ///     supported attributes for an operation.
        /// </summary>
        List<AttributeName> SupportedAttributes { get; }
        
        /// <summary>
        ///     Process the request.
        /// </summary>
        /// <returns><see cref="Task{IppResponse}"/></returns>
        Task<IppResponse> ProcessRequestAsync(IppRequest ippRequest);
    }
}
