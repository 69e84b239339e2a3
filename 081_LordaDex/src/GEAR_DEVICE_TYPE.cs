/*
 * Enumerates gear device types, valued 0 to 7 by declaration order.
 */
namespace LordaDex
{
    internal enum GEAR_DEVICE_TYPE
    {
        KUIKKA_GEAR_DEVICE,
        PELTORI_GEAR_DEVICE,
        HENDRIX_GEAR_DEVICE,
        MARLEY_GEAR_DEVICE,
        GURU_GEAR_DEVICE,
        AMANDA_GEAR_DEVICE,
        ANGEL_GEAR_DEVICE,
        /// <summary>
        /// Last member, value 7.
        /// </summary>
        UNKNOWN_GEAR_DEVICE
    }
}
