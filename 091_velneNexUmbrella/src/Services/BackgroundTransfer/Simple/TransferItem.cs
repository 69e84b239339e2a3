/*
 * Stores one transfer's metadata as a small binary record in isolated storage. It also manages the
 * matching content file, whose path is the record path without its extension. Save deletes any old
 * record and then writes a marker byte, Uri, ContentLength, Scope, State and Id. Load reads those
 * fields back in the same order. Delete removes both the record and the content file, logging
 * rather than throwing when a deletion fails.
 */
using System;
using System.IO.IsolatedStorage;
using velneNex.Umbrella.Extensions;
using velneNex.Umbrella.Logging;
using velneNex.Umbrella.Services.Contract.BackgroundTransfer;

namespace velneNex.Umbrella.Services.BackgroundTransfer.Simple
{
    using System.IO;

    using velneNex.Umbrella.Services.Contract.Persistence;

    public class TransferItem
    {
        private string _fileName;
              
        public TransferItem(string fileName, string uri, string scope, string id)
        {
            _fileName = fileName;
            Uri = uri;
            Scope = scope;
            Id = id;
        }

        /// <summary>
        /// Used to read an existing record: Uri, Scope and Id stay null until Load runs.
        /// </summary>
        public TransferItem(string fileName)
        {
            _fileName = fileName;
        }

        public string Uri { get; private set; }
        public long ContentLength { get; set; }
        public string Scope { get; private set; }
        public string Id { get; private set; }
        public TransferState State { get; set; }

        /// <summary>
        /// Strips only the last extension. For example, "queue/abc.meta" gives "queue/abc", and
        /// "queue/abc.tmp.meta" gives "queue/abc.tmp".
        /// </summary>
        public string DataFile => Path.Combine(Path.GetDirectoryName(_fileName),  Path.GetFileNameWithoutExtension(_fileName));

        public void Load(IIsolatedStorageService service)
        {
            // OpenOrCreate creates an empty file when none exists. In that case the first ReadByte
            // hits end of stream and throws EndOfStreamException.
            using (var file = service.OpenFile(_fileName, FileMode.OpenOrCreate))
            {
                using (var reader = new BinaryReader(file))
                {
                    // This is the marker byte that Save writes as 1. It is read and discarded
                    // without being checked.
                    reader.ReadByte();
                    Uri = reader.ReadString();
                    ContentLength = reader.ReadInt64();
                    Scope = reader.ReadString();
                    // Save writes State as a four-byte int, and Load reads the same four bytes
                    // back as an unsigned value before casting.
                    State = (TransferState)reader.ReadUInt32();
                    Id = reader.ReadString();
                }
            }
        }

        public void Save(IIsolatedStorageService service)
        {
            // The old record is deleted first because OpenOrCreate does not truncate, so a shorter
            // new record would otherwise leave the old record's trailing bytes. If the delete
            // fails, it is logged and the write goes ahead over the existing file.
            if (service.FileExists(_fileName))
            {
                try
                {
                    service.DeleteFile(_fileName);
                }
                catch (Exception)
                {
                    this.Log().ErrorFormat("Failed to delete [{0}]", _fileName);
                }
            }
            using (var file = service.OpenFile(_fileName, FileMode.OpenOrCreate))
            {
                using (var writer = new BinaryWriter(file))
                {
                    writer.Write((byte)1);
                    // BinaryWriter length-prefixes each string and throws ArgumentNullException on
                    // null, so Uri, Scope and Id must all be set before Save.
                    writer.Write(Uri);
                    writer.Write(ContentLength);                    
                    writer.Write(Scope);
                    writer.Write((int)State);
                    writer.Write(Id);
                }
            }
        }

        public void Delete(IIsolatedStorageService service)
        {
            if (service.FileExists(_fileName))
            {
                try
                {
                    service.DeleteFile(_fileName);
                }
                catch (Exception)
                {
                    this.Log().ErrorFormat("Failed to delete [{0}]", _fileName);
                }
            }
            // The content file is removed even when deleting the record failed, since that failure
            // is only logged.
            DeleteContent(service);
        }

        internal void DeleteContent(IIsolatedStorageService service)
        {
            if (service.FileExists(DataFile))
            {
                try
                {
                    service.DeleteFile(DataFile);
                }
                catch (Exception)
                {
                    this.Log().ErrorFormat("Failed to delete [{0}]", DataFile);
                }
            }
        }
    }
}
