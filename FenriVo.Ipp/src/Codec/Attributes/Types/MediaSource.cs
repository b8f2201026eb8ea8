/*
 * Represents a media source as a typed string, with named instances for the common source names
 * and an enum that mirrors them. The private table links each named instance to its enum member,
 * and that one table drives all three queries: IsKeyword tests membership, AsKeyword returns the
 * member or null, and ToString marks members with a trailing star. Any other string can still be
 * wrapped through the public constructor, and it reports as not a keyword. As with the other coded
 * types, the table has to be initialized after the instances it uses, which the declaration order
 * provides.
 */
using System.Collections.Generic;

namespace FenriVo.Ipp.Codec.Attributes.Types
{
    public sealed class MediaSource : StrongEquatableType<string>
    {
        /// <summary>
        /// Members take implicit values from their position, starting at 0 for Alternate, so
        /// inserting or reordering a member shifts the number of every later one for any code that
        /// casts or stores them as integers. The enum is separate from the string values; only the
        /// table below connects a member to its string.
        /// </summary>
        public enum Keyword
        {
            Alternate,
            AlternateRoll,
            Auto,
            Bottom,
            ByPassTray,
            Center,
            Disc,
            Envelope,
            Hagaki,
            LargeCapacity,
            Left,
            Main,
            MainRoll,
            Manual,
            Middle,
            Photo,
            Rear,
            Right,
            Roll1,
            Roll2,
            Roll3,
            Roll4,
            Roll5,
            Roll6,
            Roll7,
            Roll8,
            Roll9,
            Roll10,
            Side,
            Top,
            Tray1,
            Tray2,
            Tray3,
            Tray4,
            Tray5,
            Tray6,
            Tray7,
            Tray8,
            Tray9,
            Tray10,
            Tray11,
            Tray12,
            Tray13,
            Tray14,
            Tray15,
            Tray16,
            Tray17,
            Tray18,
            Tray19,
            Tray20
        }

        /// <summary>
        /// Each instance wraps a lowercase hyphenated name. These instances are the keys of the
        /// table below, so a new name needs both an instance here and an entry there, or it will
        /// not count as a keyword.
        /// </summary>
        public static readonly MediaSource Alternate = new MediaSource("alternate");
        public static readonly MediaSource AlternateRoll = new MediaSource("alternate-roll");
        public static readonly MediaSource Auto = new MediaSource("auto");
        public static readonly MediaSource Bottom = new MediaSource("bottom");
        public static readonly MediaSource ByPassTray = new MediaSource("by-pass-tray");
        public static readonly MediaSource Center = new MediaSource("center");
        public static readonly MediaSource Disc = new MediaSource("disc");
        public static readonly MediaSource Envelope = new MediaSource("envelope");
        public static readonly MediaSource Hagaki = new MediaSource("hagaki");
        public static readonly MediaSource LargeCapacity = new MediaSource("large-capacity");
        public static readonly MediaSource Left = new MediaSource("left");
        public static readonly MediaSource Main = new MediaSource("main");
        public static readonly MediaSource MainRoll = new MediaSource("main-roll");
        public static readonly MediaSource Manual = new MediaSource("manual");
        public static readonly MediaSource Middle = new MediaSource("middle");
        public static readonly MediaSource Photo = new MediaSource("photo");
        public static readonly MediaSource Rear = new MediaSource("rear");
        public static readonly MediaSource Right = new MediaSource("right");
        public static readonly MediaSource Roll1 = new MediaSource("roll-1");
        public static readonly MediaSource Roll2 = new MediaSource("roll-2");
        public static readonly MediaSource Roll3 = new MediaSource("roll-3");
        public static readonly MediaSource Roll4 = new MediaSource("roll-4");
        public static readonly MediaSource Roll5 = new MediaSource("roll-5");
        public static readonly MediaSource Roll6 = new MediaSource("roll-6");
        public static readonly MediaSource Roll7 = new MediaSource("roll-7");
        public static readonly MediaSource Roll8 = new MediaSource("roll-8");
        public static readonly MediaSource Roll9 = new MediaSource("roll-9");
        public static readonly MediaSource Roll10 = new MediaSource("roll-10");
        public static readonly MediaSource Side = new MediaSource("side");
        public static readonly MediaSource Top = new MediaSource("top");
        public static readonly MediaSource Tray1 = new MediaSource("tray-1");
        public static readonly MediaSource Tray2 = new MediaSource("tray-2");
        public static readonly MediaSource Tray3 = new MediaSource("tray-3");
        public static readonly MediaSource Tray4 = new MediaSource("tray-4");
        public static readonly MediaSource Tray5 = new MediaSource("tray-5");
        public static readonly MediaSource Tray6 = new MediaSource("tray-6");
        public static readonly MediaSource Tray7 = new MediaSource("tray-7");
        public static readonly MediaSource Tray8 = new MediaSource("tray-8");
        public static readonly MediaSource Tray9 = new MediaSource("tray-9");
        public static readonly MediaSource Tray10 = new MediaSource("tray-10");
        public static readonly MediaSource Tray11 = new MediaSource("tray-11");
        public static readonly MediaSource Tray12 = new MediaSource("tray-12");
        public static readonly MediaSource Tray13 = new MediaSource("tray-13");
        public static readonly MediaSource Tray14 = new MediaSource("tray-14");
        public static readonly MediaSource Tray15 = new MediaSource("tray-15");
        public static readonly MediaSource Tray16 = new MediaSource("tray-16");
        public static readonly MediaSource Tray17 = new MediaSource("tray-17");
        public static readonly MediaSource Tray18 = new MediaSource("tray-18");
        public static readonly MediaSource Tray19 = new MediaSource("tray-19");
        public static readonly MediaSource Tray20 = new MediaSource("tray-20");

