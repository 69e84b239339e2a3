/*
 * Code-behind for the category details page; it only loads its XAML components and has no
 * handlers.
 */
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Valraria.Model.DataContracts.Browse;
using Valraria.ViewModel.Browse;

namespace Valraria.View.Category
{
    public partial class CategoryDetailsView : PhoneApplicationPage
    {        
        public CategoryDetailsView()
        {
            InitializeComponent();
        }        
    }
}
