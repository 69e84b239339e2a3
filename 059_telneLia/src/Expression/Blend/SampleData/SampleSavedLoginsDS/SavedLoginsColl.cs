/*
 * Defines an empty observable collection type for sample saved-login items, used as design-time
 * sample data.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Collections.ObjectModel;

namespace Expression.Blend.SampleData.SampleSavedLoginsDS
{
    public class SavedLoginsColl : ObservableCollection<SavedLoginsCollItem>
    { 
        public SavedLoginsColl()
        {
        }   
    }


}