        /// <summary>
        /// Static initializers run in textual order, so this table must follow the instances above;
        /// moved above them, its keys would be null and the type would fail to initialize. Lookups
        /// go through the base type's Equals and GetHashCode. Whether a separately built
        /// MediaSource with the same text, for example new MediaSource("tray-1"), finds an entry
        /// depends on that base equality, as does any case sensitivity.
        /// </summary>
        private static readonly IReadOnlyDictionary<MediaSource, Keyword> Keywords = new Dictionary<MediaSource, Keyword>
        {
            { Alternate, Keyword.Alternate },
            { AlternateRoll, Keyword.AlternateRoll },
            { Auto, Keyword.Auto },
            { Bottom, Keyword.Bottom },
            { ByPassTray, Keyword.ByPassTray },
            { Center, Keyword.Center },
            { Disc, Keyword.Disc },
            { Envelope, Keyword.Envelope },
            { Hagaki, Keyword.Hagaki },
            { LargeCapacity, Keyword.LargeCapacity },
            { Left, Keyword.Left },
            { Main, Keyword.Main },
            { MainRoll, Keyword.MainRoll },
            { Manual, Keyword.Manual },
            { Middle, Keyword.Middle },
            { Photo, Keyword.Photo },
            { Rear, Keyword.Rear },
            { Right, Keyword.Right },
            { Roll1, Keyword.Roll1 },
            { Roll2, Keyword.Roll2 },
            { Roll3, Keyword.Roll3 },
            { Roll4, Keyword.Roll4 },
            { Roll5, Keyword.Roll5 },
            { Roll6, Keyword.Roll6 },
            { Roll7, Keyword.Roll7 },
            { Roll8, Keyword.Roll8 },
            { Roll9, Keyword.Roll9 },
            { Roll10, Keyword.Roll10 },
            { Side, Keyword.Side },
            { Top, Keyword.Top },
            { Tray1, Keyword.Tray1 },
            { Tray2, Keyword.Tray2 },
            { Tray3, Keyword.Tray3 },
            { Tray4, Keyword.Tray4 },
            { Tray5, Keyword.Tray5 },
            { Tray6, Keyword.Tray6 },
            { Tray7, Keyword.Tray7 },
            { Tray8, Keyword.Tray8 },
            { Tray9, Keyword.Tray9 },
            { Tray10, Keyword.Tray10 },
            { Tray11, Keyword.Tray11 },
            { Tray12, Keyword.Tray12 },
            { Tray13, Keyword.Tray13 },
            { Tray14, Keyword.Tray14 },
            { Tray15, Keyword.Tray15 },
            { Tray16, Keyword.Tray16 },
            { Tray17, Keyword.Tray17 },
            { Tray18, Keyword.Tray18 },
            { Tray19, Keyword.Tray19 },
            { Tray20, Keyword.Tray20 }
        };

        /// <summary>
        /// Accepts any string; nothing here checks it against the named sources.
        /// </summary>
        public MediaSource(string value) : base(value) { }

        /// <summary>
        /// True only when the table holds a key equal to this instance, so new
        /// MediaSource("tray-21") gives false because no such entry exists.
        /// </summary>
        public bool IsKeyword
            => Keywords.ContainsKey(this);

        /// <summary>
        /// Uses a single TryGetValue rather than testing IsKeyword first, and returns the matching
        /// member wrapped in a nullable, or null when it is absent. For example, Tray2 gives
        /// Keyword.Tray2 and an unknown string gives null.
        /// </summary>
        public Keyword? AsKeyword
            => Keywords.TryGetValue(this, out var value)
                ? (Keyword?)value
                : null;

        /// <summary>
        /// Adds a star after keyword sources only, so Tray1 prints "tray-1*" while new
        /// MediaSource("tray-21") prints "tray-21".
        /// </summary>
        public override string ToString()
            => Value + (IsKeyword ? "*" : string.Empty);
    }
}
