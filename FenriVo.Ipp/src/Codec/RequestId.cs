/*
 * An int request identifier compared by value; ToString gives eight hex digits, so 42 prints as
 * 0x0000002A.
 */
namespace FenriVo.Ipp.Codec;

public sealed class RequestId : StrongEquatableType<int>
{
    public RequestId(int value)
        : base(value)
    {
    }

    public override string ToString()
    {
        return $"0x{base.Value:X8}";
    }
}
