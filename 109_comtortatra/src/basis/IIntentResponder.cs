/*
 * Callback that takes an input Intent and an output Intent and returns an int.
 */
namespace com.tortatra.basis
{
	public interface IIntentResponder
	{
		int onRespondIntent(Intent a_InIntent, Intent a_OutIntent);
	}
}
