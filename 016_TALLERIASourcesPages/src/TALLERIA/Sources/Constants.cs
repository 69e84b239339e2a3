/*
 * Gathers the initiation constants of the FirstUseWelcome, About and MaxErrors pages into one
 * class; each is a const, so its value is fixed at compile time.
 */
namespace TALLERIA.Sources
{
    /// <summary>
    /// The "initiated" values that tell LearnMore which page opened it.
    /// </summary>
    public static class Constants
    {
        public const string first_use_welcome_page_init_value = Pages.FirstUseWelcome.INITIATED_FIRSTUSEWELCOME;
        public const string about_page_init_value = Pages.About.INITIATED_ABOUT;
        public const string max_errors_init_value = Pages.MaxErrors.INITIATED_MAXERRORS;
    }
}
