/*
 * Exposes one APN setting as seven bindable properties; the setting is kept on a LorsaRexItem as a
 * single string of comma-separated key:value tokens. The constructor calls UpdateViewModel, which
 * parses the item's Value into private string fields without writing anything back, then raises
 * PropertyChanged for all seven properties. Each property setter stores its field, rebuilds the
 * whole string from every field through UpdateFtdItemValue, assigns that string to the item and
 * raises PropertyChanged for itself. PdnType and RatType convert their stored text to integer enum
 * values for the view, and convert those integers back to text.
 */
using System;
using System.ComponentModel;
using LorsaRex.Runtime;

namespace LorsaRex.ViewModels
{
    public class ApnSettingsViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Keys of the stored string; UpdateViewModel matches them exactly and case-sensitively,
        /// and UpdateFtdItemValue writes them in this order.
        /// </summary>
        private const string TOKEN_PAN_NI = "name";
        private const string TOKEN_PDN_TYPE = "pdn";
        private const string TOKEN_RAT_TYPE = "rat";
        private const string TOKEN_INACTIVITY_TIMER = "timer";
        private const string TOKEN_USER_NAME = "user";
        private const string TOKEN_PASSWORD = "pass";
        private const string TOKEN_AUTH_TYPE = "auth";
        private const char TOKEN_SEPARATOR = ',';
        /// <summary>
        /// Values must not contain this colon or the comma separator to be read back unchanged,
        /// because parsing splits on both.
        /// </summary>
        private const char KEY_VAL_SEPARATOR = ':';

        private string gPanNi;
        public string PanNI
        {
            get
            {
                return gPanNi;
            }
            set
            {
                // An equal assignment returns early, so rebinding the same text neither rewrites
                // the item's Value nor raises the event.
                if (value != gPanNi)
                {
                    gPanNi = value;
                    UpdateFtdItemValue();
                    NotifyPropertyChanged("PanNI");
                }

            }
        }

        private string gPdnType;
        /// <summary>
        /// Maps the stored PDN text to a PdnTypeEnumerate value cast to int.
        /// </summary>
        public int PdnType
        {
            get
            {
                // Any text other than the three exact, case-sensitive names reads as IPv4,
                // including null, "" and "ipv6".
                int result = (int) PdnTypeEnumerate.IPv4;
                if ("IPv4".Equals(gPdnType))
                {
                    result = (int)PdnTypeEnumerate.IPv4;
                }
                if ("IPv6".Equals(gPdnType))
                {
                    result = (int)PdnTypeEnumerate.IPv6;
                }
                if ("IPv4v6".Equals(gPdnType))
                {
                    result = (int)PdnTypeEnumerate.IPv4v6;
                }
                return result;
            }
            set
            {
                // An integer outside the three enum values leaves gPdnType unchanged, yet the item
                // is still rewritten and the event still raised, since this setter has no equality
                // check.
                switch (value)
                {
                    case (int)PdnTypeEnumerate.IPv4:
                        gPdnType = "IPv4";
                        break;
                    case (int)PdnTypeEnumerate.IPv6:
                        gPdnType = "IPv6";
                        break;
                    case (int)PdnTypeEnumerate.IPv4v6:
                        gPdnType = "IPv4v6";
                        break;
                }
                UpdateFtdItemValue();
                NotifyPropertyChanged("PdnType");
            }
        }

        private string gRatType;
        public int RatType
        {
            get
            {
                int result = (int) RatTypeEnumerate.LTE;
                // The null-coalescing and ToLower make this match case-insensitive, so "LTE" and
                // "eHRPD" both match; null, "" or any other text reads as LTE, unlike PdnType's
                // case-sensitive match.
                if ((gRatType ?? "").ToLower().Equals("lte"))
                {
                    result = (int)RatTypeEnumerate.LTE;
                }
                if ((gRatType ?? "").ToLower().Equals("ehrpd"))
                {
                    result = (int)RatTypeEnumerate.eHRPD;
                }
                return result;
            }
            set
            {
                // Always stores lowercase text, so text that was read as "LTE" is written back as
                // "lte" when the item is rebuilt.
                switch (value)
                {
                    case (int)RatTypeEnumerate.LTE:
                        gRatType = "lte";
                        break;
                    case (int)RatTypeEnumerate.eHRPD:
                        gRatType = "ehrpd";
                        break;
                }
                UpdateFtdItemValue();
                NotifyPropertyChanged("RatType");
            }
        }

