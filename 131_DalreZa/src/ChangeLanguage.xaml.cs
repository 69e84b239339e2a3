/*
 * Lets the user pick one of eight display languages and applies it. The constructor fills the
 * picker with the Country labels. On submit, btnSubmit_Click finds the chosen label in the
 * Countries table and passes the matching culture name to ChangeLanguage, which sets the thread
 * cultures and AppResources.Culture and echoes the name in HelloBlock. It then confirms with a
 * message box and navigates back. OnNavigatedTo shows the two-letter code of the current resource
 * culture, if one has been set.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.Resources;
using System.Globalization;
using System.Threading;
using System.IO.IsolatedStorage;
using System.Linq;
using Microsoft.Phone.Net.NetworkInformation;
using Microsoft.Phone.Tasks;
using System.Windows.Navigation;
using Microsoft.Phone.Info;
using System.Net.NetworkInformation;
using System.Windows.Media.Effects;
using Microsoft.Phone.Scheduler;
using System.Windows.Threading;
using DalreZa.L10n.Resx;

namespace DalreZa
{
    public partial class ChangeLanguagePage : PhoneApplicationPage
    {
      #region declare

        /// <summary>
        /// These backing fields are static, so About and Help hold the same value across every
        /// instance of the page.
        /// </summary>
        private static string _about = null;
        private static string _help = null;

        public string About
        { get { return _about; } private set { _about = value; } }
        public string Help
        { get { return _help; } private set { _help = value; } }

        /// <summary>
        /// Culture names passed to CultureInfo. Only those referenced in Countries can be chosen
        /// from this page.
        /// </summary>
        public static string danish = "da-DK";//丹麦语
        public static string german = "de-DE";//德语
        public static string british = "en-GB";//英语（英国）
        public static string french = "fr-FR";//法国
        public static string usEnglish = "en-US";//英语(美国)
        public static string russian = "ru-RU";//俄语
        public static string japanese = "ja-JP";//日语
        public static string chineseSimplified = "zh-CN";//中文简体
        public static string dutch = "nl-NL";//荷兰
        public static string chineseTraditional = "zh-TW";//中文繁体
        public static string czech = "cs-CZ";//捷克语
        public static string finnish = "fi-FI";//芬兰语
        public static string greek = "el-GR";//希腊语
        public static string hungary = "hu-HU";//匈牙利
        public static string indonesia = "id-ID";//印尼
        public static string italian = "it-IT";//意大利语
        public static string korean = "ko-KR";//朝鲜语
        public static string malay = "ms-MY";//马来语
        public static string norwegian = "nb-NO";//挪威语
        public static string polish = "pl-PL";//波兰语
        public static string portugueseBrazil = "pt-BR";//葡萄牙语-巴西
        public static string portuguesePortugal = "pt-PT";//葡萄牙语-葡萄牙语
        public static string spanish = "es-ES";//西班牙
        public static string swedish = "sv-SE";//瑞典语
        public static string arabic = "ar-SA";//阿拉伯语
        public static string turkish = "tr-TR";//土耳其语
        public static string thai = "th-TH";//泰语
        public static string vietnamese = "vi-VN";//越南
        public static string hebrew = "he-IL";//希伯来语
        public static string persian = "fa-IR";//波斯
        public static string kazakh = "kk-KZ";//哈萨克斯坦
        public static string catalan = "ca-ES";//加泰罗尼亚
        public static string romanian = "ro-RO";//罗马尼亚
        public static string slovak = "sk-SK";//斯洛伐克
        public static string bulgarian = "bg-BG";//保加利亚
        public static string slovenian = "sl-SI";//斯洛文尼亚
        public static string ukrainian = "uk-UA";//乌克兰
        public static string croation = "hr-HR";//克罗地亚
        public static string serbian = "sr-BA";//塞尔维亚
        public static string lithuanian = "lt-LT";//立陶宛
        public static string hindi = "hi-IN";//印地语
        public static string filipino = "tl-PH";//菲律宾语
        public static string azerbaijani = "az-AZ";//阿塞拜疆
        public static string latvian = "lv-LV";//拉脱维亚
        public static string estonian = "et-EE";//爱沙尼亚
        public static string belarusian = "be-BY";//白俄罗斯
        public static string uzbek = "uz-UZ";//乌兹别克斯坦
        public static string macedonian = "mk-MK";//马其顿所
        public static string albanian = "sq-AL";//阿尔巴尼亚语

        public static string americanSpanish = "es-MX"; //American Spanish

        /// <summary>
        /// Labels shown in the picker. Each label must equal column 0 of the same row in Countries,
        /// because the lookup compares by string.
        /// </summary>
        static string[] Country = { "American English 1", "Chinese Simplified (PRC) 2", "Chinese Traditional 3", "French 4", "Korean 5", "Portuguese(Brazil) 6", "Spanish American 7", "vietnamese 8" };
     
        /// <summary>
        /// Eight rows of label and culture name, where row i pairs Country[i] with its culture,
        /// e.g. row 3 pairs "French 4" with "fr-FR". The row count must equal Country's length,
        /// which bounds the loop in btnSubmit_Click.
        /// </summary>
        string[,] Countries =
        {
            {ChangeLanguagePage.Country[0],ChangeLanguagePage.usEnglish},
            {ChangeLanguagePage.Country[1],ChangeLanguagePage.chineseSimplified},
            {ChangeLanguagePage.Country[2],ChangeLanguagePage.chineseTraditional},
            {ChangeLanguagePage.Country[3],ChangeLanguagePage.french},
            {ChangeLanguagePage.Country[4],ChangeLanguagePage.korean},
            {ChangeLanguagePage.Country[5],ChangeLanguagePage.portugueseBrazil},
            {ChangeLanguagePage.Country[6],ChangeLanguagePage.americanSpanish},
            {ChangeLanguagePage.Country[7],ChangeLanguagePage.vietnamese},
        };
        #endregion
      
      
        
        #region ChangeLanguagePage
        public ChangeLanguagePage()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception e)
            {
                // An exception from InitializeComponent is written to the console, and
                // construction continues to the picker assignment.
                Console.WriteLine(e.Message);
            }
            // The picker shows the label strings themselves, so SelectedItem is one of the Country
            // strings.
            lpkCountry.ItemsSource = Country;
        }
        #endregion

        #region  ChangeLanguage / OnNavigatedTo / btnSubmit_Click

        public void ChangeLanguage(string language)
        {

            CultureInfo newCulture = new CultureInfo(language);

            Thread.CurrentThread.CurrentCulture = newCulture;
            Thread.CurrentThread.CurrentUICulture = newCulture;

            AppResources.Culture = newCulture;

            // Shows the full culture name, e.g. "vi-VN", whereas OnNavigatedTo shows only the
            // two-letter code.
            HelloBlock.Text = language;
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {

            // AppResources.Culture stays null until a language is chosen. After choosing "zh-TW",
            // this shows "zh".
            if (AppResources.Culture != null)
                HelloBlock.Text = AppResources.Culture.TwoLetterISOLanguageName;
        }

        private void btnSubmit_Click(object sender, RoutedEventArgs e)
        {
            About = "About";
            // With nothing selected, the loop is skipped and the culture is left unchanged, but
            // the message and back navigation still run.
            if (lpkCountry.SelectedItem != null)
                for (int i = 0; i < Country.Count(); i++)
                {
                    // Compares the selection against column 0. The first match applies column 1
                    // and stops the search.
                    if ((string)lpkCountry.SelectedItem == Countries[i, 0])
                    { ChangeLanguage(Countries[i, 1]); break; }
                }
            MessageBox.Show("Changed language to " + (string)lpkCountry.SelectedItem);
            // Returning to the previous page lets its OnNavigatedTo read the resource strings
            // again in the new culture.
            base.NavigationService.GoBack();
        }
        #endregion
    }
}
