using CyvoTro;
using System;
using System.Windows.Data;
using DALVERO;

namespace LLDataManager
{
    /// <summary>
    /// This is the value converter used to convert a member name to its display name. 
    /// The value that will be passed into the Convert method will be the member name as a string; the parameter "LOWER" returns it in lower case
    /// </summary>
    public class PhoneNumberNameConverter : IValueConverter
    {
        /// <summary>
        /// With parameter "LOWER" the result is lower-cased; any other parameter, or none, leaves
        /// the case as converted.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value", "Name cannot be null.");
            }
            if (!typeof(String).Equals(value.GetType()))
            {
                throw new ArgumentException("Name must be of type String.", "value");
            }
            string assetName = value as string;
            if (assetName != null) 
            {
                long assetId = AssetsManager.Instance.GetAssetIdByName(assetName);
                // The asset is used without a null check, so the name is expected to resolve to a
                // stored asset.
                TAsset asset = AssetsManager.Instance.GetAssetById(assetId);
                // A name equal to the contact phone, raw or in the FormatPhoneNumber(..., true)
                // form, is shown in the other format; every other name goes through SplitName.
                if (Util.FormatPhoneNumber(asset.contactPhone, true) == assetName || asset.contactPhone == assetName)
                {
                    assetName = Util.FormatPhoneNumber(asset.contactPhone, false);
                }
                else
                {
                    assetName = Util.SplitName(assetName);
                }
            }
            string txt_tp = parameter as string;
            if (txt_tp != null && txt_tp == "LOWER")
            {
                return assetName.ToLower();
            }
            return assetName;
        }


        /// <summary>
        /// One-way converter: UnsetValue leaves the bound source untouched.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            return System.Windows.DependencyProperty.UnsetValue;
        }
    }
}
