/*
 * Pairs a video with a background image URI, with no JSON mappings.
 */
using System;

namespace Valraria.Entities
{
    public class TileWrapper
    {
        public Video Video { get; set; }
        public Uri BackgroundImage { get; set; }
    }
}
