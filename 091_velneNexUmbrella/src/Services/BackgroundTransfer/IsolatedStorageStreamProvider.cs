/*
 * Opens a named file in isolated storage as a transfer stream, choosing the file mode and access
 * from the requested StreamMode. The open call is wrapped in AsyncValue.DeferredStart on the given
 * scheduler. The content type is not used when opening and is only carried alongside the stream
 * for callers.
 */
using System;
using System.IO;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using velneNex.Umbrella.Services.Contract.BackgroundTransfer;
using velneNex.Umbrella.Services.Contract.Persistence;
using velneNex.Umbrella.Extensions;

namespace velneNex.Umbrella.Services.BackgroundTransfer
{
    public class IsolatedStorageStreamProvider : IStreamProvider
    {
        private readonly IIsolatedStorageService _storageService;
        /// <summary>
        /// The same name is used for every stream this provider opens.
        /// </summary>
        private readonly string _fileName;

        public IsolatedStorageStreamProvider(IIsolatedStorageService storageService, string fileName)
        {
            _storageService = storageService;
            _fileName = fileName;
        }

        public IsolatedStorageStreamProvider(IIsolatedStorageService storageService, string contentType, string fileName)
            : this(storageService, fileName)
        {
            // The two-argument constructor leaves ContentType null.
            ContentType = contentType;
        }

        public string ContentType { get; set; }

        public IAsyncValue<Stream> GetStream(StreamMode mode, IScheduler scheduler)
        {
            return AsyncValue.DeferredStart(() =>
                                            {
                                                switch (mode)
                                                {
                                                    case StreamMode.Read:
                                                        // Read requires the file to exist, since
                                                        // FileMode.Open does not create it.
                                                        return _storageService.OpenFile(_fileName, FileMode.Open, FileAccess.Read);

                                                    case StreamMode.Write:
                                                        // Write and Undefined both use OpenOrCreate, so a
                                                        // missing file is created; they differ only in
                                                        // access, write-only versus read-write.
                                                        return _storageService.OpenFile(_fileName, FileMode.OpenOrCreate, FileAccess.Write);

                                                    case StreamMode.Undefined:
                                                        return _storageService.OpenFile(_fileName, FileMode.OpenOrCreate, FileAccess.ReadWrite);

                                                    default:
                                                        // Any value outside the three known modes ends here.
                                                        throw new ArgumentOutOfRangeException("mode", "Unknown mode {0}".InvariantCultureFormat(mode));
                                                }
                                            },
                                            scheduler);
        }
    }
}
