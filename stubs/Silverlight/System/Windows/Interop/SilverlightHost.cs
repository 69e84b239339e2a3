// Stands in for the phone's System.Windows.Interop.SilverlightHost (Silverlight): the plug-in's content area and settings.
namespace System.Windows.Interop
{
    public sealed class SilverlightHost
    {
        private readonly Content content = new Content();
        private readonly Settings settings = new Settings();

        public Content Content { get { return content; } }

        public Settings Settings { get { return settings; } }
    }
}
