/*
 * Media entry whose Type is fixed to auto; MediaService sets its dimensions, margins and source.
 */
using FenriVo.Ipp.Codec.Attributes.Types;

namespace FenriVo.Ipp.Logic.Media.Internal
{
    internal sealed class Media : IMedia
    {
        public string Type { get; } = "auto";

        public IMediaDimensions Dimensions { get; set; }
        public IMediaMargins Margins { get; set; }
        public IMediaSource Source { get; set; }
    }
}
