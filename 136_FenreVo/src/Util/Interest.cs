/*
 * Holds an interest's identifier, display name and a selection flag whose setter goes through the
 * inherited SetProperty.
 */
using FenreVo.Common;

namespace FenreVo.Util
{
    public class Interest : BindableBase
    {
        public string Id { get; set; }
        public string DisplayName { get; set; }
        private bool _isSelected;

        public bool IsSelected
        {
            get { return _isSelected; }
            set { this.SetProperty(ref _isSelected, value); }
        }
    }
}
