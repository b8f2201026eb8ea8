/*
 * Base for every CPCA packet: subclasses supply the operation code and parameter, and may change
 * the flags and declared length, while GetBytes prepends a fixed header. With one-byte flags that
 * header is 20 bytes, ending with the fixed user, password and channel fields.
 */
using FenriVo.Utility.Linq;

namespace FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.Cpca.Internal;

#pragma warning disable CA1018 // Mark attributes with AttributeUsageAttribute
internal abstract class Packet
#pragma warning restore CA1018 // Mark attributes with AttributeUsageAttribute
{
    private static readonly byte[] HeaderId = [0xCD, 0xCA];
    private static readonly byte[] Version = [0x10];
    private static readonly byte[] UserId = new byte[4];
    private static readonly byte[] Password = new byte[4];
    private static readonly byte[] Channel = new byte[2];
    /// <summary>
    /// Two zero bytes until SetBlockNumber is called; it is the only per-instance state, so a
    /// reused packet keeps the last number set.
    /// </summary>
    private byte[] blockNumber = new byte[2];

    protected abstract OperationCode OperationCode { get; }

    protected abstract byte[] Parameter { get; }

    protected virtual byte[] Flags => [0x00];

    protected virtual ParameterLength ParameterLength => new((ushort)Parameter.Length);

    /// <summary>
    ///     Set the packet number when multiple packets are sent. It must start with number 1.
    /// </summary>
    public void SetBlockNumber(ushort value) => blockNumber = value.ConvertToTwoBytes();

    public byte[] GetBytes() => new[]
        {
            HeaderId,
            Version,
            Flags,
            OperationCode.Value,
            blockNumber,
            ParameterLength.Value,
            UserId,
            Password,
            Channel,
            Parameter
        }
        .ToFlatArray();
}
