/*
 * Holds a reader's profile id, email, device ids and reader version; its auto-properties do not
 * raise the PropertyChanged event it declares.
 */
using System.ComponentModel;

namespace FenreVo.Model.Reader
{
    public class Profile: INotifyPropertyChanged
    {
        public string ProfileId { get; set; }
        public string Email { get; set; }
        public string UserDeviceId { get; set; }
        public string SigninDeviceId { get; set; }
        public string ReaderVersion { get; set; }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
