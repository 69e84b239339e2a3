// Stands in for the phone's Microsoft.Phone.Tasks.EmailAddressChooserTask (Microsoft.Phone.dll).
namespace Microsoft.Phone.Tasks
{
    public sealed class EmailAddressChooserTask : ChooserBase<EmailResult>
    {
    }
}
