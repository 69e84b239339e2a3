using System;
using System.Collections.Generic;
using System.Data.Linq.Mapping;
using System.IO;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Text.Json;
using Microsoft.Phone.BackgroundTransfer;
using velneNex.Umbrella.Services.Contract.BackgroundTransfer;

namespace velneNex.Umbrella.Services.BackgroundTransfer
{
	/// <summary>
	/// One queued transfer, as the service keeps it in its local database. Its body to upload is
	/// copied into the phone's transfer folder when it is enqueued; a download lands there too.
	/// </summary>
	[Table]
	public class BackgroundTransferItem : IBackgroundTransferItem
	{
		private const string TransfersFolder = "shared/transfers";

		public enum ItemState
		{
			New,
			Enqueued,
			Completed,
			Canceled,
			Error
		}

		public BackgroundTransferItem()
		{
			Headers = new Dictionary<string, string>();
			ExtraData = new Dictionary<string, string>();
			State = ItemState.New;
		}

		internal BackgroundTransferItem(BackgroundTransferService service, string scope, string uri)
			: this()
		{
			Service = service;
			Id = Guid.NewGuid().ToString();
			Scope = scope;
			Uri = uri;
		}

		internal BackgroundTransferService Service { get; set; }

		[Column(IsPrimaryKey = true)]
		public string Id { get; set; }

		[Column]
		public string Scope { get; set; }

		[Column]
		public string Uri { get; set; }

		[Column]
		public string Method { get; set; }

		[Column]
		public DateTime? EnqueuedDate { get; set; }

		[Column]
		public DateTime? LastUpdateDate { get; set; }

		[Column]
		public string RequestId { get; set; }

		[Column]
		public string StateString { get; set; }

		[Column]
		public TransferPreference TransferPreference { get; set; }

		[Column]
		public string UploadFileName { get; set; }

		[Column]
		public string DownloadFileName { get; set; }

		[Column]
		public string ContentType { get; set; }

		[Column]
		public string HeadersString
		{
			get { return JsonSerializer.Serialize(Headers); }
			set { Headers = JsonSerializer.Deserialize<Dictionary<string, string>>(value ?? "{}"); }
		}

		[Column]
		public string ExtraDataString
		{
			get { return JsonSerializer.Serialize(ExtraData); }
			set { ExtraData = JsonSerializer.Deserialize<Dictionary<string, string>>(value ?? "{}"); }
		}

		public ItemState State
		{
			get { return (ItemState)Enum.Parse(typeof(ItemState), StateString); }
			set { StateString = value.ToString(); }
		}

		public IDictionary<string, string> Headers { get; private set; }

		public IDictionary<string, string> ExtraData { get; private set; }

		public IStreamProvider UploadContent { get; set; }

		public IStreamProvider DownloadContent { get; set; }

		public IAsyncValue<IObservable<BackgroundTransferState>> Enqueue(IScheduler scheduler)
		{
			return Service.Enqueue(this, scheduler);
		}

		public IAsyncValue<Unit> Cancel(IScheduler scheduler)
		{
			return AsyncValue.DeferredStart(() => Service.Cancel(this), scheduler);
		}

		public IAsyncValue<Unit> Remove(IScheduler scheduler)
		{
			return AsyncValue.DeferredStart(() => Service.Remove(this), scheduler);
		}

		public void MoveDownloadedFile(string destinationFilename)
		{
			Service.MoveDownloadedFile(DownloadFileName, destinationFilename);
		}

		/// <summary>
		/// Copies the body to upload into the phone's transfer folder, where the phone reads it
		/// from; an item with nothing to upload has nothing to copy.
		/// </summary>
		internal IAsyncValue<Unit> CopyUploadFileToTemp(IScheduler scheduler)
		{
			if (UploadContent == null)
			{
				return AsyncValue.Return(Unit.Default, scheduler);
			}

			return UploadContent.GetStream(StreamMode.Read, scheduler)
				.Select(content =>
				{
					using (content)
					{
						Service.StorageService.CreateDirectory(TransfersFolder);
						UploadFileName = TransfersFolder + "/" + Id + ".upload";
						ContentType = UploadContent.ContentType;
						using (var file = Service.StorageService.OpenFile(UploadFileName, FileMode.Create, FileAccess.Write))
						{
							content.CopyTo(file);
						}
					}
					return Unit.Default;
				})
				.AsAsyncValue();
		}

		/// <summary>
		/// The phone's request for this item; its id is kept on the item.
		/// </summary>
		internal BackgroundTransferRequest ToTransferRequest()
		{
			Service.StorageService.CreateDirectory(TransfersFolder);
			DownloadFileName = TransfersFolder + "/" + Id + ".download";
			var request = new BackgroundTransferRequest(new Uri(Uri, UriKind.Absolute), new Uri(DownloadFileName, UriKind.Relative))
			{
				Method = Method ?? (UploadFileName == null ? "GET" : "POST"),
				Tag = Id,
				TransferPreferences = ToTransferPreferences(TransferPreference)
			};
			if (UploadFileName != null)
			{
				request.UploadLocation = new Uri(UploadFileName, UriKind.Relative);
			}
			foreach (var header in Headers)
			{
				request.Headers[header.Key] = header.Value;
			}
			if (ContentType != null && !Headers.ContainsKey("Content-Type"))
			{
				request.Headers["Content-Type"] = ContentType;
			}
			RequestId = request.RequestId;
			return request;
		}

		internal void DeleteTempFiles()
		{
			foreach (var file in new[] { UploadFileName, DownloadFileName })
			{
				if (file != null && Service.StorageService.FileExists(file))
				{
					Service.StorageService.DeleteFile(file);
				}
			}
		}

		private static TransferPreferences ToTransferPreferences(TransferPreference preference)
		{
			switch (preference)
			{
				case TransferPreference.AllowBattery: return TransferPreferences.AllowBattery;
				case TransferPreference.AllowCellular: return TransferPreferences.AllowCellular;
				case TransferPreference.None: return TransferPreferences.None;
				default: return TransferPreferences.AllowCellularAndBattery;
			}
		}

		/// <summary>
		/// Items are the same transfer when their ids are.
		/// </summary>
		public override bool Equals(object obj)
		{
			var other = obj as BackgroundTransferItem;
			return other != null && other.Id == Id;
		}

		public override int GetHashCode()
		{
			return Id == null ? 0 : Id.GetHashCode();
		}
	}
}
