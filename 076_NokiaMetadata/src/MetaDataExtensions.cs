/*
 * Adds typed getters and setters to MetaDataLib for the editing data this library stores.
 * Adjustment settings are string custom properties, read and written through the
 * GetCustomPropertyInNokiaImagingNameSpace and SetCustomPropertyInNokiaImagingNameSpace accessors.
 * Regions of interest are PoiList entries told apart by title, and a region's rotation is carried
 * as a "RotationRad" detail written only when non-zero. Plain getters return null, false or 0 for
 * missing data. The Highress variants fall back to another entry, so they yield a region whenever
 * any entry exists.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using MetaDataLibrary;
using Windows.Foundation;
using System.Globalization;

namespace Nokia.Metadata
{
    /// <summary>
    /// Conatains extension methods for MetaDataLib
    /// </summary>
    public static class MetaDataExtensions
    {
        #region Fields
        /// <summary>
        /// Name of the detail that holds a region's angle as invariant-culture text; GetAngle reads
        /// and StoredROIToPOI writes it, so written angles read back.
        /// </summary>
        private const string RotationXMPIdentifier = "RotationRad";
        private const string SharpneingStrengthXMPIdentifier = "SharpeningStrength";
        private const string EFFECT_KEY = "effect";
        private const string FILTERS_KEY = "filters";
        private const string AUTOFIX_KEY = "autofix";
        private const string VERSION_KEY = "version";
        private const string DEPTH_OF_FIELD = "depthOfField";
        private const string COLOR_POP = "colorPop";
        private const string BLUR_KEY = "blur";
        private const string ORIGINAL_ROI_KEY = "originalROI";
        public const char DEPTH_OF_FIELD_SEPARATOR = '*';
        /// <summary>
        /// These match the ';' and ':' that ImageMetadata's dictionary parser splits on.
        /// </summary>
        public const char ITEM_SEPARATOR = ';';
        public const char VALUE_SEPARATOR = ':';
        #endregion


        #region MetadataLib

        /// <summary>
        /// Getters return the stored text as is; splitting and number parsing happen in the
        /// callers.
        /// </summary>
        public static string GetVersion(this MetaDataLib lib)
        {
            return lib.GetCustomPropertyInNokiaImagingNameSpace<string>(VERSION_KEY);
        }

        public static string GetColorPop(this MetaDataLib lib)
        {
            return lib.GetCustomPropertyInNokiaImagingNameSpace<string>(COLOR_POP);
        }

        public static string GetDepthOfField(this MetaDataLib lib)
        {
            return lib.GetCustomPropertyInNokiaImagingNameSpace<string>(DEPTH_OF_FIELD);
        }

        public static string GetBlur(this MetaDataLib lib)
        {
            return lib.GetCustomPropertyInNokiaImagingNameSpace<string>(BLUR_KEY);
        }

        public static string GetFilters(this MetaDataLib lib)
        {
            return lib.GetCustomPropertyInNokiaImagingNameSpace<string>(FILTERS_KEY);
        }

        public static string GetEffect(this MetaDataLib lib)
        {
            return lib.GetCustomPropertyInNokiaImagingNameSpace<string>(EFFECT_KEY);
        }

        public static bool GetAutoFix(this MetaDataLib lib)
        {
            // bool.TryParse ignores case and leaves false for missing or unparseable text, so only
            // "true" in any casing turns AutoFix on.
            bool result = false;
            string text = lib.GetCustomPropertyInNokiaImagingNameSpace<string>(AUTOFIX_KEY);
            bool.TryParse(text, out result);
            return result;
        }


        /// <summary>
        /// Titles that distinguish the reframed (current) region from the original region in
        /// PoiList.
        /// </summary>
        private const string ReframedROITitle = "LumiaReframedROI";
        private const string OriginalROITitle = "LumiaOriginalROI";
        public static StoredROI GetOriginalROI(this MetaDataLib lib)
        {
            if (lib.PoiList != null && lib.PoiList.Count > 0)
            {

                // Takes the first entry with this title; entries with other titles are ignored.
                var poi = lib.PoiList.FirstOrDefault(item => item.Title == OriginalROITitle);
                if (poi != null)
                {
                    float angle = (float)GetAngle(poi);
                    return new StoredROI(poi.W, poi.H, poi.X, poi.Y, angle);
                }
            }
            // Returns null when the list is empty or has no entry with the title; unlike the
            // Highress variants, there is no fallback.
            return null;
        }

        public static StoredROI GetCurrentROI(this MetaDataLib lib)
        {
            if (lib.PoiList != null && lib.PoiList.Count > 0)
            {
                var poi = lib.PoiList.FirstOrDefault(item => item.Title == ReframedROITitle);
                if (poi != null)
                {
                    float angle = (float)GetAngle(poi);
                    return new StoredROI(poi.W, poi.H, poi.X, poi.Y, angle);
                }
            }
            return null;
        }

        public static StoredROI GetHighressROI(this MetaDataLib lib)
        {
            if (lib.PoiList != null && lib.PoiList.Count > 0)
            {
                // Fallback order is reframed, then original, then whichever entry is first. The
                // title is copied onto the result so callers can tell which entry was chosen.
                var poi = lib.PoiList.FirstOrDefault(item => item.Title == ReframedROITitle);
                if (poi == null)
                {
                    poi = lib.PoiList.FirstOrDefault(item => item.Title == OriginalROITitle);
                    if (poi == null)
                    {
                        poi = lib.PoiList[0];
                    }
                }
                float angle = (float)GetAngle(poi);
                return new StoredROI(poi.W, poi.H, poi.X, poi.Y, angle, poi.Title);
            }
            return null;
        }

        public static StoredROI GetHigressOriginalROI(this MetaDataLib lib)
        {
            if (lib.PoiList != null && lib.PoiList.Count > 0)
            {
                // Same lookup as GetHighressROI, but the original region is tried before the
                // reframed one.
                var poi = lib.PoiList.FirstOrDefault(item => item.Title == OriginalROITitle);
                if (poi == null)
                {
                    poi = lib.PoiList.FirstOrDefault(item => item.Title == ReframedROITitle);
                    if (poi == null)
                    {
                        poi = lib.PoiList[0];
                    }
                }
                float angle = (float)GetAngle(poi);
                return new StoredROI(poi.W, poi.H, poi.X, poi.Y, angle, poi.Title);
            }
            return null;
        }

        public static int? GetSharpeningStrength(this MetaDataLib lib)
        {
            return lib.GetCustomPropertyInNokiaImagingNameSpace<int?>(SharpneingStrengthXMPIdentifier);
        }

        public static double GetAngle(MetaDataLibrary.PointOfInterest poi)
        {
            string r = poi.GetDetail(RotationXMPIdentifier);
            if (!string.IsNullOrEmpty(r))
            {
                // Uses the invariant culture, so "0.5" parses as 0.5 whatever the device locale.
                return Convert.ToDouble(r, CultureInfo.InvariantCulture);
            }
            return 0;
        }

        public static Size GetImageSize(this MetaDataLib lib)
        {
            // EXIF orientations 5 to 8 include a quarter turn, so a stored 4000 by 3000 image with
            // orientation 6 is reported as 3000 by 4000.
            int orientation = lib.GetExifOrientation();
            return (orientation <= 4)
                ? new Size(lib.Width, lib.Height)
                : new Size(lib.Height, lib.Width);
        }

        public static bool HasROI(this MetaDataLib lib)
        {
            return lib.PoiList != null && lib.PoiList.Count > 0;
        }
        #endregion

        #region set methods

        /// <summary>
        /// Setters store the text unchanged, with no format check on the value.
        /// </summary>
        public static void AddVersion(this MetaDataLib lib, string versionStr)
        {
            lib.SetCustomPropertyInNokiaImagingNameSpace(VERSION_KEY, versionStr);
        }

        public static void AddColorPop(this MetaDataLib lib, string valueStr)
        {
            lib.SetCustomPropertyInNokiaImagingNameSpace(COLOR_POP, valueStr);
        }

        public static void AddDepthOfField(this MetaDataLib lib, string valueStr)
        {
            lib.SetCustomPropertyInNokiaImagingNameSpace(DEPTH_OF_FIELD, valueStr);
        }

        public static void AddBlur(this MetaDataLib lib, string valueStr)
        {
            lib.SetCustomPropertyInNokiaImagingNameSpace(BLUR_KEY, valueStr);
        }

        public static void AddFilters(this MetaDataLib lib, string valueStr)
        {
            lib.SetCustomPropertyInNokiaImagingNameSpace(FILTERS_KEY, valueStr);
        }

        public static void AddEffect(this MetaDataLib lib, string effectName)
        {
            lib.SetCustomPropertyInNokiaImagingNameSpace(EFFECT_KEY, effectName);
        }

        public static void AddAutoFix(this MetaDataLib lib, string autofix)
        {
            lib.SetCustomPropertyInNokiaImagingNameSpace(AUTOFIX_KEY, autofix);
        }

        public static void AddCurrentROI(this MetaDataLib lib, StoredROI sroi)
        {
            // A null region throws before the list is touched. Only the first entry with the
            // reframed title is removed, and the new one is appended at the end.
            if (sroi == null)
            {
                throw new ArgumentNullException("sroi");
            }

            var poi = lib.PoiList.FirstOrDefault(item => item.Title == ReframedROITitle);
            if (poi != null)
            {
                lib.PoiList.Remove(poi);
            }
            var newPoi = StoredROIToPOI(sroi, ReframedROITitle);
            lib.PoiList.Add(newPoi);
        }

        public static void AddOriginalROI(this MetaDataLib lib, StoredROI sroi)
        {
            if (sroi == null)
            {
                throw new ArgumentNullException("sroi");
            }

            // Same replace-and-append steps as AddCurrentROI, using the original title.
            var poi = lib.PoiList.FirstOrDefault(item => item.Title == OriginalROITitle);
            if (poi != null)
            {
                lib.PoiList.Remove(poi);
            }
            var newPoi = StoredROIToPOI(sroi, OriginalROITitle);
            lib.PoiList.Add(newPoi);
        }

        private static PointOfInterest StoredROIToPOI(StoredROI sroi, string title = "")
        {
            var poi = new PointOfInterest(title, sroi.X, sroi.Y, sroi.Width, sroi.Height);
            // A zero angle is left out; GetAngle reads a missing detail as 0, so the angle still
            // round-trips.
            if (sroi.Angle != 0)
            {
                poi.SetDetail(RotationXMPIdentifier, Convert.ToString(sroi.Angle, CultureInfo.InvariantCulture));
            }
            return poi;
        }

        public static void UpdateHighressFileROI(this MetaDataLib lib, StoredROI sroi)
        {
            // Rewrites only when a titled region already exists. An existing reframed entry is
            // replaced; if only the original exists, a reframed one is added. The new entry goes
            // to position 0, so the PoiList[0] fallback also finds it. If neither titled entry
            // exists, the list is left unchanged.
            var original = lib.PoiList.FirstOrDefault(item => item.Title == OriginalROITitle);
            var neww = lib.PoiList.FirstOrDefault(item => item.Title == ReframedROITitle);

            if (original != null && neww == null)
            {
                neww = StoredROIToPOI(sroi, ReframedROITitle);
                lib.PoiList.Insert(0, neww);
            }
            else if (neww != null)
            {
                lib.PoiList.Remove(neww);
                neww = StoredROIToPOI(sroi, ReframedROITitle);
                lib.PoiList.Insert(0, neww);
            }
        }
        #endregion
    }
}
