/*
 * Keeps a serializable library of issue infos and the publications that group them, and raises
 * PropertyChanged when either collection is replaced. Setting IssueInfos also files each issue
 * under the publication with the same PubId, creating a publication when none matches. For that
 * grouping to use them, the publications must be in place before IssueInfos is set.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace FenreVo.Model.Library
{
    [DataContract]
    [KnownType(typeof(IssueInfo))]
    [KnownType(typeof(Publication))]
    public class Library : INotifyPropertyChanged
    {
        private ObservableCollection<IssueInfo> _issueInfos = new ObservableCollection<IssueInfo>();
        
        [DataMember]
        public ObservableCollection<IssueInfo> IssueInfos
        {
            get
            {
                return _issueInfos;
            }
            internal set
            {
                _issueInfos = value;
                bool tmp = false;
                foreach (IssueInfo tmpII in _issueInfos)
                {
                    // Reset for each issue; records whether a matching publication was found.
                    tmp = false;
                    if (_publications != null)
                    {
                        foreach (Publication tmpPub in _publications)
                        {
                            // The first publication whose PubId equals the issue's wins, so an
                            // issue joins at most one publication.
                            if (tmpPub.PubId.Equals(tmpII.PubId))
                            {
                                tmpPub.IssueInfos.Add(tmpII);
                                tmp = true;
                                break;
                            }
                        }
                        if (!tmp)
                        {
                            // Example: two issues with an unseen PubId X give one publication,
                            // built from the first issue; the second then matches it and is added
                            // through IssueInfos.Add.
                            _publications.Add(new Publication(tmpII));
                        }
                    }
                }
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("IssueInfos"));
                }
            }
        }

        private ObservableCollection<Publication> _publications = new ObservableCollection<Publication>();
        [DataMember]
        public ObservableCollection<Publication> Publications
        {
            get
            {
                return _publications;
            }
            internal set
            {
                // Replacing the publications regroups nothing; only the event is raised.
                _publications = value;
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("Publications"));
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
