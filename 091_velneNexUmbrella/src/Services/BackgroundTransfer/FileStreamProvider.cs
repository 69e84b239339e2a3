/*
 * Supplies streams over a storage file for transfers. GetStream opens the file for reading or
 * read-write depending on the requested mode, and Delete removes it; each runs as an async value
 * on the given scheduler. A random Id is created in every constructor path and exposed to derived
 * classes, which can also reset the content type and temp-file flag.
 */
using System;
using System.IO;
using System.Reactive;
using velneNex.Umbrella.Services.Contract.BackgroundTransfer;
using velneNex.Umbrella.Extensions;
using Windows.Storage;

namespace velneNex.Umbrella.Services.BackgroundTransfer
{
    public class FileStreamProvider : IStreamProvider
    {
        internal FileStreamProvider()
        {
            // Every public constructor chains here, so each instance gets a fresh Id.
            Id = Guid.NewGuid();
        }

        /// <summary>
        /// Shortcut that keeps the default octet-stream content type while setting only the
        /// temp-file flag.
        /// </summary>
        public FileStreamProvider(IStorageFile file, bool isTempFile = false)
            : this(file, "application/octet-stream", isTempFile)
        {
        }

        public FileStreamProvider(IStorageFile file, string contentType = "application/octet-stream", bool isTempFile = false)
            : this()
        {
            File = file;
            ContentType = contentType;
            IsTempFile = isTempFile;
        }

        public IStorageFile File { get; private set; }

        /// <summary>
        /// Settable by derived types; the multipart provider uses it as its boundary string.
        /// </summary>
        protected internal Guid Id { get; set; }

        public string ContentType { get; protected internal set; }

        public bool IsTempFile { get; protected internal set; }

        public virtual IAsyncValue<Stream> GetStream(StreamMode mode, System.Reactive.Concurrency.IScheduler scheduler)
        {
            return AsyncValue.FromTask(async() =>
                                       {
                                           Stream stream;
                                           switch (mode)
                                           {
                                               case StreamMode.Read:
                                                   {
                                                       var randomAccessStream = await File.OpenAsync(FileAccessMode.Read);
                                                       // AsStream adapts the Windows Runtime random-access
                                                       // stream to a .NET Stream.
                                                       stream = randomAccessStream.AsStream();
                                                       break;
                                                   }

                                               // Undefined shares the Write branch, so both open
                                               // the file read-write.
                                               case StreamMode.Undefined:
                                               case StreamMode.Write:
                                                   {
                                                       var randomAccessStream = await File.OpenAsync(FileAccessMode.ReadWrite);
                                                       stream = randomAccessStream.AsStream();
                                                       break;
                                                   }

                                               default:
                                                   // Thrown inside the async lambda, so it faults the
                                                   // returned task instead of escaping GetStream
                                                   // directly.
                                                   throw new ArgumentOutOfRangeException("mode", "Unknown mode {0}".InvariantCultureFormat(mode));
                                           }

                                           return stream;
                                       },
                                       scheduler);
        }

        public virtual IAsyncValue<Unit> Delete(System.Reactive.Concurrency.IScheduler scheduler)
        {
            return AsyncValue.FromTask(async() =>
                                       {
                                           // Only the file is deleted; IsTempFile is not consulted
                                           // here.
                                           await File.DeleteAsync();
                                       },
                                       scheduler);
        }
    }
}
