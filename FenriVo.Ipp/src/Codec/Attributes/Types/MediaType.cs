/*
 * Models a media-type value as a string that may or may not be one of a fixed set of known
 * keywords. Predefined static instances carry the known hyphenated strings, and a private table
 * maps those instances to members of the nested Keyword enum. IsKeyword, AsKeyword and ToString
 * all answer by looking the current instance up in that table. Any other string can still be
 * wrapped through the public constructor, and such a value is reported as not a keyword. The table
 * must be built after the instances it references, and the declaration order here ensures that.
 */
using System.Collections.Generic;

namespace FenriVo.Ipp.Codec.Attributes.Types
{
    /// <summary>
    /// IPP MediaType as either a keyword or another string value.
    /// </summary>
    public sealed class MediaType : StrongEquatableType<string>
    {
        /// <summary>
        /// Enum form of the known keywords, returned by AsKeyword so callers can switch over known
        /// values instead of comparing strings. Members carry no explicit numbers, so each gets its
        /// position counting from zero. Inserting a member anywhere but the end shifts the number
        /// of every member after it. Adding a member here changes nothing by itself: it also needs
        /// a static instance below and an entry in the Keywords table.
        /// </summary>
        public enum Keyword
        {
            Aluminum,
            Auto,
            BackPrintFilm,
            Cardboard,
            Cardstock,
            Cd,
            Continuous,
            ContinuousLong,
            ContinuousShort,
            CorrogatedBoard,
            Disc,
            DiscGlossy,
            DiscHighGloss,
            DiscMatte,
            DiscSatin,
            DiscSemiGloss,
            DoubleWall,
            Dvd,
            EndBoard,
            Envelope,
            EnvelopeArchival,
            EnvelopeBond,
            EnvelopeCoated,
            EnvelopeColored,
            EnvelopeCotton,
            EnvelopeFine,
            EnvelopeHeavyweight,
            EnvelopeInkjet,
            EnvelopeLightweight,
            EnvelopePlain,
            EnvelopePreprinted,
            EnvelopeWindow,
            Fabric,
            FabricArchival,
            FabricGlossy,
            FabricHighGloss,
            FabricMatte,
            FabricSemiGloss,
            FabricWaterproof,
            FullCutTabs,
            Glass,
            GlassColored,
            GlassOpaque,
            GlassSurfaced,
            GlassTextured,
            Labels,
            LabelsColored,
            LabelsGlossy,
            LabelsHighGloss,
            LabelsInkjet,
            LabelsMatte,
            LabelsPermanent,
            LabelsSatin,
            LabelsSecurity,
            LabelsSemiGloss,
            Letterhead,
            Metal,
            MetalGlossy,
            MetalHighGloss,
            MetalMatte,
            MetalSatin,
            MetalSemiGloss,
            MultiLayer,
            MultiPartForm,
            Other,
            Paper,
            Photographic,
            PhotographicArchival,
            PhotographicFilm,
            PhotographicGlossy,
            PhotographicHighGloss,
            PhotographicMatte,
            PhotographicSatin,
            PhotographicSemiGloss,
            Plastic,
            PlasticArchival,
            PlasticColored,
            PlasticGlossy,
            PlasticHighGloss,
            PlasticMatte,
            PlasticSatin,
            PlasticSemiGloss,
            PreCutTabs,
            Roll,
            Screen,
            ScreenPaged,
            SelfAdhesive,
            SelfAdhesiveFilm,
            SingleFace,
            SingleWall,
            Sleeve,
            Stationery,
            StationeryArchival,
            StationeryBond,
            StationeryCoated,
            StationeryColored,
            StationeryCotton,
            StationeryFine,
            StationeryHeavyweight,
            StationeryHeavyweightCoated,
            StationeryInkjet,
            StationeryLetterhead,
            StationeryLightweight,
            StationeryPreprinted,
            StationeryPrepunched,
            TabStock,
            Tractor,
            Transfer,
            Transparency,
            TripleWall
        }

