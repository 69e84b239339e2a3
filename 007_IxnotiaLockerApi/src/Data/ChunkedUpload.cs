/*
 * Sends one chunk of a resumable upload per execution. DecorateRequest builds a Content-Range
 * header from CompletedBytes, ChunkBytes and TotalBytes, SendData streams that many bytes through
 * the ChunkReader, and ParseResult advances CompletedBytes on a 204. After the base execution,
 * ExecuteInternal recovers in two ways: from a bad-range error by asking the server for its byte
 * count and retrying once through a new instance, and from upload-token errors by fetching a fresh
 * token and reconciling with the server's count. Retry instances get the log callback but not the
 * progress callback, so only the outer instance reports progress.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Ixnotia.Locker.Api.Errors;
using Ixnotia.Locker.Interfaces;
using Ixnotia.Locker.InvalidatableItems;
using Ixnotia.Locker.Models;

namespace Ixnotia.Locker.Api.Data
{
	public class ChunkedUpload : Upload
	{
		/// <summary>
		/// bytesSent is the size of the chunk just accepted (0 for a pure correction), and
		/// bytesTransferredTotal is the running total after it.
		/// </summary>
		public delegate void ProgressDelegate(uint bytesSent, ulong bytesTransferredTotal);

		private ProgressDelegate _progressDelegate;

		public string UploadId { get; private set; }
		public string MimeType { get; set; }
		public DateTime? CreatedDate { get; set; }
		public DateTime? ModifiedDate { get; set; }
		/// <summary>
		/// TotalBytes is the whole length, CompletedBytes is the offset where the next chunk
		/// starts, BytesSent is what the last SendData wrote, and ChunkBytes is the per-request
		/// cap.
		/// </summary>
		public ulong TotalBytes { get; private set; }
		public ulong CompletedBytes { get; private set; }
		public uint BytesSent { get; private set; }
		public uint ChunkBytes { get; private set; }

		/// <summary>
		/// startAtByte seeds CompletedBytes, so a resume or retry begins mid-stream. An empty
		/// uploadId is rejected because it forms the operation path.
		/// </summary>
		public ChunkedUpload(string uploadToken, string uploadId, ChunkReader chunkReader, ulong length, ulong startAtByte, uint chunkBytes, ISession session = null)
			: base(uploadToken, chunkReader, session)
		{
			if (string.IsNullOrEmpty(uploadId))
				throw new ArgumentException("must be populated", "uploadId");

			UploadId = uploadId;
			TotalBytes = length;
			CompletedBytes = startAtByte;
			ChunkBytes = chunkBytes;

			DisableWriteStreamBuffering = true;
		}

		protected override string OperationPath
		{
			get { return "data/1_0_0/upload_partial/" + UploadId; }
		}
		
		/// <summary>
		/// Set only on instances created by a recovery path. Such an instance skips the bad-range
		/// recovery, which limits that recursion to one level.
		/// </summary>
		private bool IsNextTry { get; set; }

		protected override async Task ExecuteInternal(bool retainStreams = false)
		{
			await base.ExecuteInternal(retainStreams);

			if (Error != null)
			{
				// Forced false here so that only a recovery branch below can turn the result back
				// into success.
				Succeeded = false;

				// Codes that do not parse map to Unkown, which matches no case and leaves the
				// failure standing.
				PartialUploadErrorCodes errorCode =
					ApiErrorCodes.TryParse(Error.Code, PartialUploadErrorCodes.Unkown);

				switch (errorCode)
				{
					case PartialUploadErrorCodes.BadRange:
						// 3/12/17 With the recent update of the BadRange error message to include correct bytes count
						// the bytes count is in sync but there are still inconsistencies if some requests are being processed
						// when the app is assigned the next chunk to send and this results in a BadRange error. 
						if (IsNextTry == true)
							break;

						// The retry instance is disposed in the finally block whether the status
						// check succeeds, fails or throws.
						ChunkedUpload logic = null;
						try
						{
							GetQueryPartialUploadStatus statusCheck = new GetQueryPartialUploadStatus(UploadToken, UploadId, Session);
							await statusCheck.Execute(ExecutionCancellationToken, false);

							if (statusCheck.Succeeded == true)
							{
								// The server's count replaces the local one. For example, if the
								// local count is 4096 and the server holds 8192, the retry starts
								// at 8192.
								CompletedBytes = statusCheck.Result.Bytes;

								TransferLog(string.Format("ChunkedUpload GetQueryPartialUploadStatus UploadId {0} CompletedBytes {1}", UploadId, CompletedBytes));

								// Reports the corrected total with 0 bytes sent, so no chunk is
								// counted twice.
								ReportProgress(0, CompletedBytes);

								logic = new ChunkedUpload(UploadToken, UploadId, ChunkReader, TotalBytes, CompletedBytes, ChunkBytes, this.Session);
								logic.IsNextTry = true;
								logic.LogMessageDelegate = LogMessageDelegate;

								await logic.Execute(ExecutionCancellationToken, retainStreams);
							}
							else   // 1/10/17 seeing some issues with statusCheck failing on BadRange so just send next chunk which will subsequently fail if not right.
							{
								TransferLog(string.Format("ChunkedUpload GetQueryPartialUploadStatus FAILED Sending Next Chunk UploadId {0} CompletedBytes + ChunkBytes {1}", UploadId, CompletedBytes + ChunkBytes));

								// With no server count, this assumes the chunk landed and skips
								// ahead one ChunkBytes. If that is wrong, the retry fails with no
								// further recovery because IsNextTry is set.
								logic = new ChunkedUpload(UploadToken, UploadId, ChunkReader, TotalBytes, CompletedBytes + ChunkBytes, ChunkBytes, this.Session);
								logic.IsNextTry = true;
								logic.LogMessageDelegate = LogMessageDelegate;

								await logic.Execute(ExecutionCancellationToken, retainStreams);
							}

							// Counters are copied back only on success; after a failed retry this
							// instance keeps its own values and its original Error.
							if (logic.Succeeded == true)
							{
								CompletedBytes = logic.CompletedBytes;
								BytesSent = logic.BytesSent;
							}

							Succeeded = logic.Succeeded == true;
						}
						finally
						{
							if (logic != null)
								logic.Dispose();
						}
						break;

					case PartialUploadErrorCodes.UploadTokenExpired:
					case PartialUploadErrorCodes.UploadTokenAlreadyUsed:
					case PartialUploadErrorCodes.UploadTokenMissing:
						{
							GetUploadToken getUploadToken = null;
							try
							{
								getUploadToken = new GetUploadToken(Session);

								await getUploadToken.Execute(ExecutionCancellationToken, false);

								if (getUploadToken.Succeeded == true)
								{
									// The new token is stored on this instance so the status query
									// and any resend both use it.
									UploadToken = getUploadToken.Result.Token;
									
									TransferLog(string.Format("ChunkedUpload UploadToken Error {0} GetUploadToken UploadId {1}", Error, UploadId));

									GetQueryPartialUploadStatus statusCheckNextChunk = null;
									try
									{
										statusCheckNextChunk = new GetQueryPartialUploadStatus(UploadToken, UploadId, Session);
										await statusCheckNextChunk.Execute(ExecutionCancellationToken, false);

										if (statusCheckNextChunk.Succeeded == true)
										{
											// There are three outcomes. If the server is still at
											// CompletedBytes, the chunk never landed and is
											// resent. If it is at CompletedBytes + BytesSent, the
											// chunk landed despite the token error. Otherwise the
											// server's count is adopted.
											if (statusCheckNextChunk.Result.Bytes == CompletedBytes)
											{
												using (ChunkedUpload sendNextChunk = new ChunkedUpload(UploadToken, UploadId, ChunkReader, TotalBytes, CompletedBytes, ChunkBytes, Session))
												{
													sendNextChunk.IsNextTry = true;
													sendNextChunk.LogMessageDelegate = LogMessageDelegate;

													await sendNextChunk.Execute(ExecutionCancellationToken, retainStreams);

													// The resend's error is copied up so the caller sees
													// why it failed; Succeeded stays false.
													if (sendNextChunk.Succeeded == false && sendNextChunk.Error != null)  // security, task completed but application error
													{
														Error = sendNextChunk.Error;
													}
													else if (sendNextChunk.Succeeded == true)
													{
														BytesSent = sendNextChunk.BytesSent;
														CompletedBytes = sendNextChunk.CompletedBytes;
														
														Succeeded = true;

														TransferLog(string.Format("ChunkedUpload UploadToken Error {0} GetQueryPartialUploadStatus Next Chunk Accepted UploadId {1} CompletedBytes {2} BytesSent {3}", Error, UploadId, CompletedBytes, BytesSent));
													}
												}
											}
											else if (statusCheckNextChunk.Result.Bytes == (CompletedBytes + BytesSent))
											{
												// The chunk was accepted, so the count is advanced
												// exactly as a 204 would advance it.
												IncrementCompletedBytesAndSucceed();

												TransferLog(string.Format("ChunkedUpload UploadToken Error {0} GetQueryPartialUploadStatus Showed Bytes Accepted UploadId {1} CompletedBytes {2} BytesSent {3}", Error, UploadId, CompletedBytes, BytesSent));
											}
											else
											{
												// BytesSent becomes the amount the local count
												// overshot, or 0 if the server is ahead. For
												// example, local 10000 and server 6000 give
												// BytesSent 4000 and CompletedBytes 6000, and the
												// caller continues from 6000.
												BytesSent = (uint)(CompletedBytes > statusCheckNextChunk.Result.Bytes ? CompletedBytes - statusCheckNextChunk.Result.Bytes : 0);
												CompletedBytes = statusCheckNextChunk.Result.Bytes;

												Succeeded = true;

												TransferLog(string.Format("ChunkedUpload UploadToken Error {0} GetQueryPartialUploadStatus UploadId {1} CompletedBytes {2} BytesSent {3}", Error, UploadId, CompletedBytes, BytesSent));
											}
										}
									}
									finally
									{
										if (statusCheckNextChunk != null)
											statusCheckNextChunk.Dispose();
									}
								}
							}
							finally
							{
								if (getUploadToken != null)
									getUploadToken.Dispose();
							}
							break;
						}
				}
			}

			// Success from any path reports progress and clears the Error left by the failed first
			// attempt.
			if (Succeeded == true)
            {
                ReportProgress(BytesSent, CompletedBytes);

				Error = null;
			}
		}

		/// <summary>
		/// Stores the progress callback before running, so ReportProgress calls during this
		/// execution reach it. retainStreams is always false here.
		/// </summary>
		public async Task Execute(CancellationToken token, ProgressDelegate progressDelegate)
		{
			_progressDelegate = progressDelegate;
			await Execute(token, false);
		}

		public LogMessageDelegate LogMessageDelegate { get; set; }

		private void TransferLog(string message)
		{
			if (LogMessageDelegate != null)
			{
				LogMessageDelegate(message);
			}
		}
		
		protected override void Dispose(bool disposing)
		{
			// Clearing the callbacks drops this instance's references to the caller's handlers.
			LogMessageDelegate = null;
			_progressDelegate = null; 
			base.Dispose(disposing);
		}
		
		private void ReportProgress(uint bytesSent, ulong completedBytes)
		{
			if (_progressDelegate == null)
				return;

			_progressDelegate(bytesSent, completedBytes);
		}

		protected override HttpWebRequest CreateRequest()
		{
			var request = base.CreateRequest();

			request.CookieContainer = null;  // 2 minute performance hit on Windows.  Really doesn't need cookies so remove them!

			return request;
		}

		public string ContentRange { get; private set; }
		
		protected override void DecorateRequest()
		{
			base.DecorateRequest();

			Request.ContentType = MimeType;

			if (CreatedDate != null)
				Request.Headers["X-Created-Date"] = GetRFC2822Timestamp(CreatedDate.Value);
			if (ModifiedDate != null)
				Request.Headers["X-Modified-Date"] = GetRFC2822Timestamp(ModifiedDate.Value);

			// The range is inclusive. With CompletedBytes 0, ChunkBytes 1048576 and TotalBytes
			// 3000000, the header is "bytes 0-1048575/3000000". The last chunk, starting at
			// 2097152, sends 902848 bytes, giving "bytes 2097152-2999999/3000000".
			ulong b1 = CompletedBytes;
			uint bytesToSend = GetNextChunkBytes();
			ulong b2 = CompletedBytes + bytesToSend - 1;

			Request.Headers["Content-Range"] = string.Format("bytes {0}-{1}/{2}", b1, b2, TotalBytes);

			// The content length must equal the byte count in the range header.
			Session.HttpRequestDecorator.SetContentLength(Request, bytesToSend);
			Session.HttpRequestDecorator.SetUserAgent(Request);
		}
		
		/// <summary>
		/// Called from both DecorateRequest and SendData; CompletedBytes does not change between
		/// those calls, so both get the same size. The cast cannot truncate because the result
		/// never exceeds ChunkBytes.
		/// </summary>
		private uint GetNextChunkBytes()
		{
			ulong remainingBytes = TotalBytes - CompletedBytes;
			uint nextChunkBytes = (uint)Math.Min(ChunkBytes, remainingBytes);

			return nextChunkBytes;
		}
		
		protected override async Task SendData()
		{
			uint nextChunkBytes = GetNextChunkBytes();

			try
			{
				using (Stream requestStream = await Request.GetRequestStreamAsync())
				{
					Func<Task<uint>> sendNextChunkFunc = async () =>
					{
						// The reader writes nextChunkBytes bytes starting at offset CompletedBytes
						// into the request stream and returns the count written, which becomes
						// BytesSent.
						uint bits = await ChunkReader(CompletedBytes, nextChunkBytes, requestStream, ExecutionCancellationToken);
						return bits;
					};

					BytesSent = await SendRequestWithTimeout(sendNextChunkFunc);
				}
			}
			catch (Exception x)
			{
				// The exception is kept in ExecuteRequestException instead of thrown;
				// ProcessErrorResponse later checks its message for the NotFound case.
				ExecuteRequestException = x;
				/* swallow */
			}
		}

		protected override Task ParseResult(string text, HttpStatusCode statusCode)
		{
			// Only 204 counts as acceptance. Every other status, not just the two listed, parses
			// the body into Error and fails.
			switch (statusCode)
			{
				case HttpStatusCode.NoContent: // 204
					{
						IncrementCompletedBytesAndSucceed();
						break;
					}
				case HttpStatusCode.Unauthorized: // 401
				case HttpStatusCode.RequestedRangeNotSatisfiable: // 416
				default:
					{
						ParseError(text);

						Succeeded = false;
						break;
					}
			}

			return Task.FromResult(0);
		}
		
		/// <summary>
		/// Succeeded is set in the finally block, so an exception from ProcessCompletedHeaders on
		/// the final chunk is logged without failing the upload.
		/// </summary>
		private void IncrementCompletedBytesAndSucceed()
		{
			CompletedBytes += BytesSent;

			try
			{
				if (CompletedBytes == TotalBytes)
				{
					ProcessCompletedHeaders();
				}
			}
			catch (Exception x)
			{
				Log(string.Format("ProcessCompletedHeaders Exception {0}", x));
			}
			finally
			{
				Succeeded = true;
			}
		}

		protected override async Task ProcessErrorResponse(HttpWebResponse response)
		{
			Succeeded = false;

			if (response == null)
			{
				// A NotFound failure with no response object is treated as an accepted chunk, the
				// same as a 204.
				if (ExecuteRequestException != null && ExecuteRequestException.Message.Contains("The remote server returned an error: NotFound."))
				{
					TransferLog("ChunkedUpload WebException NotFound Empty HttpWebResponse");
					await ParseResult(string.Empty, HttpStatusCode.NoContent);
				}
				else
				{
					await base.ProcessErrorResponse(null);
				}
			}
			else
			{
				//BadRange
				if (response.StatusCode == HttpStatusCode.BadRequest || response.StatusCode == HttpStatusCode.RequestedRangeNotSatisfiable)
				{
					// Both 400 and 416 produce this same synthesized error, whose code
					// ExecuteInternal parses to choose its recovery path.
					Error = new Error { 
						Code = 0x94.ToString(CultureInfo.InvariantCulture),
						Message = PartialUploadErrorCodes.BadRange.ToString()
					};
				}
				else if (ExecuteRequestException is WebException && ExecuteRequestException.Message.Contains("The remote server returned an error: NotFound.") && IsDeadResponse(response))
				{
					TransferLog("ChunkedUpload WebException NotFound Empty HttpWebResponse");
					await ParseResult(string.Empty, HttpStatusCode.NoContent);
				}
				else
				{
					await base.ProcessErrorResponse(response);
				}
			}
		}

		protected override ItemType GetOnSuccessInvalidatableLibraryItemTypes()
		{
			//NOTE: Upload only return 204, not response content so can't been used to determine if we caused a change in anything. Simply do not support invalidation on this operation at this point.
			return ItemType.None;
		}
	}
}
