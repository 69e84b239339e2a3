/*
 * Shows a version string on a debug page: the page builds its own presenter and, on each
 * navigation to it, copies the presenter's version text into a text block.
 */
using Drive.FrameworkExtensions;
using Drive.Pages.Debug.Interfaces;
using Drive.Presenters.Pages;
using Drive.Presenters.Pages.Interfaces;
using System.Windows;
using System.Windows.Navigation;

namespace Drive.Pages.Debug
{
  public partial class AssemblyInfoPage : ApplicationPage, IAssemblyInfoPage
  {
    private IAssemblyInfoPagePresenter presenter;

    public AssemblyInfoPage()
    {
      InitializeComponent();
      presenter = new AssemblyInfoPagePresenter(this);
    }

    protected override void OnNavigatedTo(NavigationEventArgs e)
    {
      base.OnNavigatedTo(e);

      // This runs on every navigation rather than once in the constructor, so returning to the
      // page refreshes the text.
      VersionTextBlock.Text = presenter.GetVersionText();
    }
  }
}
