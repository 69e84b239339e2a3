/*
 * Callback contract that hands one Intent to the implementer and returns nothing.
 */
namespace com.tortatra.basis
{
	public interface IIntentReceiver
	{
		void onReceiveIntent(Intent a_Intent);
	}
}