        private string gInactivityTimer;
        public string InactivityTimer
        {
            get
            {
                return gInactivityTimer;
            }
            set
            {
                if (value != gInactivityTimer)
                {
                    gInactivityTimer = value;
                    UpdateFtdItemValue();
                    NotifyPropertyChanged("InactivityTimer");
                }

            }
        }

        private string gUserName;
        public string UserName
        {
            get
            {
                return gUserName;
            }
            set
            {
                if (value != gUserName)
                {
                    gUserName = value;
                    UpdateFtdItemValue();
                    NotifyPropertyChanged("UserName");
                }

            }
        }

        private string gPassword;
        public string Password
        {
            get
            {
                return gPassword;
            }
            set
            {
                if (value != gPassword)
                {
                    gPassword = value;
                    UpdateFtdItemValue();
                    NotifyPropertyChanged("Password");
                }

            }
        }


        private string gAuthType;
        public string AuthType
        {
            get
            {
                return gAuthType;
            }
            set
            {
                if (value != gAuthType)
                {
                    gAuthType = value;
                    UpdateFtdItemValue();
                    NotifyPropertyChanged("AuthType");
                }

            }
        }
        
        /// <summary>
        /// The item whose Value holds the serialized settings; every property setter overwrites
        /// that Value.
        /// </summary>
        private LorsaRexItem gFtdItem;

        /// <summary>
        /// No handler can be attached yet, so the notifications raised here reach no one and the
        /// call only loads the fields; a null item throws when its Value is read.
        /// </summary>
        public ApnSettingsViewModel(LorsaRexItem ftdItem)
        {
            gFtdItem = ftdItem;
            UpdateViewModel();
        }

