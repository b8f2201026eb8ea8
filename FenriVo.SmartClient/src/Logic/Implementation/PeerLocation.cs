using Newtonsoft.Json;

namespace FenriVo.SmartClient.Logic.Implementation
{
    /// <summary>
    /// Says where a location comes from. An id given explicitly, no id at all, or a reset that
    /// forces the user to be asked again.
    /// </summary>
    public class PeerLocation
    {
        /// <summary>
        /// Location returned from either MDM, Explicitly as part of the IPP request or by the user from a selection box.
        /// </summary>
        public static PeerLocation WithLocationId(string locationId) => new PeerLocation(true, locationId, false);

        /// <summary>
        /// Final location if no location sent to Universal output, prompt by default
        /// </summary>
        public static PeerLocation WithoutLocationId() => new PeerLocation(false, null, false);

        /// <summary>
        /// Location set from Universal Output Proxy, forces asking for location
        /// </summary>
        public static PeerLocation ResetLocation() => new PeerLocation(false, null, true);

        /// <summary>
        /// Private so that only the three factory methods can build an instance. HasLocationId is
        /// true only when an id is set, and ForceLocationLookup is true only for a reset.
        /// </summary>
        private PeerLocation(bool hasLocationId, string locationId, bool forceLocationSelection)
        {
            HasLocationId = hasLocationId;
            LocationId = locationId;
            ForceLocationLookup = forceLocationSelection;
        }

        /// <summary>
        /// The property names are fixed for JSON, so renaming the C# properties does not change the
        /// saved format.
        /// </summary>
        [JsonProperty("HasLocationId")]
        public bool HasLocationId { get; private set; }
        [JsonProperty("LocationId")]
        public string LocationId { get; private set; }
        [JsonProperty("ForceLocationLookup")]
        public bool ForceLocationLookup { get; private set; }
    }
}
