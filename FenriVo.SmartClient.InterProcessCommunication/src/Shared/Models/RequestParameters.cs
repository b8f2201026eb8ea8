/*
 * Common base for every request payload type used with Request.
 */
namespace FenriVo.SmartClient.InterProcessCommunication.Shared.Models;

public abstract class RequestParameters
{
    protected RequestParameters() { }
}