        /// <summary>
        /// The static instances hold the lowercase, hyphen-separated text of each keyword, while
        /// the field and enum names use the same words in PascalCase. For example, BackPrintFilm
        /// holds back-print-film and StationeryHeavyweightCoated holds
        /// stationery-heavyweight-coated. A new known value needs a field here, a Keyword member
        /// and a table entry; with the field alone, IsKeyword stays false for it.
        /// </summary>
        public static readonly MediaType Aluminum = new MediaType("aluminum");
        public static readonly MediaType Auto = new MediaType("auto");
        public static readonly MediaType BackPrintFilm = new MediaType("back-print-film");
        public static readonly MediaType Cardboard = new MediaType("cardboard");
        public static readonly MediaType Cardstock = new MediaType("cardstock");
        public static readonly MediaType Cd = new MediaType("cd");
        public static readonly MediaType Continuous = new MediaType("continuous");
        public static readonly MediaType ContinuousLong = new MediaType("continuous-long");
        public static readonly MediaType ContinuousShort = new MediaType("continuous-short");
        public static readonly MediaType CorrogatedBoard = new MediaType("corrogated-board");
        public static readonly MediaType Disc = new MediaType("disc");
        public static readonly MediaType DiscGlossy = new MediaType("disc-glossy");
        public static readonly MediaType DiscHighGloss = new MediaType("disc-high-gloss");
        public static readonly MediaType DiscMatte = new MediaType("disc-matte");
        public static readonly MediaType DiscSatin = new MediaType("disc-satin");
        public static readonly MediaType DiscSemiGloss = new MediaType("disc-semi-gloss");
        public static readonly MediaType DoubleWall = new MediaType("double-wall");
        public static readonly MediaType Dvd = new MediaType("dvd");
        public static readonly MediaType EndBoard = new MediaType("end-board");
        public static readonly MediaType Envelope = new MediaType("envelope");
        public static readonly MediaType EnvelopeArchival = new MediaType("envelope-archival");
        public static readonly MediaType EnvelopeBond = new MediaType("envelope-bond");
        public static readonly MediaType EnvelopeCoated = new MediaType("envelope-coated");
        public static readonly MediaType EnvelopeColored = new MediaType("envelope-colored");
        public static readonly MediaType EnvelopeCotton = new MediaType("envelope-cotton");
        public static readonly MediaType EnvelopeFine = new MediaType("envelope-fine");
        public static readonly MediaType EnvelopeHeavyweight = new MediaType("envelope-heavyweight");
        public static readonly MediaType EnvelopeInkjet = new MediaType("envelope-inkjet");
        public static readonly MediaType EnvelopeLightweight = new MediaType("envelope-lightweight");
        public static readonly MediaType EnvelopePlain = new MediaType("envelope-plain");
        public static readonly MediaType EnvelopePreprinted = new MediaType("envelope-preprinted");
        public static readonly MediaType EnvelopeWindow = new MediaType("envelope-window");
        public static readonly MediaType Fabric = new MediaType("fabric");
        public static readonly MediaType FabricArchival = new MediaType("fabric-archival");
        public static readonly MediaType FabricGlossy = new MediaType("fabric-glossy");
        public static readonly MediaType FabricHighGloss = new MediaType("fabric-high-gloss");
        public static readonly MediaType FabricMatte = new MediaType("fabric-matte");
        public static readonly MediaType FabricSemiGloss = new MediaType("fabric-semi-gloss");
        public static readonly MediaType FabricWaterproof = new MediaType("fabric-waterproof");
        public static readonly MediaType FullCutTabs = new MediaType("full-cut-tabs");
        public static readonly MediaType Glass = new MediaType("glass");
        public static readonly MediaType GlassColored = new MediaType("glass-colored");
        public static readonly MediaType GlassOpaque = new MediaType("glass-opaque");
        public static readonly MediaType GlassSurfaced = new MediaType("glass-surfaced");
        public static readonly MediaType GlassTextured = new MediaType("glass-textured");
        public static readonly MediaType Labels = new MediaType("labels");
        public static readonly MediaType LabelsColored = new MediaType("labels-colored");
        public static readonly MediaType LabelsGlossy = new MediaType("labels-glossy");
        public static readonly MediaType LabelsHighGloss = new MediaType("labels-high-gloss");
        public static readonly MediaType LabelsInkjet = new MediaType("labels-inkjet");
        public static readonly MediaType LabelsMatte = new MediaType("labels-matte");
        public static readonly MediaType LabelsPermanent = new MediaType("labels-permanent");
        public static readonly MediaType LabelsSatin = new MediaType("labels-satin");
        public static readonly MediaType LabelsSecurity = new MediaType("labels-security");
        public static readonly MediaType LabelsSemiGloss = new MediaType("labels-semi-gloss");
        public static readonly MediaType Letterhead = new MediaType("letterhead");
        public static readonly MediaType Metal = new MediaType("metal");
        public static readonly MediaType MetalGlossy = new MediaType("metal-glossy");
        public static readonly MediaType MetalHighGloss = new MediaType("metal-high-gloss");
        public static readonly MediaType MetalMatte = new MediaType("metal-matte");
        public static readonly MediaType MetalSatin = new MediaType("metal-satin");
        public static readonly MediaType MetalSemiGloss = new MediaType("metal-semi-gloss");
        public static readonly MediaType MultiLayer = new MediaType("multi-layer");
        public static readonly MediaType MultiPartForm = new MediaType("multi-part-form");
        public static readonly MediaType Other = new MediaType("other");
        public static readonly MediaType Paper = new MediaType("paper");
        public static readonly MediaType Photographic = new MediaType("photographic");
        public static readonly MediaType PhotographicArchival = new MediaType("photographic-archival");
        public static readonly MediaType PhotographicFilm = new MediaType("photographic-film");
        public static readonly MediaType PhotographicGlossy = new MediaType("photographic-glossy");
        public static readonly MediaType PhotographicHighGloss = new MediaType("photographic-high-gloss");
        public static readonly MediaType PhotographicMatte = new MediaType("photographic-matte");
        public static readonly MediaType PhotographicSatin = new MediaType("photographic-satin");
        public static readonly MediaType PhotographicSemiGloss = new MediaType("photographic-semi-gloss");
        public static readonly MediaType Plastic = new MediaType("plastic");
        public static readonly MediaType PlasticArchival = new MediaType("plastic-archival");
        public static readonly MediaType PlasticColored = new MediaType("plastic-colored");
        public static readonly MediaType PlasticGlossy = new MediaType("plastic-glossy");
        public static readonly MediaType PlasticHighGloss = new MediaType("plastic-high-gloss");
        public static readonly MediaType PlasticMatte = new MediaType("plastic-matte");
        public static readonly MediaType PlasticSatin = new MediaType("plastic-satin");
        public static readonly MediaType PlasticSemiGloss = new MediaType("plastic-semi-gloss");
        public static readonly MediaType PreCutTabs = new MediaType("pre-cut-tabs");
        public static readonly MediaType Roll = new MediaType("roll");
        public static readonly MediaType Screen = new MediaType("screen");
        public static readonly MediaType ScreenPaged = new MediaType("screen-paged");
        public static readonly MediaType SelfAdhesive = new MediaType("self-adhesive");
        public static readonly MediaType SelfAdhesiveFilm = new MediaType("self-adhesive-film");
        public static readonly MediaType SingleFace = new MediaType("single-face");
        public static readonly MediaType SingleWall = new MediaType("single-wall");
        public static readonly MediaType Sleeve = new MediaType("sleeve");
        public static readonly MediaType Stationery = new MediaType("stationery");
        public static readonly MediaType StationeryArchival = new MediaType("stationery-archival");
        public static readonly MediaType StationeryBond = new MediaType("stationery-bond");
        public static readonly MediaType StationeryCoated = new MediaType("stationery-coated");
        public static readonly MediaType StationeryColored = new MediaType("stationery-colored");
        public static readonly MediaType StationeryCotton = new MediaType("stationery-cotton");
        public static readonly MediaType StationeryFine = new MediaType("stationery-fine");
        public static readonly MediaType StationeryHeavyweight = new MediaType("stationery-heavyweight");
        public static readonly MediaType StationeryHeavyweightCoated = new MediaType("stationery-heavyweight-coated");
        public static readonly MediaType StationeryInkjet = new MediaType("stationery-inkjet");
        public static readonly MediaType StationeryLetterhead = new MediaType("stationery-letterhead");
        public static readonly MediaType StationeryLightweight = new MediaType("stationery-lightweight");
        public static readonly MediaType StationeryPreprinted = new MediaType("stationery-preprinted");
        public static readonly MediaType StationeryPrepunched = new MediaType("stationery-prepunched");
        public static readonly MediaType TabStock = new MediaType("tab-stock");
        public static readonly MediaType Tractor = new MediaType("tractor");
        public static readonly MediaType Transfer = new MediaType("transfer");
        public static readonly MediaType Transparency = new MediaType("transparency");
        public static readonly MediaType TripleWall = new MediaType("triple-wall");

