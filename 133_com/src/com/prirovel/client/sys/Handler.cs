/*
 * Receiver for pointer, key, app, screen, push, SMS, email, swipe, battery, network and SD card
 * events. Most calls end with a time argument. Key events also carry system and device key codes,
 * modifier bits and modifier characters.
 */
namespace com.prirovel.client.sys
{
    public interface Handler
    {
        void onPointerEvent(int code, double x, double y, int screenId, int time);
        void onKeyEvent(int code, int sysKey, int deviceKey, int modKeys, int screenId, int time, string modChars);
        void onAppEvent(int code, string url, int time);
        void onScreenEvent(int code, int width, int height, string orientation, int screenId, int time);
        void onPushRegisterEvent(string errorMessage, bool state, bool status, string token);
        void onPushReceivedEvent(string header, org.luaj.vm.LTable body);
        void onSMSCompleteEvent(bool status);
        void onEMailCompleteEvent(bool status);
        void onSwipeGesture(int angle, int magnitude, int screenId, int time);
        void onBatteryEvent(int level, int time);
        void onNetworkEvent(int time);
        void onSDInsertedEvent(string path, int time);
        void onSDRemovedEvent(string path, int time);
    }
}
