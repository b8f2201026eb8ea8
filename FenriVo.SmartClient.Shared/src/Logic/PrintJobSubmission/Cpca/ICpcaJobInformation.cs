/*
 * Job settings that ICpcaService reads when it builds an envelope. The user name, job name and box
 * number may be null.
 */
namespace FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.Cpca;

public interface ICpcaJobInformation
{
    string? Username { get; }
    string? Jobname { get; }
    ushort? BoxNumber { get; }
    bool ForceMonochrome { get; }
    ushort CopyCount { get; }
    DuplexMode DuplexMode { get; }
    Stapling Stapling { get; }
    HolePunch HolePunch { get; }
}
