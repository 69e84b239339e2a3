namespace LorsaRex
{
    /// <summary>
    /// The pages run in the frame of the app that opened them (the dialer's launcher), so what they
    /// share is static: the pages that the main page's buttons open for the phone number (RTN) and the
    /// MEID, both in the details page.
    /// </summary>
    public static class App
    {
        public const string RTN_VIEW_URI = "/CyreLia;component/Views/DetailsPage.xaml?id=60&editable=false";
        public const string MEID_URI = "/CyreLia;component/Views/DetailsPage.xaml?id=30&editable=false";
    }
}
