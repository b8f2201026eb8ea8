/*
 * Builds the binder-level packets of a job, one per factory call. Each static factory encodes a
 * single attribute, without a size prefix, and keeps those bytes as the packet parameter, while
 * the base Packet receives the operation code from the override. FinishingOptions is the only
 * factory that combines several pieces. HandleStaple and HandlePunch each add at most one
 * FinishingEntry to a shared list, and the list is then written behind a one-byte count. Instances
 * hold no state beyond their fixed parameter bytes.
 */
using System.ComponentModel;
using FenriVo.Utility.Linq;

namespace FenriVo.SmartClient.Shared.Logic.PrintJobSubmission.Cpca.Internal;

#pragma warning disable CA1018 // Mark attributes with AttributeUsageAttribute
/// <summary>
/// Binder-level settings, one attribute per packet, all with operation 21.
/// </summary>
internal sealed class SetBinder : Packet
#pragma warning restore CA1018 // Mark attributes with AttributeUsageAttribute
{
    /// <summary>
    /// The constructor is private, so only the factories below can create a packet, and each
    /// packet's parameter is fixed when it is built.
    /// </summary>
    private SetBinder(byte[] parameter) => Parameter = parameter;

    protected override OperationCode OperationCode => new(21);

    /// <summary>
    /// This property is get-only and set once by the constructor, so reading it again returns the
    /// same bytes.
    /// </summary>
    protected override byte[] Parameter { get; }

    public static SetBinder BinderTypeBody()
    {
        // The value is a single byte, 2, under attribute 2227. Unlike the attributes in JobStart2,
        // it is written without a size prefix.
        var attribute = new AttributeWithoutSize(new AttributeId(2227), new AttributeData(CpcaByteHelper.ConvertToOneByte(2)));

        return new SetBinder(attribute.Value);
    }

    /// <summary>
    /// Uses the same 0xFE/0xFFFE medium id and zero size as SetDocument.MediumDefault, but with
    /// MediumCriterion's Default orientation.
    /// </summary>
    public static SetBinder MediumCriterionDefault()
    {
        var mediumCriterion = new MediumCriterion(new MediumBase.MediumId(0xFE, 0xFE, 0xFFFE),
            new MediumBase.Size(0, 0), MediumCriterion.Orientation.Default);
        // The attribute data is just the encoded MediumCriterion bytes, passed through unchanged.
        var attribute = new AttributeWithoutSize(new AttributeId(2213), new AttributeData(mediumCriterion.Value));

        return new SetBinder(attribute.Value);
    }

    public static SetBinder Collate()
    {
        // The data is the fixed one-byte value 11, and this factory takes no arguments.
        var attribute = new AttributeWithoutSize(new AttributeId(2008),
            new AttributeData(CpcaByteHelper.ConvertToOneByte(11)));

        return new SetBinder(attribute.Value);
    }

    public static SetBinder Copies(ushort copies)
    {
        // The copy count is written as two bytes, so any ushort value is sent without truncation,
        // from 0 up to 65535.
        var attribute = new AttributeWithoutSize(new AttributeId(2007),
            new AttributeData(copies.ConvertToTwoBytes()));

        return new SetBinder(attribute.Value);
    }

    /// <summary>
    /// Requires at least one of stapling or punching. The value is a one-byte entry count followed
    /// by 4-byte entries, stapling before punching.
    /// </summary>
    public static SetBinder FinishingOptions(Stapling stapling, HolePunch holePunch)
    {
        // This compares against HolePunch.None, while HandlePunch treats a null argument as "no
        // punch".
        if (stapling == Stapling.None && holePunch == HolePunch.None)
            throw new ArgumentException(
                $"{nameof(FinishingOptions)} cannot be called with {nameof(stapling)}: {stapling} and {nameof(holePunch)}: {holePunch}");

        // Staple is handled before punch, so the staple entry always comes first. Each handler
        // adds zero or one entry, so the list ends up with at most two.
        List<FinishingEntry> finishingEntries = [];

        HandleStaple(finishingEntries, stapling);
        HandlePunch(finishingEntries, holePunch);

        // Each entry gives 4 bytes. For example, TopLeft stapling plus a left punch gives 8 entry
        // bytes, and with the count byte of 2 the value is 9 bytes.
        var entriesData = finishingEntries.SelectMany(entry => entry.Value).ToArray();

        // The count is cast to byte, which is safe because the list holds no more than two
        // entries.
        var value = new[]
            {
                ((byte)finishingEntries.Count).ConvertToOneByte(),
                entriesData
            }
            .ToFlatArray();

        var attribute = new AttributeWithoutSize(new AttributeId(2010), new AttributeData(value));

        return new SetBinder(attribute.Value);
    }

    /// <summary>
    /// Maps the hole type to a capacity byte. Unlisted types use 3, the same value as Dual.
    /// </summary>
    public static SetBinder HoleCount(HolePunch punchType)
    {
        // Maps the hole type to the capacity byte. For example, HoleType.Triple gives 4 and
        // HoleType.QuadFrench gives 6.
        byte GetFinishingUnitCapacity(HolePunch punch) => punch.Type switch
        {
            HoleType.Dual => 3,
            HoleType.Triple => 4,
            HoleType.QuadFrench => 6,
            HoleType.QuadSwedish => 7,
            _ => 3
        };

        // A null punchType throws here, before any bytes are built, because the capacity lookup
        // reads punch.Type.
        if (punchType is null)
            throw new ArgumentException("Must not be null.", nameof(punchType));

        // The value is 13 bytes in total: header 1, function 1, 0xFF 1, capacity 1, position 7 and
        // movement 2. Only the capacity byte depends on the argument.
        var unitInformationHeader = new byte[] { 0x01 };
        var unitPositionInformation = new byte[] { 0x01, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
        // A new byte array is all zeros, so the movement amount is always two zero bytes.
        var unitMovementAmount = new byte[2];
        var value = new[]
            {
                unitInformationHeader,
                CpcaByteHelper.ConvertToOneByte(3), // hole count button function.,
                CpcaByteHelper.ConvertToOneByte(0xFF), // always 0xFF
                GetFinishingUnitCapacity(punchType).ConvertToOneByte(),
                unitPositionInformation,
                unitMovementAmount
            }
            .ToFlatArray();

        var attribute = new AttributeWithoutSize(new AttributeId(2392), new AttributeData(value));

        return new SetBinder(attribute.Value);
    }

    /// <summary>
    /// Only left-side punching is encoded; any other position throws.
    /// </summary>
    private static void HandlePunch(List<FinishingEntry> finishingEntries, HolePunch? holePunch)
    {
        // Because of the null-conditional, a null holePunch gives a null position, so nothing is
        // added. The hole type is not encoded here; every left punch becomes the same PunchAnyLeft
        // entry, and HoleCount is the method that carries the type.
        switch (holePunch?.Position)
        {
            case HolePosition.Left:
                finishingEntries.Add(FinishingEntry.PunchAnyLeft());
                break;
            case null:
                break;
            default:
                // Here holePunch is known to be non-null, because a null value already matched
                // case null.
                throw new InvalidEnumArgumentException(nameof(holePunch), (int)holePunch.Position, typeof(HolePunch));
        }
    }

    private static void HandleStaple(List<FinishingEntry> finishingEntries, Stapling stapling)
    {
        // Each Stapling value except None adds exactly one entry. None adds nothing, and undefined
        // enum values throw.
        switch (stapling)
        {
            case Stapling.TopLeft:
                finishingEntries.Add(FinishingEntry.StaplingTopLeft());
                break;
            case Stapling.BottomLeft:
                finishingEntries.Add(FinishingEntry.StaplingBottomLeft());
                break;
            case Stapling.TopRight:
                finishingEntries.Add(FinishingEntry.StaplingTopRight());
                break;
            case Stapling.BottomRight:
                finishingEntries.Add(FinishingEntry.StaplingBottomRight());
                break;
            case Stapling.DualLeft:
                finishingEntries.Add(FinishingEntry.StaplingDualLeft());
                break;
            case Stapling.DualTop:
                finishingEntries.Add(FinishingEntry.StaplingDualTop());
                break;
            case Stapling.DualSaddle:
                finishingEntries.Add(FinishingEntry.SaddleStitch());
                break;
            case Stapling.None:
                break;
            default:
                throw new InvalidEnumArgumentException(nameof(stapling), (int)stapling, typeof(Stapling));
        }
    }

    /// <summary>
    /// Each entry is 4 bytes: type (1), count (1), location (2). For example, PunchAnyLeft is 05 FF
    /// 00 D3.
    /// </summary>
    private class FinishingEntry
    {
        /// <summary>
        /// These codes are the first byte of an entry. Saddle stitch uses its own type, 0x0E,
        /// directly instead of one of these constants.
        /// </summary>
        private const byte TypePunching = 0x05;
        private const byte TypeStapling = 0x0C;
        private const byte CountAny = 0xFF;
        /// <summary>
        /// Single-staple entries use count 0x66 and the two dual-staple entries use 0x67. Punching
        /// and saddle stitch use 0xFF.
        /// </summary>
        private const byte CountOneStaple = 0x66;
        private const byte CountTwoStaple = 0x67;
        /// <summary>
        /// Left punching and dual-left stapling share this location code; only their type and count
        /// bytes differ.
        /// </summary>
        private const ushort LocationLeft = 0x00D3;

        /// <summary>
        /// The fields are converted to byte arrays once, here, so Value only has to concatenate
        /// them.
        /// </summary>
        private FinishingEntry(byte type, byte count, ushort location)
        {
            Type = type.ConvertToOneByte();
            Count = count.ConvertToOneByte();
            Location = location.ConvertToTwoBytes();
        }

        /// <summary>
        /// Value builds a new 4-byte array on each read, in the order type, count, location.
        /// </summary>
        public byte[] Value => new[]
            {
                Type,
                Count,
                Location
            }
            .ToFlatArray();

        private byte[] Type { get; }
        private byte[] Count { get; }
        private byte[] Location { get; }

        public static FinishingEntry PunchAnyLeft()
        {
            return new FinishingEntry(TypePunching, CountAny, LocationLeft);
        }

        public static FinishingEntry StaplingTopLeft()
        {
            return new FinishingEntry(TypeStapling, CountOneStaple, 0x00CA);
        }

        public static FinishingEntry StaplingBottomLeft()
        {
            return new FinishingEntry(TypeStapling, CountOneStaple, 0x00CB);
        }

        public static FinishingEntry StaplingTopRight()
        {
            return new FinishingEntry(TypeStapling, CountOneStaple, 0x00CC);
        }

        public static FinishingEntry StaplingBottomRight()
        {
            return new FinishingEntry(TypeStapling, CountOneStaple, 0x00CD);
        }

        public static FinishingEntry StaplingDualLeft()
        {
            return new FinishingEntry(TypeStapling, CountTwoStaple, LocationLeft);
        }

        public static FinishingEntry StaplingDualTop()
        {
            return new FinishingEntry(TypeStapling, CountTwoStaple, 0x00D5);
        }

        public static FinishingEntry SaddleStitch()
        {
            // This entry is created from Stapling.DualSaddle, yet it does not use the stapling
            // type: it has type 0x0E, count 0xFF and location 0xFFFF.
            return new FinishingEntry(0x0E, CountAny, 0xFFFF);
        }
    }
}
