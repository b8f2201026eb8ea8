/*
 * Contract that maps one RequestString to a ResponseString synchronously.
 */
using FenriVo.SmartClient.InterProcessCommunication.Shared.Models;

namespace FenriVo.SmartClientMac.Logic.Cups;

internal interface ICupsRequestHandler
{
    ResponseString HandleRequest(RequestString strRequest);
}
