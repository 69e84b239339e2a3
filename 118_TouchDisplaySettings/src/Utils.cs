using System;
using System.Windows;
using DisplaySettingsLibrary;

namespace TouchDisplaySettings
{
    public static class Utils
    {
        /// <summary>
        /// Math.Max(2500, 4500) always evaluates to 4500.
        /// </summary>
        internal static readonly double DEFAULT_TEMPERATURE_SLIDER_VALUE = Math.Max(2500, 4500);
        internal static readonly double DEFAULT_TINT_SLIDER_VALUE = 1;
        internal static readonly double DEFAULT_SATURATION_SLIDER_VALUE = 25;
        internal const string NAC_EVENT_FORMAT = "{0}_{1}";

        /// <summary>
        /// Cached after the first read; the OS version is read once per process.
        /// </summary>
        private static bool? _isOSBlueOrNewer = null;
        internal static bool IsOSBlueOrNewer
        {
            get
            {
                if (_isOSBlueOrNewer == null)
                {
                    // Version(8, 10) compares as 8.10 with unset build and revision, so any 8.10.x
                    // build passes.
                    var blueVersion = new Version(8, 10);
                    _isOSBlueOrNewer = Environment.OSVersion.Version >= blueVersion;
                }

                return (bool)_isOSBlueOrNewer;
            }
        }

        private static bool? _isOSBlueGdr1OrNewer = null;
        internal static bool IsOSBlueGdr1OrNewer
        {
            get
            {
                if (_isOSBlueGdr1OrNewer == null)
                {
                    // Any 8.10 build numbered 14000 or above passes, as does any later major or
                    // minor version.
                    var blueGdr1Version = new Version(8, 10, 14000);
                    _isOSBlueGdr1OrNewer = Environment.OSVersion.Version >= blueGdr1Version;
                }

                return (bool)_isOSBlueGdr1OrNewer;
            }
        }

        private static Version _apiVersion = null;
        internal static Version ApiVersion
        {
            get
            {
                if (_apiVersion == null)
                {
                    // Normally, we check the WindowsPhoneSupportedFWVersion feature, but some devices have applied the ALA
                    // without updating that feature (e.g., Speedwagon). For those devices, it's possible that the ALA is
                    // updated without the firmware and the users will notice the settings dialog doesn't do what it's claiming.
                    // To handle that case, we've added a new feature that must be updated at the same time as the
                    // WindowsPhoneSupportedFWVersion feature. The app will check both features and set the API version lower of
                    // the two features. We don't expect a new WP version that feature 23 is lower version than feature 24.
                    // The only exception is for Gandalf as they have lower version value than Speedwagon.
                    Version supFeatureVersion;
                    // Commas become dots and spaces are dropped before parsing, so "1, 5" parses
                    // as 1.5; an unparsable string falls back to 0.0.
                    if (!Version.TryParse(App.DisplaySettingsClient.GetFeatureStringValue(DisplaySettingsFeature.WindowsPhoneSupportedFWVersion).Replace(',', '.').Replace(" ", ""), out supFeatureVersion))
                    {
                        supFeatureVersion = new Version(0, 0);
                    }

                    Version alaTargetVersion;
                    if (!Version.TryParse(App.DisplaySettingsClient.GetFeatureStringValue(DisplaySettingsFeature.ALAMinSupportedSWVersion).Replace(',', '.').Replace(" ", ""), out alaTargetVersion))
                    {
                        alaTargetVersion = new Version(0, 0);
                    }

                    // Only this exact pair (ALA 1.3, supported 1.5) takes the ALA version; every
                    // other combination uses the supported firmware version as is.
                    if (alaTargetVersion.Equals(new Version("1.3")) && supFeatureVersion.Equals(new Version("1.5")))
                    {
                        // if the device is an older Gandalf, with a firmware version greater that the "ALA target" version but not applicable (should only happen on Gandalf)
                        _apiVersion = alaTargetVersion;
                    }
                    else
                    {
                        _apiVersion = supFeatureVersion;
                    }
                }

                return _apiVersion;
            }
        }

        internal static bool IsAuroraDisplay
        {
            get
            {
                // The board ID should probably be hex, but it has been compared as a decimal number since day one
                // There may be boards with (for example) board IDs 0x1C1 and 0x0C1 that we don't want to treat identically
                byte boardId = (byte)(App.DisplaySettingsClient.GetFeatureValue(DisplaySettingsFeature.WindowsPhoneBoard) & 0xFF);
                // Only the low byte of the board feature is compared, so any board whose low byte
                // is 193 matches.
                return boardId == 193;
            }
        }

        internal static bool IsSupermanDisplay
        {
            get
            {
                byte boardId = (byte)(App.DisplaySettingsClient.GetFeatureValue(DisplaySettingsFeature.WindowsPhoneBoard) & 0xFF);
                // As above, only the low byte is compared; 214 is matched as a decimal value.
                return boardId == 214;
            }
        }

        internal static bool HasPurpleTint
        {
            get
            {
                return IsAuroraDisplay || IsSupermanDisplay;
            }
        }

