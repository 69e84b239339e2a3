/*
 * Static screen state that any code in the assembly can read and write. Every field starts zeroed,
 * so the initial values are Portrait, zero size, Library, LandingView and None until set.
 */
namespace FenreVo.Util
{
    /// <summary>
    /// Generic Application Screen State 
    /// </summary>
    internal static class ScreenState
    {
        public static ScreenOrientation Orientation;
        public static ScreenOrientation PageOrientation;

        public static double Width;
        public static double Height;

        public static ViewMode CurrentViewMode;

        public static ExploreMode ExploreMode;

        public static LoginViewMode LoginState;
    }
}
