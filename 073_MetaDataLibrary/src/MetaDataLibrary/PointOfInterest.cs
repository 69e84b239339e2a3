using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;


namespace MetaDataLibrary
{
    /// <summary>
    /// This class holds a single point of interest object (PoI) with its name, spatial coordinates and key-value detail pairs.  
    /// 
    /// Among others, the PoI object is used in the metadata library to represent <br />
    /// - a Face area in the picture, with name of person and an optional FaceValue in the list of details, or <br />
    /// - a spot designating the camera position, with name and position in pixels in  the picture, or <br />
    /// - a geo-referenced landmark (such as a building, a sculpture) again with name and pixel positions on the picture.<br />
    /// 
    /// </summary>
    public class PointOfInterest
    {
        /// <summary>
        /// Name of the Point Of Interest
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// X position on picture, in Pixels, from left.
        /// </summary>
        public double X { get; set; }

        /// <summary>
        /// Y position on picture, in Pixels, from top.
        /// </summary>
        public double Y { get; set; }

        /// <summary>
        /// Width in Pixels.
        /// </summary>
        public double W { get; set; }

        /// <summary>
        /// Height in Pixels
        /// </summary>
        public double H { get; set; }

        /// <summary>
        /// key-value pairs of all discovered details.
        /// </summary>
        public Dictionary<String, Object> Details { get; set; }

        /// <summary>
        /// Constructor of the Point Of Interest, with mandatory parameters
        /// </summary>
        /// <param name="title">Name of the POI</param>
        /// <param name="x">X position of the POI</param>
        /// <param name="y">Y position of the POI</param>
        /// <param name="w">Width of POI</param>
        /// <param name="h">Height of POI</param>
        public PointOfInterest(string title, double x, double y, double w = 0, double h = 0)
        {
            // A null title is stored as an empty string, so Title starts non-null and ToString
            // prints the entry.
            this.Title = (title == null) ? "" : title;
            this.X = x;
            this.Y = y;
            this.W = w;
            this.H = h;
            // Each instance gets its own dictionary, so details are never shared between two
            // points through construction.
            this.Details = new Dictionary<string, object>();
        }

        /// <summary>
        /// String representation of the POI
        /// </summary>
        /// <returns>A string with following information:
        /// <li> 1st line: name of POI</li>
        /// <li> 2nd line: x and y position, widht and height </li>
        /// <li> 3rd line: all remaining key-value pairs of the attached details </li>
        /// </returns>
        public override string ToString()
        {
            string res = "";

            // Title can still become null through its public setter. In that case the result is
            // the empty string.
            if (this.Title != null)
            {
                // Example: Title "Tower" with X=10, Y=20, W=5, H=6 gives "\nTower at (10, 20
                // (W:5H:6 )\n", followed by one "key = value" line per detail.
                res = "\n" + Title + " at (" + X + ", " + Y + " (W:" + W + "H:" + H +" )\n";

                if (this.Details != null)
                {
                    foreach (KeyValuePair<String, Object> pair in Details)
                    {
                        String detail = pair.Key.ToString() + " = " + pair.Value.ToString(); 
                        res += detail + "\n";
                    }
                }
            }
            

            return res;
        }

        /// <summary>
        /// Adds a new detail to the POI
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value">should be an untyped object inherit from Type XML Node </param>
        public void SetDetail(String key, Object value)
        {
            // A null key, a null value or an empty key is ignored without any error. An existing
            // key is overwritten.
            if ((key != null) && (value != null) && (key.Length > 0))
            {
                // Details can be null after SetDetails(null) or after a null is assigned to the
                // property, so it is recreated here.
                if(this.Details == null){
                    this.Details = new Dictionary<string, object>();
                }

                // The old entry is removed first, because Add throws on an existing key.
                if (this.Details.ContainsKey(key))
                {
                    this.Details.Remove(key);
                }
                this.Details.Add(key, value);
            }
            
        }

        /// <summary>
        /// Gets the detail information stored under the given key
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public String GetDetail(String key)
        {
            // TryGetValue sets detail to null when the key is missing, so a missing key returns ""
            // rather than null.
            Object detail = new Object();
            this.Details.TryGetValue(key, out detail);

            String res = null;

            if (detail != null)
            {
                res = detail.ToString();
            }else
	        {
		        res = "";
	        }

            return res;
        }

        /// <summary>
        /// Gets the dictionary of details
        /// </summary>
        /// <returns></returns>
        public Dictionary<String, Object> GetDetails()
        {
            return this.Details;
        }

        /// <summary>
        /// Deletes a detail value 
        /// </summary>
        /// <param name="key">key of the list entry</param>
        public void DeleteDetail(String key)
        {
            // Removing a key that is not present just returns false and does not throw.
            this.Details.Remove(key);
        }

        /// <summary>
        /// Replaces the details with another list
        /// </summary>
        /// <param name="source">new list of details</param>
        public void SetDetails(Dictionary<String, Object> source)
        {
            // The caller's dictionary is stored by reference, not copied. Later edits on either
            // side are visible to both.
            this.Details = source;
        }

        /// <summary>
        /// Checks if the POI has any detail information stored
        /// </summary>
        /// <returns> true, if details are stored in the object.</returns>
        public Boolean ContainsDetails()
        {
            Boolean ret = false;

            // A null dictionary counts the same as an empty one.
            if (this.Details != null && this.Details.Count > 0)
            {
                ret = true;
            }

            return ret;
        }

    }



}
