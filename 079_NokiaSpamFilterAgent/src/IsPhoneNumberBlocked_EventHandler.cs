/*
 * Declares the delegate signature for an event that checks a phone number.
 */
namespace Nokia.SpamFilter.Agent {
  public delegate bool IsPhoneNumberBlocked_EventHandler(string phoneNumber);
}
