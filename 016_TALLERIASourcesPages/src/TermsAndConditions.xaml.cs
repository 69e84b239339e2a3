namespace TALLERIA.Sources.Pages
{
    using System;
    using System.Windows;
    using Microsoft.Phone.Controls;
    using com.quavizo;
    using com.tortatra.basis;

    /// <summary>
    /// The terms that the first-use page links to: fetched from the subscription service and shown
    /// as its text.
    /// </summary>
    public partial class TermsAndConditions : PhoneApplicationPage
    {
        public TermsAndConditions()
        {
            InitializeComponent();
            Intent intent = new Intent(SubscribeServiceManager.ACTION_GET_TERMS_AND_CONDITIONS);
            intent.putExtra(SubscribeServiceManager.CALLBACK_ACTION, new Action<Intent, Exception>(GotResponse));
            ((App)Application.Current).context.sendBroadcast(intent);
        }

        public void GotResponse(Intent outIntent, Exception ex)
        {
            object text = null;
            if (ex == null && outIntent != null && outIntent.getAction().Equals(SubscribeServiceManager.RESPONSE_GET_TERMS_AND_CONDITIONS))
            {
                outIntent.Parameters.TryGetValue(SubscribeServiceManager.RESPONSE_GET_TERMS_AND_CONDITIONS_TEXT, out text);
            }
            TC_TextMsg1.Text = text == null ? "" : text.ToString();
        }
    }
}
