/*
 * Sends traffic to a device: an IPP request with its own timeout that returns the IPP response,
 * and a mailbox request.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using FenriVo.Ipp.Codec;
using FenriVo.Utility.IO;

namespace FenriVo.SmartClient.Shared.Logic.Http;

public interface IDeviceServer
{
    Task<IppResponse> SendIppRequestAsync(Uri uploadUri, IppRequest request, TimeSpan timeout,
        CancellationToken cancellationToken);

    /// <summary>
    /// The envelope is a TempFile, the same type that ICpcaService.CreateCpcaEnvelopeAsync returns.
    /// </summary>
    Task SendMailboxRequestAsync(Uri uploadUri, TempFile cpcaEnvelope, CancellationToken cancellationToken);
}
