/*
 * Builds a point-of-interest category list: each call appends one checkbox item to the container's
 * children in call order, and the page's scroll container is exposed to callers.
 */
using Drive.Controls;
using Drive.FrameworkExtensions;
using Drive.Pages.MapOptions.Interfaces;
using System.Windows.Controls;

namespace Drive.Pages.MapOptions
{
  public partial class PoiCategoryPage : ApplicationPage, IPoiCategoryPage
  {
    public ScrollableContainer PageScrollableContainer { get { return this.ScrollableContainer; } }

    public PoiCategoryPage()
    {
      InitializeComponent();
    }

    public void AddPoiCategoryListItem(CheckBoxListItem listElement)
    {
      PoiCategoryItemContainer.Children.Add(listElement);
    }
  }
}
