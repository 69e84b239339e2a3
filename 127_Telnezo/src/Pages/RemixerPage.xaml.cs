namespace Telnezo.Pages
{
    /// <summary>
    /// The remixer (NavigationService.NavigateToRemixPage): a movie's cut points over its sources, which upload makes
    /// into a remix; its view model (RemixerPageViewModel) does the work.
    /// </summary>
    public partial class RemixerPage : PageBasedView
    {
        public RemixerPage()
        {
            InitializeComponent();
        }
    }
}
