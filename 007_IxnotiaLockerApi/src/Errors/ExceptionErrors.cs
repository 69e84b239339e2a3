/*
 * Codes for failures reaching or inside downstream servers. None is zero, so a default
 * ExceptionErrors value means no error. Values are explicit and sparse, so casting an unlisted
 * integer gives a value with no member name.
 */
namespace Ixnotia.Locker.Api.Errors
{
	public enum ExceptionErrors
	{
		/// <summary>
		/// No error exist.
		/// </summary>
		None													= 0,
		UnableToCommunicateWithContentEngineServersAreMostLikelyDown										= 110,
		AnErrorOccurredCommunicatingToContentEngine															= 115,
		UnableToCommunicateWithFulcrumFulcrumServersAreDown													= 120,
		AnErrorOccurredInFulcrumWhileProcessingTheRequest													= 125,
		BadXmlRequestOrUriPatternVariable																	= 129,
		UnableToCommunicateWithTheJmsServerThisWillPreventTheCreationOfNewSharingEvents						= 130,
		UnauthorizedAccessToSdpApi																			= 139,
		DownstreamExceptionLookInTheElementForErrorDetails													= 199
	}
}
