// Stands in for the phone's Microsoft.Phone.Tasks.PhotoChooserTask (Microsoft.Phone.dll).
namespace Microsoft.Phone.Tasks
{
    public sealed class PhotoChooserTask : ChooserBase<PhotoResult>
    {
        public bool ShowCamera { get; set; }

        protected override string Describe()
        {
            return " ShowCamera=" + ShowCamera;
        }
    }
}
