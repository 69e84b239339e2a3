/*
 * Contract for looking up resource strings by key, opening app resource streams and reading the
 * app version.
 */
using System;
using System.IO;

namespace Telnezo.Common.ServicesDefinition.Resources
{
    public interface IResourcesService
    {
        string GetResourceKeyContent(string key);

        Stream GetAppResourceStream(Uri uri);

        Version GetAppVersion();
    }
}
