/*
 * Holds one playlist entry as a mutable map from string keys to values of any type.
 */
using System;
using System.Collections.Generic;

namespace com.prirovel.client.sys
{
    public class PlaylistItem
    {
        public Dictionary<String, Object> items = new Dictionary<String, Object>();
    }
}
