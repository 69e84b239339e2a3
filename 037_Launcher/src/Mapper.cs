/*
 * Rebuilds, on every call to MatchDialCode, a table that maps dial codes to relative XAML page
 * paths. Which entries exist, and where some codes lead, depends on registry values read through
 * CNrsRuntime: a SprintEnabled DWORD, the mobile operator name and a multivariant Enable DWORD.
 * Once the table is built, a leading "*#" is stripped from the input and the remainder is looked
 * up. For "*2" and "*3" under one operator name, the method also launches an installed package
 * found by product id and returns a marker path instead of a page.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Launcher
{
    public class Mapper
    {
        /// <summary>
        /// Prefix stripped before lookup, so "*#634" and "634" resolve to the same page.
        /// </summary>
        private static readonly string INTERNATIONADIALSURFIX = "*#";

        private static readonly string MSFT_MULTIVARIANT_KEY = "Software\\Microsoft\\Multivariant";

        private static readonly string MSFT_MULTIVARIANT_ENABLED_VALUE_NAME = "Enable";

        private static readonly string MSFT_DEVICE_INFO_KEY = "SYSTEM\\Platform\\DeviceTargetingInfo";
        private static readonly string MSFT_DEVICE_INFO_MOID_VALUE_NAME = "PhoneMobileOperatorName";

        private static readonly string MSFT_COMMON_KEY = "Software\\Qualcomm\\RIL\\Common";
        private static readonly string MSFT_COMMON_SPRINT_ENABLED_NAME = "SprintEnabled";

        private static readonly string SPRINT_US_BOOST_MOID = "BST-US";
        private static readonly string SPRINT_US_PREPAID_MOID = "SPP-US";
        private static readonly string SPRINT_US_MOID = "SPT-US";
        private static readonly string SPRINT_US_WHOLESALE_MOID = "SPW-US";
        private static readonly string SPRINT_US_VIRGIN_MOID = "VIR-US";

        private static readonly string SPRINT_ZONE_APP_GUID = "{FFB7DA26-9E74-4665-82BE-FF66CEE35B6F}";

        /// <summary>
        /// Returns the mapped path, or null when the stripped code is blank or absent from the
        /// table. inputCode must not be null, since it is dereferenced before any check.
        /// </summary>
        public static string MatchDialCode(string inputCode)
        {
            Dictionary<string, string> dialCodeMap = new Dictionary<string, string>();

            dialCodeMap.Add("634", @"/Regulatory;component/ColorVariantPage.xaml");
            dialCodeMap.Add("778", @"/ProductSupportTool;component/MainPage.xaml");
            dialCodeMap.Add("4678255", @"/SilentInstallerComponent;component/MainPage.xaml");
            dialCodeMap.Add("07", @"/Regulatory;component/MainPage.xaml?launch=outside");

            dialCodeMap.Add("7820", @"/SimUnlockComponent;component/MainPage.xaml");

            NrsRuntime.CNrsRuntime runtime = new NrsRuntime.CNrsRuntime();
            int isMultiVariant = 0;
            String sprintMOID = "";

            int sprintEnabled = 0;
            // Only a SprintEnabled value of exactly 1 selects the CyreLia pages. A missing value
            // or any other number maps 3282 to the FTDComponent page instead.
            if (runtime.FindRegDwordValue(MSFT_COMMON_KEY, MSFT_COMMON_SPRINT_ENABLED_NAME))
            {
                sprintEnabled = (int)runtime.GetRegDwordValue(MSFT_COMMON_KEY, MSFT_COMMON_SPRINT_ENABLED_NAME);
                if (sprintEnabled == 1)
                {
                    dialCodeMap.Add("3282", @"/CyreLia;component/MainPage.xaml?action=data");
                    dialCodeMap.Add("33284", @"/CyreLia;component/Views/ReadPage.xaml?group=debug&editable=false");
                    dialCodeMap.Add("6343", @"/CyreLia;component/Views/DetailsPage.xaml?id=30&editable=false");
                    dialCodeMap.Add("873283", @"/CyreLia;component/Views/UpdatePage.xaml");
                    dialCodeMap.Add("72786", @"/CyreLia;component/Views/ScrtnPage.xaml");
                    dialCodeMap.Add("786", @"/CyreLia;component/MainPage.xaml?action=rtn");


                    // Code 3424 opens the diagnostic page directly only when the operator name
                    // equals SPT-US. Any other name, or no name at all, routes it through the
                    // authentication page.
                    if (runtime.FindRegStringValue(MSFT_DEVICE_INFO_KEY, MSFT_DEVICE_INFO_MOID_VALUE_NAME))
                    {
                        sprintMOID = runtime.GetRegStringValue(MSFT_DEVICE_INFO_KEY, MSFT_DEVICE_INFO_MOID_VALUE_NAME);
                        if (sprintMOID != null && sprintMOID.Equals(SPRINT_US_MOID))
                        {
                            dialCodeMap.Add("3424", @"/CyreLia;component/Views/DiagPage.xaml");
                            // This test uses the raw input, before "*#" is stripped. So "*2"
                            // launches and maps to the marker, while "*#*2" neither launches nor
                            // finds an entry and returns null. The launch happens while the table
                            // is still being built, before the lookup.
                            if (inputCode.Equals("*2") || inputCode.Equals("*3"))
                            {
                                LaunchExternalApp(inputCode);
                                dialCodeMap.Add("*2", @"/LaunchedExternalApplication");
                                dialCodeMap.Add("*3", @"/LaunchedExternalApplication");
                            }
                        }
                        else
                        {
                            dialCodeMap.Add("3424", @"/CyreLia;component/Views/UserAuthenticationPage.xaml?action=Diag");
                        }
                    }
                    else
                    {
                        dialCodeMap.Add("3424", @"/CyreLia;component/Views/UserAuthenticationPage.xaml?action=Diag");
                    }
                }
                else
                {
                    dialCodeMap.Add("3282", @"/FTDComponent;component/Views/MainPage.xaml");
                }
            }
            else
            {
                dialCodeMap.Add("3282", @"/FTDComponent;component/Views/MainPage.xaml");
            }

            // Any nonzero Enable value adds code 777. When the value is missing, isMultiVariant
            // stays 0 and 777 is unmapped.
            if (runtime.FindRegDwordValue(MSFT_MULTIVARIANT_KEY, MSFT_MULTIVARIANT_ENABLED_VALUE_NAME))
            {
                isMultiVariant = (int)runtime.GetRegDwordValue(MSFT_MULTIVARIANT_KEY, MSFT_MULTIVARIANT_ENABLED_VALUE_NAME);
            }

            if (isMultiVariant != 0)
            {
                dialCodeMap.Add("777", @"/Regulatory;component/MainPage.xaml?action=reset");
            }

            // The search is limited to the first two characters, so only a leading prefix counts.
            // For "*#778", index is 0 and the remainder is "778". For "7*#8", the window "7*" has
            // no match and the input is left as is.
            int index = inputCode.IndexOf(Mapper.INTERNATIONADIALSURFIX, 0, Math.Min(INTERNATIONADIALSURFIX.Length, inputCode.Length));
            if (index != -1)
            {
                inputCode = inputCode.Substring(index + INTERNATIONADIALSURFIX.Length);
            }
            string xamlRelativePath;
            if (!string.IsNullOrWhiteSpace(inputCode) && dialCodeMap.ContainsKey(inputCode) && dialCodeMap.TryGetValue(inputCode, out xamlRelativePath))
            {
                return xamlRelativePath;
            }
            return null;
        }

        /// <summary>
        /// Walks the installed packages in enumeration order and returns the first whose product id
        /// contains id, or null when none does.
        /// </summary>
        private static Windows.ApplicationModel.Package GetPackageByID(string id)
        {
            var ie = Windows.Phone.Management.Deployment.InstallationManager.FindPackages().GetEnumerator();
            while (ie.MoveNext())
            {
                Windows.ApplicationModel.Package package = (Windows.ApplicationModel.Package)ie.Current;
                if (package.Id.ProductId.Contains(id))
                {
                    return package;
                }
            }
            return null;
        }

        /// <summary>
        /// Exceptions from the lookup or the launch are swallowed, and a missing package is
        /// skipped. MatchDialCode still returns the marker path for "*2" and "*3" even when nothing
        /// was launched.
        /// </summary>
        private static void LaunchExternalApp(string specialCode)
        {
            try
            {
                Windows.ApplicationModel.Package package = GetPackageByID(SPRINT_ZONE_APP_GUID);
                if (package != null)
                {
                    package.Launch(specialCode);
                }
            }
            catch (Exception)
            {

            }
        }

    }
}
