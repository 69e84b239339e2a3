/*
 * Reads an upload-quota response and derives display values from it. Quota wraps timing, status,
 * error and QuotaDetails, and QuotaDetails exposes the HD and SD quota ints as booleans.
 * UploadSpace turns the string sizes Used and Max into a 'used/max' label via BytesConverter and
 * into an integer percentage. Both derived getters catch every exception and fall back to empty
 * text or 0.
 */
using System;
using System.Globalization;
using System.Runtime.Serialization;
using System.Text;
using Valraria.Converters;

namespace Valraria.Model.DataContracts.Upload
{
    [DataContract]
    public class Quota
    {
        [DataMember(Name = "generated_in")]
        public String GeneratedTime { get; set; }

        [DataMember(Name = "stat")]
        public String Status { get; set; }

        [DataMember(Name = "user")]
        public QuotaDetails QuotaDetails { get; set; }

        [DataMember(Name = "err")]
        public Error QuotaError { get; set; }
    }

    [DataContract]
    public class QuotaDetails
    {
        [DataMember(Name = "id")]
        public String UserId { get; set; }

        [DataMember(Name = "is_plus")]
        public String IsPlus { get; set; }

        [DataMember(Name = "upload_space")]
        public UploadSpace UploadSpace { get; set; }

        [DataMember(Name = "hd_quota")]
        public int HdQuota { get; set; }

        [DataMember(Name = "sd_quota")]
        public int SdQuota { get; set; }

        public bool IsHdQuotaFull
        {
            // Convert.ToBoolean on an int is true for any nonzero value: 0 gives false, while 1 or
            // 2 give true.
            get { return Convert.ToBoolean(HdQuota); }
        }

        public bool IsSdQuotaFull
        {
            get { return Convert.ToBoolean(SdQuota); }
        }
    }

    /// <summary>
    ///   Information about storage
    /// </summary>
    [DataContract]
    public class UploadSpace
    {
        [DataMember(Name = "free")]
        public String Free { get; set; }

        [DataMember(Name = "max")]
        public String Max { get; set; }

        [DataMember(Name = "resets")]
        public int Resets { get; set; }

        [DataMember(Name = "used")]
        public String Used { get; set; }

        public string UploadLimit
        {
            get
            {
                try
                {
                    // Used and Max arrive as strings that may hold decimals, so they are parsed as
                    // invariant doubles and then rounded to Int64 by Convert.ToInt64.
                    var usedSpace = Convert.ToInt64(double.Parse(Used, CultureInfo.InvariantCulture));

                    var actualSpace = Convert.ToInt64(double.Parse(Max, CultureInfo.InvariantCulture));

                    var units = String.Empty;

                    var convertedText = new StringBuilder();
                    // The same units variable receives each call's out value, so each size is
                    // printed with its own unit; the parts join as used, a slash, then max, each
                    // to one decimal place.
                    convertedText.Append(string.Format(CultureInfo.InvariantCulture, "{0}{1}/",
                        BytesConverter.ConvertSize(usedSpace, out units).ToString("N1", CultureInfo.InvariantCulture),
                        units));
                    convertedText.Append(string.Format(CultureInfo.InvariantCulture, "{0}{1}",
                        BytesConverter.ConvertSize(actualSpace, out units).ToString("N1", CultureInfo.InvariantCulture), units));
                    return convertedText.ToString();
                }
                catch
                {
                    return string.Empty;
                }
            }
        }

        public int UsedSpacePercentage
        {
            get
            {
                try
                {
                    // A used value of exactly '0' returns early, and a null Used throws here so
                    // that the catch returns 0.
                    if (Used.Equals("0"))
                    {
                        return 0;
                    }
                    var usedSpace = Convert.ToInt64(double.Parse(Used, CultureInfo.InvariantCulture));
                    var actualSpace = Convert.ToInt64(double.Parse(Max, CultureInfo.InvariantCulture));
                    // Max is divided by 100 first in integer math: Used 2500 and Max 10000 give
                    // 2500 / 100 = 25. A Max under 100 makes the divisor 0, and the catch then
                    // returns 0.
                    return (int)(usedSpace / (actualSpace / 100));
                }
                catch
                {
                    return 0;
                }
            }
        }
    }
}
