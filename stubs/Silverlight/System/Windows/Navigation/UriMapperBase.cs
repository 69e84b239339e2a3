// Stands in for the phone's System.Windows.Navigation.UriMapperBase (Silverlight): maps a navigation URI before the frame resolves it.
using System;

namespace System.Windows.Navigation
{
    public abstract class UriMapperBase : DependencyObject
    {
        public abstract Uri MapUri(Uri uri);
    }
}