        /// <summary>
        /// Re-reads the item's Value; keys missing from it keep their current field values rather
        /// than being reset.
        /// </summary>
        public void UpdateViewModel()
        {
            // A null Value skips parsing and raises no notification.
            string valueOfFtdItem = gFtdItem.Value;

            if (valueOfFtdItem != null)
            {
                // RemoveEmptyEntries drops the empty tokens left by doubled or trailing commas,
                // e.g. "name:a,,pdn:IPv6," yields two tokens.
                string[] lines = valueOfFtdItem.Split(new char[] { TOKEN_SEPARATOR }, StringSplitOptions.RemoveEmptyEntries);

                if (lines != null)
                {
                    foreach (string line in lines)
                    {
                        // Whitespace-only tokens are skipped, but other tokens are not trimmed, so
                        // " pdn:IPv6" has key " pdn" and matches no branch.
                        if (line.Trim() != "")
                        {
                            // Only the text between the first and second colon becomes the value,
                            // so "user:a:b" stores "a"; keys that match no branch are ignored.
                            string[] keyValuePair = line.Split(KEY_VAL_SEPARATOR);
                            if (keyValuePair != null && keyValuePair.Length >= 1)
                            {
                                // Fields are assigned directly instead of through the properties,
                                // so parsing never calls UpdateFtdItemValue and cannot rewrite the
                                // item while it is being read.
                                if (keyValuePair[0].Equals(TOKEN_PAN_NI))
                                {
                                    // A bare key such as "name" with no colon sets the field to
                                    // "", not null.
                                    if (keyValuePair.Length > 1)
                                    {
                                        gPanNi = keyValuePair[1];
                                    }
                                    else
                                    {
                                        gPanNi = "";
                                    }
                                }
                                else if (keyValuePair[0].Equals(TOKEN_PDN_TYPE))
                                {
                                    if (keyValuePair.Length > 1)
                                    {
                                        gPdnType = keyValuePair[1];
                                    }
                                    else
                                    {
                                        gPdnType = "";
                                    }
                                }
                                else if (keyValuePair[0].Equals(TOKEN_RAT_TYPE))
                                {
                                    if (keyValuePair.Length > 1)
                                    {
                                        gRatType = keyValuePair[1];
                                    }
                                    else
                                    {
                                        gRatType = "";
                                    }
                                }
                                else if (keyValuePair[0].Equals(TOKEN_INACTIVITY_TIMER))
                                {
                                    if (keyValuePair.Length > 1)
                                    {
                                        gInactivityTimer = keyValuePair[1];
                                    }
                                    else
                                    {
                                        gInactivityTimer = "";
                                    }
                                }
                                else if (keyValuePair[0].Equals(TOKEN_USER_NAME))
                                {
                                    if (keyValuePair.Length > 1)
                                    {
                                        gUserName = keyValuePair[1];
                                    }
                                    else
                                    {
                                        gUserName = "";
                                    }
                                }
                                else if (keyValuePair[0].Equals(TOKEN_PASSWORD))
                                {
                                    if (keyValuePair.Length > 1)
                                    {
                                        gPassword = keyValuePair[1];
                                    }
                                    else
                                    {
                                        gPassword = "";
                                    }
                                }
                                else if (keyValuePair[0].Equals(TOKEN_AUTH_TYPE))
                                {
                                    if (keyValuePair.Length > 1)
                                    {
                                        gAuthType = keyValuePair[1];
                                    }
                                    else
                                    {
                                        gAuthType = "";
                                    }
                                }
                            }
                        }
                    }

                    // Raised for every property, including those whose keys were absent, so all
                    // bindings refresh after a reload.
                    NotifyAllPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Serializes all seven fields in a fixed order, with each key always present; a null field
        /// concatenates as empty. E.g. PanNI "internet", PdnType set to IPv4, RatType set to LTE
        /// and nothing else set gives "name:internet,pdn:IPv4,rat:lte,timer:,user:,pass:,auth:".
        /// </summary>
        private void UpdateFtdItemValue()
        {
            string updatedFtdItem = TOKEN_PAN_NI + KEY_VAL_SEPARATOR + gPanNi + TOKEN_SEPARATOR +
                TOKEN_PDN_TYPE + KEY_VAL_SEPARATOR + gPdnType + TOKEN_SEPARATOR +
                TOKEN_RAT_TYPE + KEY_VAL_SEPARATOR + gRatType + TOKEN_SEPARATOR +
                TOKEN_INACTIVITY_TIMER + KEY_VAL_SEPARATOR + gInactivityTimer + TOKEN_SEPARATOR +
                TOKEN_USER_NAME + KEY_VAL_SEPARATOR + gUserName + TOKEN_SEPARATOR +
                TOKEN_PASSWORD + KEY_VAL_SEPARATOR + gPassword + TOKEN_SEPARATOR +
                TOKEN_AUTH_TYPE + KEY_VAL_SEPARATOR + gAuthType;
            // Replaces the whole Value, so any token with an unrecognised key is lost on the first
            // property change.
            gFtdItem.Value = updatedFtdItem;
        }


        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Used after parsing; each name must equal its property's name for bindings to refresh.
        /// </summary>
        private void NotifyAllPropertyChanged()
        {
            this.NotifyPropertyChanged("PanNI");
            this.NotifyPropertyChanged("PdnType");
            this.NotifyPropertyChanged("RatType");
            this.NotifyPropertyChanged("InactivityTimer");
            this.NotifyPropertyChanged("UserName");
            this.NotifyPropertyChanged("Password");
            this.NotifyPropertyChanged("AuthType");
        }

        private void NotifyPropertyChanged(String propertyName)
        {
            // Copying the delegate to a local before the null check means a handler removed on
            // another thread between the check and the call cannot lead to invoking null.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (null != handler)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