        /// <summary>
        /// Lookup table behind IsKeyword, AsKeyword and ToString. Static field initializers run in
        /// textual order, so this one must stay below all the instances it uses as keys. If it were
        /// moved above them, every key would still be null when the dictionary is built, the first
        /// entry would throw, and static initialization of the type would fail. The initializer
        /// uses the indexer, so a key listed twice replaces its earlier entry instead of throwing,
        /// and the later enum member wins. Lookups use the equality the base type defines for
        /// MediaType, so a separately constructed instance is found only if that equality matches
        /// it to one of the listed instances.
        /// </summary>
        private static readonly IReadOnlyDictionary<MediaType, Keyword> Keywords = new Dictionary<MediaType, Keyword>
        {
            [Aluminum] = Keyword.Aluminum,
            [Auto] = Keyword.Auto,
            [BackPrintFilm] = Keyword.BackPrintFilm,
            [Cardboard] = Keyword.Cardboard,
            [Cardstock] = Keyword.Cardstock,
            [Cd] = Keyword.Cd,
            [Continuous] = Keyword.Continuous,
            [ContinuousLong] = Keyword.ContinuousLong,
            [ContinuousShort] = Keyword.ContinuousShort,
            [CorrogatedBoard] = Keyword.CorrogatedBoard,
            [Disc] = Keyword.Disc,
            [DiscGlossy] = Keyword.DiscGlossy,
            [DiscHighGloss] = Keyword.DiscHighGloss,
            [DiscMatte] = Keyword.DiscMatte,
            [DiscSatin] = Keyword.DiscSatin,
            [DiscSemiGloss] = Keyword.DiscSemiGloss,
            [DoubleWall] = Keyword.DoubleWall,
            [Dvd] = Keyword.Dvd,
            [EndBoard] = Keyword.EndBoard,
            [Envelope] = Keyword.Envelope,
            [EnvelopeArchival] = Keyword.EnvelopeArchival,
            [EnvelopeBond] = Keyword.EnvelopeBond,
            [EnvelopeCoated] = Keyword.EnvelopeCoated,
            [EnvelopeColored] = Keyword.EnvelopeColored,
            [EnvelopeCotton] = Keyword.EnvelopeCotton,
            [EnvelopeFine] = Keyword.EnvelopeFine,
            [EnvelopeHeavyweight] = Keyword.EnvelopeHeavyweight,
            [EnvelopeInkjet] = Keyword.EnvelopeInkjet,
            [EnvelopeLightweight] = Keyword.EnvelopeLightweight,
            [EnvelopePlain] = Keyword.EnvelopePlain,
            [EnvelopePreprinted] = Keyword.EnvelopePreprinted,
            [EnvelopeWindow] = Keyword.EnvelopeWindow,
            [Fabric] = Keyword.Fabric,
            [FabricArchival] = Keyword.FabricArchival,
            [FabricGlossy] = Keyword.FabricGlossy,
            [FabricHighGloss] = Keyword.FabricHighGloss,
            [FabricMatte] = Keyword.FabricMatte,
            [FabricSemiGloss] = Keyword.FabricSemiGloss,
            [FabricWaterproof] = Keyword.FabricWaterproof,
            [FullCutTabs] = Keyword.FullCutTabs,
            [Glass] = Keyword.Glass,
            [GlassColored] = Keyword.GlassColored,
            [GlassOpaque] = Keyword.GlassOpaque,
            [GlassSurfaced] = Keyword.GlassSurfaced,
            [GlassTextured] = Keyword.GlassTextured,
            [Labels] = Keyword.Labels,
            [LabelsColored] = Keyword.LabelsColored,
            [LabelsGlossy] = Keyword.LabelsGlossy,
            [LabelsHighGloss] = Keyword.LabelsHighGloss,
            [LabelsInkjet] = Keyword.LabelsInkjet,
            [LabelsMatte] = Keyword.LabelsMatte,
            [LabelsPermanent] = Keyword.LabelsPermanent,
            [LabelsSatin] = Keyword.LabelsSatin,
            [LabelsSecurity] = Keyword.LabelsSecurity,
            [LabelsSemiGloss] = Keyword.LabelsSemiGloss,
            [Letterhead] = Keyword.Letterhead,
            [Metal] = Keyword.Metal,
            [MetalGlossy] = Keyword.MetalGlossy,
            [MetalHighGloss] = Keyword.MetalHighGloss,
            [MetalMatte] = Keyword.MetalMatte,
            [MetalSatin] = Keyword.MetalSatin,
            [MetalSemiGloss] = Keyword.MetalSemiGloss,
            [MultiLayer] = Keyword.MultiLayer,
            [MultiPartForm] = Keyword.MultiPartForm,
            [Other] = Keyword.Other,
            [Paper] = Keyword.Paper,
            [Photographic] = Keyword.Photographic,
            [PhotographicArchival] = Keyword.PhotographicArchival,
            [PhotographicFilm] = Keyword.PhotographicFilm,
            [PhotographicGlossy] = Keyword.PhotographicGlossy,
            [PhotographicHighGloss] = Keyword.PhotographicHighGloss,
            [PhotographicMatte] = Keyword.PhotographicMatte,
            [PhotographicSatin] = Keyword.PhotographicSatin,
            [PhotographicSemiGloss] = Keyword.PhotographicSemiGloss,
            [Plastic] = Keyword.Plastic,
            [PlasticArchival] = Keyword.PlasticArchival,
            [PlasticColored] = Keyword.PlasticColored,
            [PlasticGlossy] = Keyword.PlasticGlossy,
            [PlasticHighGloss] = Keyword.PlasticHighGloss,
            [PlasticMatte] = Keyword.PlasticMatte,
            [PlasticSatin] = Keyword.PlasticSatin,
            [PlasticSemiGloss] = Keyword.PlasticSemiGloss,
            [PreCutTabs] = Keyword.PreCutTabs,
            [Roll] = Keyword.Roll,
            [Screen] = Keyword.Screen,
            [ScreenPaged] = Keyword.ScreenPaged,
            [SelfAdhesive] = Keyword.SelfAdhesive,
            [SelfAdhesiveFilm] = Keyword.SelfAdhesiveFilm,
            [SingleFace] = Keyword.SingleFace,
            [SingleWall] = Keyword.SingleWall,
            [Sleeve] = Keyword.Sleeve,
            [Stationery] = Keyword.Stationery,
            [StationeryArchival] = Keyword.StationeryArchival,
            [StationeryBond] = Keyword.StationeryBond,
            [StationeryCoated] = Keyword.StationeryCoated,
            [StationeryColored] = Keyword.StationeryColored,
            [StationeryCotton] = Keyword.StationeryCotton,
            [StationeryFine] = Keyword.StationeryFine,
            [StationeryHeavyweight] = Keyword.StationeryHeavyweight,
            [StationeryHeavyweightCoated] = Keyword.StationeryHeavyweightCoated,
            [StationeryInkjet] = Keyword.StationeryInkjet,
            [StationeryLetterhead] = Keyword.StationeryLetterhead,
            [StationeryLightweight] = Keyword.StationeryLightweight,
            [StationeryPreprinted] = Keyword.StationeryPreprinted,
            [StationeryPrepunched] = Keyword.StationeryPrepunched,
            [TabStock] = Keyword.TabStock,
            [Tractor] = Keyword.Tractor,
            [Transfer] = Keyword.Transfer,
            [Transparency] = Keyword.Transparency,
            [TripleWall] = Keyword.TripleWall
        };

