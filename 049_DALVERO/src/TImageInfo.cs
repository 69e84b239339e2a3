/*
 * Image id with width and height; ToString joins the labels and values without spaces between
 * them.
 */
using System;

namespace DALVERO
{
    public class TImageInfo
    {
        public long id;
      
        public int width;

        public int height;

        public override String ToString() {
            return "TImageInfo : [ id"  + id + "width" + width + "height" + height + "]";
        }

    }
}
