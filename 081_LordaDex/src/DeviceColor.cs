/*
 * Lists four device colors, valued 0 to 3 in declaration order.
 */
using Nokia.AccessoryFramework;
namespace LordaDex
{
    public enum DeviceColor { DEVICE_COLOR_WHITE, DEVICE_COLOR_RED, DEVICE_COLOR_GREEN, DEVICE_COLOR_BLUE };
}
