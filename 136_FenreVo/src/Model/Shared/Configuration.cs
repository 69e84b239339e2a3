/*
 * Bundles a default newsstand id, an email, a device id and the newsstand list with a Succeeded
 * flag and an ErrorCode.
 */
using System.Collections.ObjectModel;
using FenreVo.Model.Library;

namespace FenreVo.Model.Shared
{
    public class Configuration
    {
        public string DefaultNewsstandId { get; set; }
        public string Email { get; set; }
        public string UserDeviceId { get; set; }
        public ObservableCollection<Newsstand> Newsstands { get; set; }

        public bool Succeeded { get; set; }
        public string ErrorCode { get; set; }
    }
}
