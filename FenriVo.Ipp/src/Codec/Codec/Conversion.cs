/*
 * Converts between raw attribute-value bytes and .NET values, with the ToX methods decoding and
 * the ToMemory overloads encoding. Multi-byte integers are big-endian on the wire, so both
 * directions reverse BitConverter's byte order. The composite forms (date-time, resolution, range,
 * string with language) are built from the Int16 and Int32 helpers. Fixed-size decoders check the
 * byte count first and throw ArgumentException on a wrong length or an unknown marker byte, and
 * string forms take their Encoding from the caller.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using FenriVo.Ipp.Codec.Attributes.Types;
using FenriVo.Ipp.Codec.Extensions;

namespace FenriVo.Ipp.Codec.Codec;

public static class Conversion
{
    private const byte BooleanFalseValue = 0;

    private const byte BooleanTrueValue = 1;

    private const byte DateTimePositiveOffsetValue = 43;

    private const byte DateTimeNegativeOffsetValue = 45;

    private const byte ResolutionDotsPerInchValue = 3;

    private const byte ResolutionDotsPerCentimeterValue = 4;

    public static bool ToBoolean(ReadOnlyCollection<byte> value)
    {
        if (value.Count != 1)
        {
            throw new ArgumentException("must be one byte", "value");
        }
        return value[0] switch
        {
            BooleanFalseValue => false, 
            BooleanTrueValue => true, 
            _ => throw new ArgumentException("must be 0 or 1", "value"), 
        };
    }

    public static short ToInt16(ReadOnlyCollection<byte> value)
    {
        if (value.Count != 2)
        {
            throw new ArgumentException("must be two bytes", "value");
        }
        // The two bytes are swapped before BitConverter reads them, so on a little-endian host the
        // wire bytes 01 02 give 258.
        return BitConverter.ToInt16(new byte[2]
        {
            value[1],
            value[0]
        }, 0);
    }

    /// <summary>
    /// Big endian to little endian
    /// </summary>
    public static int ToInt32(ReadOnlyCollection<byte> value)
    {
        if (value.Count != 4)
        {
            throw new ArgumentException("must be four bytes", "value");
        }
        // Example on a little-endian host: wire bytes 00 00 01 00 are reversed to 00 01 00 00 and
        // read as 256.
        return BitConverter.ToInt32(new byte[4]
        {
            value[3],
            value[2],
            value[1],
            value[0]
        }, 0);
    }

    public static DateTimeOffset ToDateTimeOffset(ReadOnlyCollection<byte> value)
    {
        if (value.Count != 11)
        {
            throw new ArgumentException("must be eleven bytes", "value");
        }
        // The layout is a two-byte year, then month, day, hour, minute, second, tenths of a second
        // (scaled by 100 into milliseconds, so 5 becomes 500), a sign byte, and the offset hours
        // and minutes. Any sign byte other than the positive marker makes both offset parts
        // negative. The DateTimeOffset constructor throws if a field is out of range.
        return new DateTimeOffset(ToInt16(value.Slice(0, 2).AsReadOnly()), value[2], value[3], value[4], value[5], value[6], (int)value[7] * 100, new TimeSpan(((value[8] == DateTimePositiveOffsetValue) ? 1 : (-1)) * value[9], ((value[8] == DateTimePositiveOffsetValue) ? 1 : (-1)) * value[10], 0));
    }

    public static string ToString(ReadOnlyCollection<byte> value, Encoding encoding)
    {
        return encoding.GetString(value.ToArray());
    }

    public static Resolution ToResolution(ReadOnlyCollection<byte> value)
    {
        if (value.Count != 9)
        {
            throw new ArgumentException("must be nine bytes", "value");
        }
        // Bytes 0–3 and 4–7 are the big-endian X and Y resolutions, and byte 8 is the unit; only
        // the dots-per-inch and dots-per-centimeter markers are accepted.
        int resolutionX = ToInt32(value.Slice(0, 4).AsReadOnly());
        int resolutionY = ToInt32(value.Slice(4, 4).AsReadOnly());
        switch (value[8])
        {
            case ResolutionDotsPerInchValue:
                return new Resolution(resolutionX, resolutionY, ResolutionUnit.DotsPerInch);
            case ResolutionDotsPerCentimeterValue:
                return new Resolution(resolutionX, resolutionY, ResolutionUnit.DotsPerCentimeter);
            default:
                throw new ArgumentException("unit must be 3 or 4", "value");
        }
    }

    public static RangeOfInteger ToRangeOfInteger(ReadOnlyCollection<byte> value)
    {
        if (value.Count != 8)
        {
            throw new ArgumentException("must be eight bytes", "value");
        }
        // The value is a minimum and then a maximum, each a big-endian four-byte integer.
        return new RangeOfInteger(ToInt32(value.Slice(0, 4).AsReadOnly()), ToInt32(value.Slice(4, 4).AsReadOnly()));
    }

    public static StringWithLanguage ToStringWithLanguage(ReadOnlyCollection<byte> value, Encoding encoding)
    {
        if (value.Count < 4)
        {
            throw new ArgumentException("must be at least four bytes", "value");
        }
        // The wire layout is a two-byte language length, the language bytes, a two-byte text
        // length, and the text bytes. For language "en" and text "hi" that is 00 02 'e' 'n' 00 02
        // 'h' 'i', eight bytes, which passes both length checks.
        short languageLength = ToInt16(value.Slice(0, 2).AsReadOnly());
        if (value.Count < 4 + languageLength)
        {
            throw new ArgumentException("invalid encoding", "value");
        }
        string natural = ToString(value.Slice(2, languageLength).AsReadOnly(), encoding);
        short textLength = ToInt16(value.Slice(2 + languageLength, 2).AsReadOnly());
        // The total must match exactly, so trailing bytes after the text are rejected rather than
        // ignored.
        if (value.Count != 4 + languageLength + textLength)
        {
            throw new ArgumentException("invalid encoding", "value");
        }
        string withoutLanguage = ToString(value.Slice(4 + languageLength, textLength).AsReadOnly(), encoding);
        return new StringWithLanguage(natural, withoutLanguage);
    }

    public static ReadOnlyCollection<byte> ToMemory(bool value)
    {
        return new ReadOnlyCollection<byte>(new byte[1] { value ? BooleanTrueValue : BooleanFalseValue });
    }

    /// <summary>
    /// Little endian to big endian
    /// </summary>
    public static ReadOnlyCollection<byte> ToMemory(short value)
    {
        // The wire order is big-endian, so on a little-endian host the value 258 is written as 01
        // 02.
        byte[] bytes = BitConverter.GetBytes(value);

        return new ReadOnlyCollection<byte>(new byte[2] { bytes[1], bytes[0] });
    }

    public static ReadOnlyCollection<byte> ToMemory(byte value)
    {
        // Only the first byte of the two-byte form is kept; on a little-endian host that is the
        // byte value itself.
        byte[] bytes = BitConverter.GetBytes((short)value);
        return new ReadOnlyCollection<byte>(new byte[1] { bytes[0] });
    }

    /// <summary>
    /// Little endian to big endian
    /// </summary>
    public static ReadOnlyCollection<byte> ToMemory(int value)
    {
        byte[] bytes = BitConverter.GetBytes(value);
        return new ReadOnlyCollection<byte>(new byte[4] { bytes[3], bytes[2], bytes[1], bytes[0] });
    }

    public static ReadOnlyCollection<byte> ToMemory(DateTimeOffset value)
    {
        // This mirrors ToDateTimeOffset. Milliseconds are cut to tenths, so 999 ms is written as
        // 9. The sign marker comes from the hours part of the offset, while hours and minutes are
        // written as absolute values.
        ReadOnlyCollection<byte> yearBytes = ToMemory((short)value.Year);
        return new byte[11]
        {
            yearBytes[0],
            yearBytes[1],
            (byte)value.Month,
            (byte)value.Day,
            (byte)value.Hour,
            (byte)value.Minute,
            (byte)value.Second,
            (byte)(value.Millisecond / 100),
            (value.Offset.Hours >= 0) ? DateTimePositiveOffsetValue : DateTimeNegativeOffsetValue,
            (byte)Math.Abs(value.Offset.Hours),
            (byte)Math.Abs(value.Offset.Minutes)
        }.AsReadOnly();
    }

    public static ReadOnlyCollection<byte> ToMemory(string value, Encoding encoding)
    {
        return new ReadOnlyCollection<byte>(encoding.GetBytes(value));
    }

    public static ReadOnlyCollection<byte> ToMemory(Resolution value)
    {
        byte[] array = new byte[9];
        // The nine bytes are X at offset 0, Y at 4 and the unit at 8; the unit is the enum's
        // underlying value cast to a byte.
        ToMemory(value.ResolutionX).CopyTo(array, 0);
        ToMemory(value.ResolutionY).CopyTo(array, 4);
        ToMemory((byte)value.Unit).CopyTo(array, 8);
        return new ReadOnlyCollection<byte>(array);
    }

    public static ReadOnlyCollection<byte> ToMemory(RangeOfInteger value)
    {
        byte[] array = new byte[8];
        ToMemory(value.Minimum).CopyTo(array, 0);
        ToMemory(value.Maximum).CopyTo(array, 4);
        return array.AsReadOnly();
    }

    public static ReadOnlyCollection<byte> ToMemory(StringWithLanguage value, Encoding encoding)
    {
        using var ms = new System.IO.MemoryStream();
        var languageBytes = ToMemory(value.Natural, encoding)
            .ToArray();
        var textBytes = ToMemory(value.WithoutLanguage, encoding)
            .ToArray();
        // This writes the same layout that ToStringWithLanguage reads. Each part is encoded first,
        // so the two-byte prefix holds its byte length, not its character count.
        ms.Write(ToMemory((short) languageBytes.Length).ToArray());
        ms.Write(languageBytes);
        ms.Write(ToMemory((short) textBytes.Length).ToArray());
        ms.Write(textBytes);
        return ms
            .ToArray()
            .AsReadOnly();
    }
}