        // The names here are misleading, and this math has to be re-evaluated and/or adjusted if the Aurora display gets re-tuned
        internal static void GetAuroraAutoBrightnessDarkRange(out int min, out int max)
        {
            // From 8.10.14000 onward the dark range is fixed and the lookup-table delta is
            // ignored.
            if (IsOSBlueGdr1OrNewer)
            {
                min = 35;
                max = 61;
            }
            else
            {
                // Old code applies the 10% to the range before this OEM constant is applied
                double delta = GetAuroraAutoBrightnessDelta();

                // Example: a lookup-table minimum of 80 gives delta 4, so the range becomes 54 to
                // 100.
                min = 50 + (int)Math.Round(delta);
                max = 100;
            }
        }

        // Pull the best value from the XML, and if it's not there, then fallback to known values for historical devices that do not have this data.
        internal static double GetAuroraAutoBrightnessDelta()
        {
            double delta = 0.0;

            // On 8.10.14000 or newer the delta is always 0.
            if (!IsOSBlueGdr1OrNewer)
            {
                int i = App.DisplaySettingsClient.GetFeatureValue(DisplaySettingsFeature.LookupTableMinimum);
                // Minimums of 100 or more leave the delta at 0; the division by 5 then still
                // yields 0.
                if (i < 100)
                {
                    delta = 100 - i;
                }
                delta /= 5;  // the ranged brightness value is of 50 points
            }

            return delta;
        }

        internal static int GetAutoBrightnessScalerMin()
        {
           return App.DisplaySettingsClient.GetFeatureValue(DisplaySettingsFeature.AutoBrightnessScalerMin);
        }

        /// <summary>
        /// Inverse of GetBrightnessRegistryValue. Example: value 50, sliderMax 100, power 1.8 gives
        /// 100 * 0.5^(1/1.8) ≈ 68. The result is clamped to [sliderMin, sliderMax].
        /// </summary>
        internal static double GetBrightnessSliderValue(int value, double sliderMin, double sliderMax, double easingPower = BRIGHTNESS_EASING_POWER)
        {
            // Easing to spread brightness values evenly. Inverted easing.
            // value = (sliderValue/sliderMax)^1.8 * max
            // so,
            // sliderValue/sliderMax = (value/max)^(1/1.8)
            // and,
            // sliderValue = sliderMax * (value/max)^(1/1.8)

            if (value <= 1)
            {
                // Values of 1 or below return 1 even when sliderMin is greater than 1.
                return 1;
            }

            double sliderValue = sliderMax * Math.Pow((double)value / sliderMax, Math.Pow(easingPower, -1));
            if (sliderValue >= sliderMin)
            {
                if (sliderValue <= sliderMax)
                {
                    return sliderValue;
                }
                else
                {
                    return sliderMax;
                }
            }
            else
            {
                return sliderMin;
            }
        }

        /// <summary>
        /// Example: slider 68 of 100 with power 1.8 gives round(0.68^1.8 * 100) = 50. The result is
        /// never below 1.
        /// </summary>
        internal static int GetBrightnessRegistryValue(double sliderValue, double sliderMax, double easingPower = BRIGHTNESS_EASING_POWER)
        {
            // Easing to spread brightness values evenly.
            // value = (sliderValue/sliderMax)^1.8 * max;

            double regValue = Math.Round(Math.Pow(sliderValue / sliderMax, easingPower) * sliderMax);
            if (regValue > 1)
            {
                return (int)regValue;
            }
            else
            {
                return 1;
            }
        }

        internal static void GetHighBrightnessRange(out double min, out double max)
        {
            max = App.DisplaySettingsClient.GetFeatureMaxValue(DisplaySettingsFeature.ManualBrightnessHighValue);
            // The high range covers the top 40% of the feature maximum.
            min = max * 0.6;
        }

        internal static void GetMediumBrightnessRange(out double min, out double max)
        {
            double featureMax = App.DisplaySettingsClient.GetFeatureMaxValue(DisplaySettingsFeature.ManualBrightnessMediumValue);
            // Overlaps both the low range (up to 40%) and the high range (from 60%).
            min = featureMax * 0.3;
            max = featureMax * 0.7;
        }

        internal static void GetLowBrightnessRange(out double min, out double max)
        {
            double featureMax = App.DisplaySettingsClient.GetFeatureMaxValue(DisplaySettingsFeature.ManualBrightnessLowValue);
            max = featureMax * 0.4;
            if (HasPurpleTint)
            {
                // Raises the low floor so its eased value matches level 15. Example: max 40 gives
                // 40 * (15/40)^(1/1.8) ≈ 23.
                min = max * Math.Pow(((double)AURORA_MANUAL_BRIGHTNESS_LEVEL0_MIN / (double)max), Math.Pow(BRIGHTNESS_EASING_POWER, -1));
            }
            else
            {
                min = 1;
            }
            // Guards against a floor at or above max, for example when max is 15 or less, by
            // falling back to 1.
            if (min >= max)
                min = 1;
        }

