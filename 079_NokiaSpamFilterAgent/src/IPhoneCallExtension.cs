/*
 * Declares a disposable component that raises events asking whether a number is blocked or whether
 * the filter engine is initialized.
 */
using System;

namespace Nokia.SpamFilter.Agent {
  public interface IPhoneCallExtension : IDisposable {
    event IsPhoneNumberBlocked_EventHandler IsPhoneNumberBlocked;
    event EnsureIntializingFilterEngine_EventHandler EnsureIntializingFilterEngine;
    Boolean IsChinaVariant { get; set; }
    Boolean CheckIfMonitorNeeded();
    void Initialize();
  }
}
