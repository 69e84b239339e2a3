// Stands in for the phone's System.Xml.XmlXapResolver (System.Xml.dll): resolves relative URIs to
// files of the application package (the app's resources, else files beside its assembly).
using System.IO;
using System.Windows;
using System.Windows.Resources;

namespace System.Xml
{
    public class XmlXapResolver : XmlResolver
    {
        public override Uri ResolveUri(Uri baseUri, string relativeUri)
        {
            if (baseUri == null || !baseUri.IsAbsoluteUri)
            {
                return new Uri(relativeUri, UriKind.RelativeOrAbsolute);
            }
            return base.ResolveUri(baseUri, relativeUri);
        }

        public override object GetEntity(Uri absoluteUri, string role, Type ofObjectToReturn)
        {
            if (absoluteUri == null) throw new ArgumentNullException("absoluteUri");
            string path = absoluteUri.IsAbsoluteUri ? absoluteUri.LocalPath : absoluteUri.OriginalString;
            StreamResourceInfo info = absoluteUri.IsAbsoluteUri ? null : Application.GetResourceStream(new Uri(path, UriKind.Relative));
            if (info != null) return info.Stream;
            string file = Path.IsPathRooted(path) ? path : Path.Combine(AppContext.BaseDirectory, path);
            if (!File.Exists(file)) throw new XmlException("The file of the application package is not there: " + path);
            return File.OpenRead(file);
        }
    }
}
