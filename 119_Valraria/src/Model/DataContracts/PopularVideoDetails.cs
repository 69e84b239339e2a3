/*
 * Holds one video's details as read by a data-contract serializer, which fills each
 * attribute-marked string property from the member named in its attribute. The thumbnail address
 * has no such attribute, so it is set separately, and only its changes are announced to bound
 * listeners.
 */
using System.Runtime.Serialization;
using GalaSoft.MvvmLight;
using System.ComponentModel;

namespace Valraria.Model.DataContracts
{
    [DataContractAttribute]
    public class PopularVideoDetails : INotifyPropertyChanged
    {

        #region Properties
        

        [DataMemberAttribute(Name = "embed_privacy")]
        public string VideoEmbdPrivacy { get; set; }

        /// <summary>
        /// Every value, including the flag and dates below, stays the raw string received; nothing
        /// here parses them.
        /// </summary>
        [DataMemberAttribute(Name = "id")]
        public string VideoID
        {
            get;
            set;
        }



        [DataMemberAttribute(Name = "is_hd")]
        public string VideoHDQuality
        {
            get;
            set;
        }



        [DataMemberAttribute(Name = "license")]
        public string VideoLicense
        {
            get;
            set;
        }




        [DataMemberAttribute(Name = "modified_date")]
        public string VideoModifiedDate
        {
            get;
            set;
        }
       


        [DataMemberAttribute(Name = "owner")]
        public string VideoOwner
        {
            get;
            set;
        }


        [DataMemberAttribute(Name = "privacy")]
        public string VideoPrivacy
        {
            get;
            set;
        }

      

      

        [DataMemberAttribute(Name = "title")]
        public string VideoTitle
        {
            get;
            set;
        }


       

       
       
        [DataMemberAttribute(Name = "upload_date")]
        public string VideoUploadDate
        {
            get;
            set;
        }
        

        /// <summary>
        /// Starts empty rather than null, so a binding reads an empty string before any thumbnail
        /// is set.
        /// </summary>
        private string thumbnail = string.Empty;
        public string ThumbNailUrl
        {
            get
            { return thumbnail;   }
            set 
            {
                // Null or empty input is ignored, keeping the previous address and raising no
                // event; setting the same address again still raises one.
                if (!string.IsNullOrEmpty(value))
                {
                    thumbnail = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("ThumbNailUrl"));
                    }
                }
             }
        }

     
        #endregion



        public event PropertyChangedEventHandler PropertyChanged;
    }





}
