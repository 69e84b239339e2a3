/*
 * Provides two helpers for the call agent. One looks up a phone number's origin text from the
 * filter engine. The other empties the app's contact store of temporary contacts. Both catch and
 * log every exception instead of passing it on, so callers only see an empty or partial origin, or
 * an unchanged count. The lookup needs the engine to be initialised first, which the
 * caller-supplied delegate does.
 */
using System;
using System.Collections.Generic;
using Windows.Phone.PersonalInformation;
using Nokia.SpamFilter.FilterEnginePrt;

namespace Nokia.SpamFilter.Agent
{
    using FilterEngine = Nokia.SpamFilter.FilterEnginePrt.FilterEngine;

    internal class PhoneCallExtensionCommon
    {
        public static readonly int PhoneVibrationDuration = 200;
        public static readonly int PhoneVibrationIntensity = 50;

        /// <summary>
        /// Returns the engine's origin text with spaces removed, plus a space and the second
        /// lookup's text when that text is non-empty. mobilePhoneNumber is only assigned once the
        /// first lookup gives non-empty text, so otherwise it keeps the caller's value.
        /// </summary>
        public static string PhoneNumberOrigin(EnsureIntializingFilterEngine_EventHandler ensureIntializingFilterEngine,
            string phoneNumber, ref bool mobilePhoneNumber)
        {
            AgentLog.WriteLogQuickInfo(
                String.Format("PhoneCallExtensionCommon: PhoneNumberLocation for {0}", phoneNumber), true);

            string origin = String.Empty;
            // Without an initialised engine no lookup is tried, and the empty string comes back.
            if (!ensureIntializingFilterEngine())
            {
                AgentLog.WriteLogQuickInfo("PhoneCallExtensionCommon: call EnsureIntializingFilterEngine failed.", true);
                return origin;
            }

            try
            {
                AgentLog.WriteLogQuickInfo("PhoneCallExtensionCommon: get origin info from tencent engine", true);
                FilterEngine engine = FilterEngine.Instance();

                origin = engine.GetPhoneNumberInfo(phoneNumber, false);
                // Spaces are stripped before the emptiness test, so a result made only of spaces
                // counts as no origin and skips the second lookup.
                origin = origin.Replace(" ", "");
                if (!String.IsNullOrEmpty(origin))
                {
                    string tempString = engine.GetPhoneNumberInfo(phoneNumber, true);
                    mobilePhoneNumber = !String.IsNullOrEmpty(tempString);
                    if (mobilePhoneNumber)
                    {
                        // For example, "A" and "B" give "A B".
                        origin = String.Format("{0} {1}", origin, tempString);
                    }
                }
                AgentLog.WriteLogQuickInfo("PhoneCallExtensionCommon: get origin info from tencent engine done", true);
            }
            catch (Exception e)
            {
                // The failure is only logged; origin keeps whatever was assigned before the throw.
                AgentLog.WriteLogError(String.Format("PhoneCallExtensionCommon: Get call origin from filter engine exception {0}", e.Message));
            }
            AgentLog.WriteLogQuickInfo(String.Format("PhoneCallExtensionCommon: PhoneNumberLocation done >> {0}", origin), true);
            return origin;
        }

        /// <summary>
        /// Being async void, callers cannot await it or observe when it finishes, so all errors are
        /// handled inside.
        /// </summary>
        public static async void ClearCustomContacts(
          TempContactsCounter tempContactsCounter)
        {
            AgentLog.WriteLogQuickInfo("PhoneCallExtensionCommon: ClearCustomContacts...", true);
            // The counter only gates the work: once it is positive, every contact the query
            // returns is deleted, not just that many.
            if (tempContactsCounter.ReadTempContactsCount() > 0)
            {
                AgentLog.WriteLogQuickInfo("PhoneCallExtensionCommon: TempContactsCount > 0, peform removing...", true);
                try
                {
                    ContactStore contactStore = await ContactStore.CreateOrOpenAsync(ContactStoreSystemAccessMode.ReadOnly, ContactStoreApplicationAccessMode.LimitedReadOnly);

                    var queryResult = contactStore.CreateContactQuery();
                    IReadOnlyList<StoredContact> sc = await queryResult.GetContactsAsync();

                    foreach (var item in sc)
                    {
                        try
                        {
                            // The counter drops once per successful delete; a failing contact is
                            // logged and the loop goes on to the next one.
                            await contactStore.DeleteContactAsync(item.Id);
                            tempContactsCounter.DecreaseTempContactsCount();
                        }
                        catch (Exception e)
                        {
                            AgentLog.WriteLogError(String.Format("PhoneCallExtensionCommon: Exception in DeleteContactAsync  id-> {0} exception-> {1}",
                                item.Id, e.Message), true);
                        }
                    }
                }
                catch (Exception e)
                {
                    AgentLog.WriteLogError(String.Format("PhoneCallExtensionCommon: Exception in ClearCustomContacts {0}", e.Message), true);
                }
            }
        }
    }
}
