/*
 * Wraps a settable observable list of member setting rows, which the constructor creates empty.
 */
using System.Collections.ObjectModel;

namespace DALVERO
{
    public class SettingMainModel
    {
        public SettingMainModel()
        {
            MemberList = new ObservableCollection<SettingViewModel>();
        }

        public ObservableCollection<SettingViewModel> MemberList { get; set; }
    }
}
