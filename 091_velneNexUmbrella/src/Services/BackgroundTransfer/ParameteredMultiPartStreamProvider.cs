/*
 * Builds a multipart/form-data request body from a set of text parameters plus one file. The file
 * is opened through the base provider, and its stream is combined, in order, with generated parts:
 * each parameter part, the file part header, the file bytes, a closing CRLF and the final
 * boundary. The instance Id doubles as the boundary, so ContentType and every part written for one
 * instance share it.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Concurrency;
using System.Text;
using velneNex.Umbrella.Extensions;
using velneNex.Umbrella.Services.BackgroundTransfer.Utils;
using velneNex.Umbrella.Services.Contract.BackgroundTransfer;
using Windows.Storage;

namespace velneNex.Umbrella.Services.BackgroundTransfer
{
    public class ParameteredMultiPartStreamProvider : FileStreamProvider, IStreamProvider
    {
        private const string _requestContentTypePattern = "multipart/form-data; boundary={0}";
        private const string _parameterItemPattern = "--{0}\r\nContent-Disposition: form-data; name=\"{1}\"\r\n\r\n{2}\r\n";
        private const string _contentHeaderPattern = "--{0}\r\nContent-Disposition: form-data; name=\"{1}\"; filename=\"{2}\"\r\nContent-Type: {3}\r\n\r\n";
        private const string _contentfooterPattern = "\r\n";
        private const string _requestCompletePattern = "--{0}--\r\n";

        /// <summary>
        /// Leaves File, FileParamName and FileContentType unset; Parameters starts empty.
        /// </summary>
        public ParameteredMultiPartStreamProvider()
        {
            Parameters = new Dictionary<string, string>();
        }

        public ParameteredMultiPartStreamProvider(IDictionary<string, string> parameters, IStorageFile path, string fileParamName, string fileContentType = "application/octet-stream",
            bool isTempFile = false)
            : base(path, null, isTempFile)
        {
            Parameters = parameters;
            FileParamName = fileParamName;
            FileContentType = fileContentType;
            // Replaces the null content type given to the base; for example, with Id g the value
            // is multipart/form-data; boundary=g.
            ContentType = _requestContentTypePattern.InvariantCultureFormat(Id);
        }

        public IDictionary<string, string> Parameters { get; set; }

        public string FileParamName { get; set; }

        public string FileContentType { get; set; }

        public override IAsyncValue<Stream> GetStream(StreamMode mode, IScheduler scheduler)
        {
            if (mode != StreamMode.Read)
            {
                // Thrown synchronously, before any file is opened, for every mode other than Read.
                throw new System.NotSupportedException("This stream can only be read");
            }

            return base.GetStream(mode, scheduler)
                       .Select(contentStream => StreamUtils.ToStream(GetParametersStream(), GetContentHeaderStream(), contentStream, GetContentFooterStream(), GetRequestCompleteStream()))
                       .AsAsyncValue();
        }

        private Stream GetParametersStream()
        {
            // For Parameters {"a": "1"} this yields --g, a Content-Disposition line naming a, a
            // blank line, then 1, each ending in CRLF; an empty dictionary yields an empty stream.
            var contents = string.Join(string.Empty,
                                       Parameters.Select(kvp => _parameterItemPattern.InvariantCultureFormat(Id, kvp.Key, kvp.Value)));

            return new MemoryStream(Encoding.UTF8.GetBytes(contents));
        }

        private Stream GetContentHeaderStream()
        {
            return new MemoryStream(Encoding.UTF8.GetBytes(_contentHeaderPattern.InvariantCultureFormat(Id, FileParamName, File.Name, FileContentType)));
        }

        private Stream GetContentFooterStream()
        {
            return new MemoryStream(Encoding.UTF8.GetBytes(_contentfooterPattern));
        }

        private Stream GetRequestCompleteStream()
        {
            // The closing boundary adds two trailing dashes after the Id.
            return new MemoryStream(Encoding.UTF8.GetBytes(_requestCompletePattern.InvariantCultureFormat(Id)));
        }
    }
}
