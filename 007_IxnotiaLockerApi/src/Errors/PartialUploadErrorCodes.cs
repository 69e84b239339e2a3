/*
 * Error codes for partial uploads. Members are not in numeric order, but each value is explicit,
 * so reordering them changes no code.
 */
namespace Ixnotia.Locker.Api.Errors
{
	public enum PartialUploadErrorCodes
	{
		Unkown = 0,
		ServiceUnavailable = 101,
		BadRange = 148,
		UploadTokenExpired = 119,
		UploadTokenAlreadyUsed = 120,
		UploadTokenMissing = 138,
		UploadObjectTooLarge = 118,
		ModifiedConcurrently = 149,
		UploadQuotaExceeded = 125,
		ObjectCouldNotBeFound = 115,
	}
}
