/*
 * Describes a link by its rel, type and href. Each setter is internal and goes through
 * BindableBase.SetProperty to raise change notifications. IsLoading is ignored by the data
 * contract.
 */
using System;
using System.Runtime.Serialization;
using FenreVo.Common;

namespace FenreVo.Model.Shared
{
    [DataContract]
    [KnownType(typeof(BindableBase))]
    public class AtomLink: BindableBase
    {
        [DataMember]
        public string Rel
        {
            get { return _rel; }
            internal set { this.SetProperty(ref _rel, value); }
        }
        
        [DataMember]
        public string Type
        {
            get { return _type; }
            internal set { this.SetProperty(ref _type, value); }
        }

        [DataMember]
        public string Href
        {
            get
            {
                return _href;
            }

            internal set { this.SetProperty(ref _href, value); }
        }

        [IgnoreDataMember]
        public bool IsLoading
        {
            get { return _isLoading; }
            internal set { this.SetProperty(ref _isLoading, value); }
        }
        /// <summary>
        /// DataContractSerializer does not run field initializers, and IsLoading is not serialized,
        /// so a deserialized link holds false here rather than true.
        /// </summary>
        private bool _isLoading = true;

        private string _href;
        private string _type;
        private string _rel;
    }
}
