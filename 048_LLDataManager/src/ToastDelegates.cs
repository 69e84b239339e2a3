/*
 * Callback signatures for toast tap, navigation and completion, each receiving the sender and the
 * toast type.
 */
using CyvoTro;

namespace LLDataManager
{
    public delegate void ToastTapped(object sender, Constants.TWP8ToastType toastType);

    public delegate void ToastNavigationDelegate(object sender, Constants.TWP8ToastType toastType);

    public delegate void ToastComplete(object sender, Constants.TWP8ToastType toastType);
}
