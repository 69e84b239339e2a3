/*
 * A placed object with a type string, a fixed rectangle, an href, an asset and a parameter.
 */
using System;
using System.Windows;
using Windows.Foundation;
using FenreVo.Util;
using Rect = Windows.Foundation.Rect;

namespace FenreVo.Model.Library
{
    /// <summary>
    /// Class for Flat object or Sequential object
    /// Determined by the attribute Para
    /// </summary>
    public class GenericObject
    {
        public String Type { get; set; }

        public Rect Rect { get; private set; }

        public String Href { get; set; }

        public Asset Asset { get; set; }

        public Parameter Para { get; set; }

        /// <summary>
        /// Parses both strings with Utils.StringToDoubleArray. The first two numbers of origString
        /// give X and Y, and the first two of sizeString give width and height. Rect has a private
        /// setter, so it is fixed after construction.
        /// </summary>
        public GenericObject(String origString, String sizeString)
        {
            double[] origin = Utils.StringToDoubleArray(origString);
            double[] size = Utils.StringToDoubleArray(sizeString);
            Rect = new Rect(origin[0], origin[1], size[0], size[1]);
        }
    }
}