        // Brightness slider easing power value
        internal const double BRIGHTNESS_EASING_POWER = 1.8;

        // Temperature slider point
        internal const double TEMPERATURE_LOW_POINT = 4000;
        internal const double TEMPERATURE_MID_POINT = 6500;
        internal const double TEMPERATURE_HIGH_POINT = 11000;

        // Aurora brightness level 0 tweak
        internal const int AURORA_MANUAL_BRIGHTNESS_LEVEL0_MIN = 15;

        internal static void GetColorTemperature(double sliderValue, out double x, out double y, out double z)
        {
            // These polynomial coefficients were calculated from feature values on-hand.
            x = -0.000000000000477336180108435 * Math.Pow(sliderValue, 3)
                + 0.0000000122203300633957 * Math.Pow(sliderValue, 2)
                - 0.000101733953644687 * sliderValue
                + 1.22616494665723;
            y = 1;
            z = 0.0000000000008067018099618 * Math.Pow(sliderValue, 3)
                - 0.0000000308243191025752 * Math.Pow(sliderValue, 2)
                + 0.000449777747528623 * sliderValue
                - 0.755170985812431;
        }

        internal static void GetColorTint(double sliderValue, double tempX, double tempY, double tempZ, out double x, out double y, out double z)
        {
            // The reason the temperature values need to be provided is because those values
            // are the normalized values for the temperature slider value. Just like xyzr/xyzg/xyzb:
            // X + Y + Z = 1.
            //
            // The tint values should keep the current temperature. If we do not provide tempX, tempY, and tempZ,
            // the tint will be adjusted according to the default temperature values and change the temperature.
            // This way, we'll keep the temperature value and just adjust the tint.
            
            x = tempX / (tempY / sliderValue);
            y = 1;
            // Dividing by tempY / sliderValue scales x and z by the tint slider value relative to
            // tempY, which keeps the temperature's x:z ratio.
            z = tempZ / (tempY / sliderValue);
        }

        internal static double GetColorValueKelvin(double sliderValue, double startPointK, double midPointK, double endPointK, double sliderRange)
        {
            // Color curve basically just the match of color temperature 6500K feature value in Kelvin.
            if (sliderValue < (sliderRange / 2))
            {
                // Piecewise linear: slider 0 gives startPointK, half the range gives midPointK,
                // and the full range gives endPointK.
                return (((midPointK - startPointK) * sliderValue / (sliderRange / 2)) + startPointK);
            }
            else
            { 
                return ((endPointK - midPointK) * (sliderValue - (sliderRange/2)) / (sliderRange / 2) + midPointK);
            }
        }

        internal static double GetColorSaturationMatrix(double sliderValue, double startPoint, double midPoint, double endPoint, double sliderRange, double saturationMatrixLow, double saturationMatrixMid, double saturationMatrixHigh)
        {
            if (sliderValue <= (sliderRange / 2))
            {
                // Unlike the Kelvin curve, the lower half interpolates against midPoint rather
                // than half the range, so both should be equal for the two segments to meet.
                return (((saturationMatrixMid - saturationMatrixLow) * (sliderValue / midPoint)) + saturationMatrixLow);
            }
            else
            {
                // Upper half: at midPoint it returns the mid value, and at endPoint it returns the
                // high value.
                return (((((saturationMatrixHigh - saturationMatrixMid) * ((sliderValue - midPoint) / (endPoint - midPoint))) + saturationMatrixMid)));
            }
        }

        internal static double GetColorSaturationPA(double sliderValue, double startPoint, double midPoint, double endPoint, double sliderRange, double saturationPALow, double saturationPAMid, double saturationPAHigh)
        {
            if (sliderValue <= sliderRange / 2)
            {
                return (((saturationPAMid - saturationPALow) * (sliderValue / midPoint)) + saturationPALow);
            }
            else
            {
                return ((((saturationPAHigh - saturationPAMid) * ((sliderValue - midPoint) / (endPoint - midPoint))) + saturationPAMid));
            }
        }

        internal static double GetColorSaturationCIE(double sliderValue, double startPoint, double midPoint, double endPoint, double sliderRange, double saturationCIELow, double saturationCIEMid, double saturationCIEHigh)
        {
            if (sliderValue <= sliderRange / 2)
            {
                return (((saturationCIEMid - saturationCIELow) * (sliderValue / midPoint)) + saturationCIELow);
            }
            else
            {
                return ((((saturationCIEHigh - saturationCIEMid) * ((sliderValue - midPoint) / (endPoint - midPoint))) + saturationCIEMid));
            }
        }

        internal static double GetTargetRGB(double sRGBValue, double SaturationCIEMax, double colorSaturationCIE)
        {
            // colorSaturationCIE is a percentage: 100 returns sRGBValue unchanged, and 150 moves
            // halfway toward SaturationCIEMax.
            return sRGBValue + (SaturationCIEMax - sRGBValue) * ((colorSaturationCIE - 100) / 100);
        }
    }
}
