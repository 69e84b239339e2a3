/*
 * Numeric error codes for chunked downloads. Every member has an explicit value, so an integer
 * code casts straight to a member, and Unknown is the zero default.
 */
namespace Ixnotia.Locker.Api.Errors
{
	public enum ChunkedDownloadErrorCodeTypes
	{
		Unknown = 0,
		InvalidDacKey = 100,
		ServiceUnavailable = 101,
		MethodNotSupported = 102,
		VersionNotSupported = 103,
		SubmittedIdInvalid = 107,
		MissingCallParam = 108,
		InvalidParam = 109,
		AccessDenied = 110,
		ObjectCouldNotBeFound = 115,
		DownloadFailed = 124,
		FileScanningIncomplete = 126,
		FileMalicious = 127,
		XApplicationTicketInvalid = 128,
		XApplicationTicketMissing = 129,
		BadRange = 148,
	}
}