        /// <summary>
        /// Public, so any string can be wrapped, not just the listed keywords. The string is passed
        /// unchanged to the base constructor, and ToString reads it back through Value. Whether a
        /// new instance counts as a keyword depends on whether the base type's equality matches it
        /// to a table key.
        /// </summary>
        public MediaType(string value)
            : base(value)
        {
        }

        /// <summary>
        /// True only when this instance is found as a key of the Keywords table. For example,
        /// MediaType.Paper gives true, and new MediaType("custom-roll") gives false because no
        /// listed instance wraps that text.
        /// </summary>
        public bool IsKeyword => Keywords.ContainsKey(this);

        /// <summary>
        /// Same lookup as IsKeyword, but returns the mapped enum member, or null when the value is
        /// not in the table, so callers can test and convert in one step. For example,
        /// MediaType.Paper gives Keyword.Paper. The cast gives the null branch of the conditional
        /// the nullable enum type.
        /// </summary>
        public Keyword? AsKeyword => Keywords.TryGetValue(this, out Keyword keyword) ? keyword : (Keyword?) null;

        public override string ToString()
        {
            // Appends an asterisk to mark known keywords, so Paper prints as paper* while new
            // MediaType("custom-roll") prints as custom-roll. The asterisk is not part of Value.
            return Value + (IsKeyword ? "*" : string.Empty);
        }
    }
}
