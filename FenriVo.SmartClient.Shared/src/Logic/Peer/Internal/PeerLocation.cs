/*
 * Location data sent with a peer registration and serialized to JSON under fixed property names.
 * Its setters and constructor are private, so code builds instances only through the three factory
 * methods: a known location ID, no ID, or a reset that sets ForceLocationLookup.
 */
#nullable enable

using Newtonsoft.Json;

namespace FenriVo.SmartClient.Shared.Logic.Peer.Internal
{
    public class PeerLocation
    {
        [JsonProperty("HasLocationId")]
        public bool HasLocationId { get; private set; }

        [JsonProperty("LocationId")]
        public string? LocationId { get; private set; }

        [JsonProperty("ForceLocationLookup")]
        public bool ForceLocationLookup { get; private set; }

        public static PeerLocation WithLocationId(string locationId)
        {
            return new PeerLocation(true, locationId, forceLocationSelection: false);
        }

        public static PeerLocation WithoutLocationId()
        {
            return new PeerLocation(false, null, forceLocationSelection: false);
        }

        public static PeerLocation ResetLocation()
        {
            return new PeerLocation(false, null, forceLocationSelection: true);
        }

        /// <summary>
        /// The forceLocationSelection argument is stored in ForceLocationLookup.
        /// </summary>
        private PeerLocation(bool hasLocationId, string? locationId, bool forceLocationSelection)
        {
            HasLocationId = hasLocationId;
            LocationId = locationId;
            ForceLocationLookup = forceLocationSelection;
        }
    }
}
