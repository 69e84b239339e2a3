/*
 * Converts image adjustment settings between ImageAdjustParams, image metadata and flat string
 * dictionaries. Load reads AutoFix from metadata, then hands each metadata dictionary or string to
 * a private helper for one group of settings. LoadFromDictionary feeds one dictionary to the same
 * dictionary helpers. ToDictionary writes invariant-culture strings under the exact keys those
 * helpers read back. Each dictionary helper returns on a null dictionary and swallows its own
 * parse errors, so one bad group does not stop the others. The region of interest has its own
 * write and read pair, which falls back to a default region.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Nokia.CreativeStudio.FiltersPipeline;
using Nokia.Metadata.Interface;
using Windows.Foundation;

namespace Nokia.CreativeStudio.Model
{
    /// <summary>
    /// Converts image adjustment parameters to and from string dictionaries and image metadata
    /// </summary>
    public class ImageParamsSerializer
    {
        /// <summary>
        /// Loads image parameter from Mediafile into ImageAdjustParams
        /// </summary>
        /// <param name="metadata"> A reference to the Image metadata</param>
        /// <returns>parsed image adjustment params</returns>
        public static ImageAdjustParams Load(IImageMetadata metadata)
        {
            if (metadata == null)
            {
                throw new ArgumentNullException("metadatalib");
            }
            
            // AutoFix is copied directly; the helpers below then overwrite the defaults group by
            // group.
            ImageAdjustParams adjustParams = new ImageAdjustParams
            {
                AutoFix=metadata.AutoFix
            };

            // The dictionary helpers catch their own errors, but LoadEffect does not, so an
            // unknown effect name throws out of Load.
            LoadColorPop(metadata.ColorPop, adjustParams);
            LoadEffect(metadata.Effect, adjustParams);
            LoadDepthOfField(metadata.DepthOfFieldValues, adjustParams);
            LoadAdjustments(metadata.Filters, adjustParams);
            LoadBlur(metadata.BlurValues, adjustParams);

            return adjustParams;
        }
        
        /// <summary>
        /// Loads image parameter from Dictionary into ImageAdjustParams
        /// </summary>
        /// <param name="dictionary"> A reference to the string dictionary</param>
        /// <returns>parsed image adjustment params</returns>
        public static ImageAdjustParams LoadFromDictionary(Dictionary<string, string> dictionary)
        {
            if (dictionary == null)
            {
                throw new ArgumentNullException("dictionary");
            }

            // Autofix and Effect are read outside any try block, so these two keys are required: a
            // missing key throws KeyNotFoundException and a bad value throws a parse exception.
            // Boolean.Parse accepts the "True"/"False" that Convert.ToString writes for a bool.
            ImageAdjustParams adjustParams = new ImageAdjustParams
            {
                AutoFix = Boolean.Parse(dictionary["Autofix"]),
                Effect = (EffectType)Enum.Parse(typeof(EffectType), dictionary["Effect"])
            };

            // ToDictionary puts every group flat into one dictionary, so the same dictionary goes
            // to each helper.
            LoadColorPop(dictionary, adjustParams);
            LoadDepthOfField(dictionary, adjustParams);
            LoadAdjustments(dictionary, adjustParams);
            LoadBlur(dictionary, adjustParams);

            return adjustParams;
        }



        /// <summary>
        /// Creates a Dictionary representing RegionOfInterest value in its StringFormat
        /// </summary>
        public static Dictionary<string, string> ToDictionary(SinglePhotoViewerUserControl.RegionOfInterest roi)
        {
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            // Invariant culture keeps the decimal point, for example 0.5 rather than "0,5".
            // LoadRegionOfInterest parses with the same culture, so the values round-trip.
            dictionary.Add("roiAngle", Convert.ToString(roi.Angle, CultureInfo.InvariantCulture));
            dictionary.Add("roiCenterX", Convert.ToString(roi.Center.X, CultureInfo.InvariantCulture));
            dictionary.Add("roiCenterY", Convert.ToString(roi.Center.Y, CultureInfo.InvariantCulture));
            dictionary.Add("roiWidth", Convert.ToString(roi.Size.Width, CultureInfo.InvariantCulture));
            dictionary.Add("roiHeight", Convert.ToString(roi.Size.Height, CultureInfo.InvariantCulture));
            return dictionary;
        }


        /// <summary>
        /// Creates a Dictionary representing adjustParams value in its StringFormat
        /// </summary>
        public static Dictionary<string, string> ToDictionary(ImageAdjustParams adjustParams)
        {
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            // Keys must match the lookups in the helpers exactly, including the casing of
            // "Colortone" and "Autofix". Each key is added once, so Add never meets a duplicate.
            dictionary.Add("Brightness", Convert.ToString(adjustParams.Brightness, CultureInfo.InvariantCulture));
            dictionary.Add("Shadows", Convert.ToString(adjustParams.Shadows, CultureInfo.InvariantCulture));
            dictionary.Add("Clarity", Convert.ToString(adjustParams.Clarity, CultureInfo.InvariantCulture));
            dictionary.Add("Colortone", Convert.ToString(adjustParams.ColorTone, CultureInfo.InvariantCulture));
            dictionary.Add("VibranceAndDesaturation", Convert.ToString(adjustParams.VibranceAndDesaturation, CultureInfo.InvariantCulture));

            dictionary.Add("Autofix", Convert.ToString(adjustParams.AutoFix, CultureInfo.InvariantCulture));
            // An enum converts to its member name, which Enum.Parse in LoadFromDictionary turns
            // back into the value.
            dictionary.Add("Effect", Convert.ToString(adjustParams.Effect, CultureInfo.InvariantCulture));

            // blurType and dofBlurMode are also written as enum names, and the Load helpers read
            // them back with Enum.Parse.
            dictionary.Add("blurType", Convert.ToString(adjustParams.BlurEffect.BlurType, CultureInfo.InvariantCulture));
            dictionary.Add("blurLevel", Convert.ToString(adjustParams.BlurEffect.BlurLevel, CultureInfo.InvariantCulture));
            dictionary.Add("blurX", Convert.ToString(adjustParams.BlurEffect.BlurArea.X, CultureInfo.InvariantCulture));
            dictionary.Add("blurY", Convert.ToString(adjustParams.BlurEffect.BlurArea.Y, CultureInfo.InvariantCulture));
            dictionary.Add("blurWidth", Convert.ToString(adjustParams.BlurEffect.BlurArea.Width, CultureInfo.InvariantCulture));
            dictionary.Add("blurHeight", Convert.ToString(adjustParams.BlurEffect.BlurArea.Height, CultureInfo.InvariantCulture));
            dictionary.Add("dofLevel", Convert.ToString(adjustParams.DofEffect.BlurLevel, CultureInfo.InvariantCulture));
            dictionary.Add("dofBlurMode", Convert.ToString(adjustParams.DofEffect.BlurMode, CultureInfo.InvariantCulture));
            dictionary.Add("dofWidth", Convert.ToString(adjustParams.DofEffect.MaskWidth, CultureInfo.InvariantCulture));
            dictionary.Add("dofHeight", Convert.ToString(adjustParams.DofEffect.MaskHeight, CultureInfo.InvariantCulture));
            dictionary.Add("dofPitch", Convert.ToString(adjustParams.DofEffect.MaskPitch, CultureInfo.InvariantCulture));
            // This is read back with Convert.ToByte, so a value outside 0–255 fails to parse and
            // the color-pop group is skipped on load.
            dictionary.Add("colorPopDcKeys", Convert.ToString(adjustParams.ColorPopEffect.ButtonStates, CultureInfo.InvariantCulture));
            return dictionary;
        }

 

        #region Private Loading Functions 
        /// <summary>
        /// Loads effect value into ImageAdjustment Params
        /// </summary>
        /// <param name="effect">effect value</param>
        /// <param name="adjustParams">adjustParams to update</param>
        private static void LoadEffect(string effect, ImageAdjustParams adjustParams)
        {
            // A null or empty string leaves Effect unchanged. Otherwise Enum.Parse is
            // case-sensitive and throws on an unknown name, and nothing here catches it.
            if(!string.IsNullOrEmpty(effect))
                adjustParams.Effect = (EffectType)Enum.Parse(typeof(EffectType), effect);
        }

        /// <summary>
        /// Loads RegionOfInterest from a Dictionary into RegionOfInterest Type
        /// </summary>
        public static SinglePhotoViewerUserControl.RegionOfInterest LoadRegionOfInterest(IReadOnlyDictionary<string, string> dic)
        {
            // Any failure falls through to the default region: a null dictionary, a missing key or
            // a badly formatted number.
            try
            {
                float angle = float.Parse(dic["roiAngle"], CultureInfo.InvariantCulture);
                double x = double.Parse(dic["roiCenterX"], CultureInfo.InvariantCulture);
                double y = double.Parse(dic["roiCenterY"], CultureInfo.InvariantCulture);
                double width = double.Parse(dic["roiWidth"], CultureInfo.InvariantCulture);
                double height = double.Parse(dic["roiHeight"], CultureInfo.InvariantCulture);
                return new SinglePhotoViewerUserControl.RegionOfInterest(new Point(x, y), new Size(width, height), angle);
            }
            catch (Exception)
            {
                // Default region: centered at (0.5, 0.5), size 1 by 1, angle 0.
                return new SinglePhotoViewerUserControl.RegionOfInterest(new Point(0.5, 0.5), new Size(1, 1), 0.0f);
            }
        }

        /// <summary>
        /// Loads various adjustment params from the dictionary
        /// </summary>
        /// <param name="dic">The dictionary to read the values from</param>
        /// <param name="adjustParams">Adjustment Params kto update</param>
        private static void LoadAdjustments(IReadOnlyDictionary<string, string> dic, ImageAdjustParams adjustParams)
        {
            // A null dictionary leaves every adjustment at its current value.
            if (dic == null)
                return;
            // Fields are assigned one at a time, so a failure partway keeps the earlier ones. For
            // example, if "Clarity" is missing, Brightness and Shadows are set, while Clarity,
            // ColorTone and VibranceAndDesaturation keep their previous values.
            try
            {
                adjustParams.Brightness = float.Parse(dic["Brightness"], CultureInfo.InvariantCulture);
                adjustParams.Shadows = float.Parse(dic["Shadows"], CultureInfo.InvariantCulture);
                adjustParams.Clarity = float.Parse(dic["Clarity"], CultureInfo.InvariantCulture);
                adjustParams.ColorTone = float.Parse(dic["Colortone"], CultureInfo.InvariantCulture);
                adjustParams.VibranceAndDesaturation = float.Parse(dic["VibranceAndDesaturation"], CultureInfo.InvariantCulture);
            }
            catch
            {
                /*We dont want to propagate the exception */
            }
        }

        /// <summary>
        /// Loads ColorPop params from the dictionary
        /// </summary>
        private static void LoadColorPop(Dictionary<string, string> dic, ImageAdjustParams adjustParams)
        {
            if (dic == null)
                return;
            try
            {
                // The whole ColorPopEffect is replaced by a new object with only ButtonStates set.
                // If the key is missing or the value does not parse, the existing object is kept.
                adjustParams.ColorPopEffect = new ColorPopEffectInfo()
                {
                    ButtonStates = Convert.ToByte(dic["colorPopDcKeys"], CultureInfo.InvariantCulture)
                };
            }
            catch
            {
                /*We dont want to propagate the exception */
            }
        }


        /// <summary>
        /// Loads Depth of Field params from the dictionary
        /// </summary>
        private static void LoadDepthOfField(IReadOnlyDictionary<string, string> dic, ImageAdjustParams adjustParams)
        {
            if (dic == null)
                return;
            try
            {
                // All five values are parsed into locals first, so DofEffect is replaced only when
                // every key parses; otherwise it stays as it was. Convert.ToUInt32 rejects
                // negatives, for example "-1" throws OverflowException.
                uint blurLevel = Convert.ToUInt32(dic["dofLevel"], CultureInfo.InvariantCulture);
                // Enum.Parse accepts a member name or a numeric string; an unknown name throws and
                // the group is skipped.
                DofBlurMode blurMode = (DofBlurMode)Enum.Parse(typeof(DofBlurMode), dic["dofBlurMode"]);
                uint maskWidth = Convert.ToUInt32(dic["dofWidth"], CultureInfo.InvariantCulture);
                uint maskHeight = Convert.ToUInt32(dic["dofHeight"], CultureInfo.InvariantCulture);
                uint maskPitch = Convert.ToUInt32(dic["dofPitch"], CultureInfo.InvariantCulture);

                adjustParams.DofEffect = new DepthOfFieldEffectInfo()
                {
                    BlurLevel = blurLevel,
                    BlurMode = blurMode,
                    MaskWidth = maskWidth,
                    MaskHeight = maskHeight,
                    MaskPitch = maskPitch
                };
            }
            catch
            {
                /*We dont want to propagate the exception */
            }
        }


        /// <summary>
        /// Loads blur params from the dictionary
        /// </summary>
        private static void LoadBlur(IReadOnlyDictionary<string, string> dic, ImageAdjustParams adjustParams)
        {
            if (dic == null)
                return;
            try
            {
                // As with depth of field, every value is parsed before anything is assigned. The
                // Rect constructor throws on a negative width or height, and that is caught below
                // as well.
                Rect blurArea = new Rect(Convert.ToDouble(dic["blurX"], CultureInfo.InvariantCulture),
                                         Convert.ToDouble(dic["blurY"], CultureInfo.InvariantCulture),
                                         Convert.ToDouble(dic["blurWidth"], CultureInfo.InvariantCulture),
                                         Convert.ToDouble(dic["blurHeight"], CultureInfo.InvariantCulture));

                int blurLevel = Convert.ToInt32(dic["blurLevel"], CultureInfo.InvariantCulture);
                BlurEffectType blurType = (BlurEffectType)Enum.Parse(typeof(BlurEffectType), dic["blurType"]);

                BlurEffectInfo blurInfo = new BlurEffectInfo()
                {
                    BlurArea = blurArea,
                    BlurLevel = blurLevel,
                    BlurType = blurType
                };

                // The BlurEffect is replaced only after the area, level and type have all parsed.
                adjustParams.BlurEffect = blurInfo;
            }
            catch
            {
                /*We dont want to propagate the exception */
            }
        }
        #endregion

    }
}
