using System;
using Microsoft.Phone.Shell;
using System.Windows.Navigation;

namespace Nokia.CreativeStudio.Model
{
    /// <summary>
    /// Represents a class that uses the UriMapperBase class to
    /// mapping incoming URLs to a different form.
    /// </summary>
    public class CustomUriMapper : UriMapperBase
    {
        /// <summary>
        /// Method that takes an originating Uri and maps it to a new form.
        /// </summary>
        /// <param name="uri">The original, external-facing Uri.
        /// For more information on how URI mapping works in Windows Phone,
        /// see External URI Mapping for Windows Phone (http://go.microsoft.com/fwlink/?LinkID=228574).
        /// </param>
        /// <returns>The Uri to be internally mapped within the app.</returns>
        public override Uri MapUri(Uri uri)
        {
            // Retrieve original url string
            string uriString = uri.ToString();

            // Check if it contains a '?'
            bool hasQueryString = uriString.Contains("?");

            // If it doesn't, return the original uri
            if (!hasQueryString)
            {
                // Links without a query string, such as normal in-app navigation, pass through
                // unchanged.
                return uri;
            }

            // If it has, return the modified uri
            return ParseQueryStringToCsUri(GetQueryString(uriString));
        }

        private static string GetQueryString(string uriString)
        {
            // Retrieve and split url
            var splitUri = uriString.Split('?');

            // Retrieve query string from url[1]
            var queryString = splitUri[1];

            return queryString;
        }

        private Uri ParseQueryStringToCsUri(string queryString)
        {
            string fileRetrievalType;
            string fileId;
            string launchType;

            // From where the user has launched the application
            var actionIdentifier = GetActionIdentifier(queryString);
            // The cases match the exact strings returned by GetActionIdentifier, so a new launch
            // type needs an entry in both places.
            switch (actionIdentifier)
            {
                    // Lumia queryString are as follows:
                    // token=<unique identifier>
                case "token=":
                    fileRetrievalType = "FileId";
                    launchType = "EditMode"; 
                    fileId = ParseQueryStringForLumiaAppEditMode(queryString);
                    break;

                    // Photos (or panorama) queryString are as follows:
                    // Action=EditPhotoContent&FileId=<file number>  OR
                    // Action=EditPhotoContent&FileName=<url encoded path of the file name>
                case "Action=EditPhotoContent":
                    // The retrieval type and launch type depend on whether FileId or FileName
                    // follows, so the helper sets them through out parameters.
                    fileId = ParseQueryStringForPhotosOrPanoramaAppEditMode(queryString, out fileRetrievalType, out launchType);
                    break;

                    // RichMediaSlideshow queryString is as follows:
                    // Action=RichMediaEdit&token=<unique identifier>
                case "Action=RichMediaEdit":
                    fileRetrievalType = "FileId";
                    launchType = "EditMode";
                    fileId = ParseQueryStringForLumiaAppRichEditMode(queryString);
                    break;

                // Never reached today, because GetActionIdentifier already throws for unknown
                // prefixes.
                default:
                    // We shouldn't get here
                    throw new ArgumentException("Invalid action identifier");
            }

            return new Uri(CreateCsUriString(fileRetrievalType, fileId, launchType), UriKind.Relative);
        }

        private static string GetActionIdentifier(string queryString)
        {
            // Photos (or panorama) queryString are as follows:
            // Action=EditPhotoContent&FileId=<file number>  OR
            // Action=EditPhotoContent&FileName=<url encoded path of the file name>
            if (queryString.StartsWith("Action=EditPhotoContent"))
            {
                return "Action=EditPhotoContent";
            }

            // Lumia queryString are as follows:
            // token=<unique identifier>
            if (queryString.StartsWith("token="))
            {
                return "token=";
            }

            // RichMediaSlideshowTask queryString is as follows:
            // Action=RichMediaEdit&token=<unique identifier>
            if (queryString.StartsWith("Action=RichMediaEdit"))
            {
                return "Action=RichMediaEdit";
            }

            throw new ArgumentException("Invalid queryString", "queryString");
        }

        private string ParseQueryStringForLumiaAppRichEditMode(string queryString)
        {
            // The token is the second '&' argument, for example "Action=RichMediaEdit&token=abc"
            // gives "abc".
            return ParseQueryStringForLumiaAppEditMode(GetFileStringPart(queryString));
        }

        private static string ParseQueryStringForLumiaAppEditMode(string queryString)
        {
            // Retrieve token
            return RemovePrefix(queryString, "token=");
        }

        private static string ParseQueryStringForPhotosOrPanoramaAppEditMode(string queryString, out string fileRetrievalType, out string launchType)
        {
            // Retrieve the launching string
            string fileString = GetFileStringPart(queryString);

            // Start the argument parsing
            if (fileString.StartsWith("FileId="))
            {
                fileRetrievalType = "FileId";
                launchType = "PhotoLib";

                // FileId
                return RemovePrefix(fileString, "FileId=");
            }

            if (fileString.StartsWith("FileName="))
            {
                fileRetrievalType = "FilePath";
                launchType = "EditMode";

                // Decode the File name
                var value = RemovePrefix(fileString, "FileName=");
                // The FileName value arrives URL-encoded, for example "C%3A%5Cimg.jpg" becomes
                // "C:\img.jpg". FileId values are used as they are.
                var filename = Uri.UnescapeDataString(value);
                return filename;
            }

            throw new ArgumentException("Invalid query string", "queryString");
        }

        private static string RemovePrefix(string value, string prefix)
        {
            // If the prefix is absent, the value is returned unchanged and nothing is thrown.
            return value.StartsWith(prefix) ? value.Substring(prefix.Length) : value;
        }

        private static string GetFileStringPart(string queryString)
        {
            var queryStringArguments = queryString.Split('&');
            // Only the second argument is read, so a query with a single argument throws
            // IndexOutOfRangeException.
            var fileString = queryStringArguments[1];
            return fileString;
        }

        private static string CreateCsUriString(string fileRetrievalType, string fileId, string launchType)
        {
            // Create return Uri
            return string.Format("/Views/ImageEditorPage.xaml?{0}={1}&{2}={3}",
                                 fileRetrievalType, fileId,
                                 "Type", launchType);
        }
    }
}
