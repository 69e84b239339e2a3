/*
 * Declares the delegate signature for a parameterless, boolean-returning filter engine
 * initialization event.
 */
namespace Nokia.SpamFilter.Agent {
  public delegate bool EnsureIntializingFilterEngine_EventHandler();
}
