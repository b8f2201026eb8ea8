/*
 * An IPP version as signed-byte major and minor parts; Default is 1.1, and ToString prints it as
 * 1.1.
 */
namespace FenriVo.Ipp.Codec;

public sealed class VersionNumber
{
    public static readonly VersionNumber Default = new VersionNumber(1, 1);

    public sbyte Major { get; }

    public sbyte Minor { get; }

    public VersionNumber(sbyte major, sbyte minor)
    {
        Major = major;
        Minor = minor;
    }

    public override string ToString()
    {
        return $"{Major}.{Minor}";
    }
}
