/*
 * Looks up media descriptions by name in one static table shared by every MediaService instance,
 * returning null for names the table does not hold.
 */
using System.Collections.Generic;
using FenriVo.Ipp.Codec.Attributes.Types;

namespace FenriVo.Ipp.Logic.Media.Internal
{
    internal sealed class MediaService : IMediaService
    {
        public IMedia Find(string name)
        {
            // Uses a case-sensitive match with the dictionary's default string comparer; a null
            // name makes ContainsKey throw ArgumentNullException.
            return MediaService.AvailableMedia.ContainsKey(name) ? MediaService.AvailableMedia[name] : null;
        }

        /// <summary>
        /// The A4 key's 210x297 appears as 21000 by 29700, and both entries have a margin of 500 on
        /// every side. The Media objects have public setters, so a caller that changes a found
        /// entry changes it for every later lookup.
        /// </summary>
        private static readonly IReadOnlyDictionary<string, IMedia> AvailableMedia =
            new Dictionary<string, IMedia>
            {
                {
                    "iso_a4_210x297mm",
                    new Internal.Media
                        {
                            Dimensions = new MediaDimensions { X = 21000, Y = 29700 },
                            Margins = new MediaMargins(500),
                            Source = new MediaSource
                                         {
                                             Name = "tray-1",
                                             FeedDirection = "short-edge-first",
                                             FeedOrientation = OrientationRequested.Portrait
                                         }
                        }
                },
                {
                    "iso_a5_148x210mm",
                    new Internal.Media
                        {
                            Dimensions = new MediaDimensions { X = 14850, Y = 21000 },
                            Margins = new MediaMargins(500),
                            Source = new MediaSource
                                         {
                                             Name = "tray-2",
                                             FeedDirection = "short-edge-first",
                                             FeedOrientation = OrientationRequested.Portrait
                                         }
                        }
                }
            };
    }
}
