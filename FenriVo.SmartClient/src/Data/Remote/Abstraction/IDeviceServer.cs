namespace FenriVo.SmartClient.Data.Remote.Abstraction
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using JetBrains.Annotations;
    using FenriVo.Ipp.Codec;

    /// <summary>
    /// Wrapper for UniFLOW Online device server API.
    /// </summary>
    [PublicAPI("Wrapper for UniFLOW Online device server API")]
    public interface IDeviceServer
    {
        /// <summary>
        /// Sends the ipp request to the cloud device server with the given upload uri.
        /// </summary>
        Task<IppResponse> SendIppRequestAsync(Uri uploadUri, IppRequest request, CancellationToken cancellationToken);
    }
}
