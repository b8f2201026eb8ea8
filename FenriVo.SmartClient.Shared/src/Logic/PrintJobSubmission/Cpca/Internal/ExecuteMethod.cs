using FenriVo.Utility.Linq;

namespace FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.Cpca.Internal;

/// <summary>
/// Represents a CPCA packet that encapsulates a command for executing a method.
/// This operation code is used to invoke specific methods, such as paper size adjustment or fit to media size.
///<para>
/// Wiki: ExecuteMethod
/// </para>
/// </summary>
#nullable disable
internal sealed class ExecuteMethod : Packet
{
    #region Initialize object

    private ExecuteMethod(byte[] data)
    {
        Parameter = data;
    }

    #endregion

    protected override byte[] Flags => [4];

    protected override OperationCode OperationCode => new(29);

    /// <summary>
    /// Gets the parameter for the execute method operation, which includes key-value pairs.
    /// </summary>
    protected override byte[] Parameter { get; }

    #region ExecuteMethod

    /// <summary>
    /// Creates an ExecuteMethod instance to set the paper size to "AUTO".
    /// </summary>
    /// <remarks>
    ///  Use this method to automatically determine the optimal paper size for a job during execution.
    /// </remarks>
    /// <returns>An instance of <see cref="ExecuteMethod"/> configured to set the paper size to "AUTO".</returns>
    public static ExecuteMethod PaperSizeAuto()
    {
        var key = System.Text.Encoding.ASCII.GetBytes("PAPERSIZEAUTO");
        var value = System.Text.Encoding.ASCII.GetBytes("ON");
        return new ExecuteMethod(CreateKeyValuePair(key, value));
    }

    /// <summary>
    /// Creates an ExecuteMethod instance to disable the "FITTOMEDIASIZE" setting.
    /// </summary>
    /// <remarks>
    ///  Use this method to ensure that the print job does not resize the content to fit the media size.
    /// </remarks>
    /// <returns>An <see cref="ExecuteMethod"/> instance configured to disable the "FITTOMEDIASIZE" setting.</returns>
    public static ExecuteMethod FitToMediaSizeOff()
    {
        var key = System.Text.Encoding.ASCII.GetBytes("FITTOMEDIASIZE");
        var value = System.Text.Encoding.ASCII.GetBytes("OFF");
        return new ExecuteMethod(CreateKeyValuePair(key, value));
    }

    #endregion

    #region private Methods

    private static byte[] CreateKeyValuePair(byte[] key, byte[] value)
    {
        // Five leading zero bytes, followed by fixed marker bytes, then key and value, each with a
        // one-byte length.
        return new[]
        {
            new byte[5],
            CpcaByteHelper.ConvertToOneByte(143),
            CpcaByteHelper.ConvertToTwoBytes(128),

            CpcaByteHelper.ConvertToOneByte((byte)key.Length),
            key,
            CpcaByteHelper.ConvertToOneByte((byte)value.Length),
            value
        }.ToFlatArray();
    }

    #endregion
}
