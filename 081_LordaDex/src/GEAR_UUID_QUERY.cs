/*
 * Enumerates eight UUID query identifiers, valued 0 to 7 by declaration order.
 */
namespace LordaDex
{
    internal enum GEAR_UUID_QUERY
    {
        /// <summary>
        /// Value 0, so each later member is one above the same-named GEAR_DEVICE_TYPE value.
        /// </summary>
        ID_NOKIA_ACCESSORY_FRAMEWORK,
        ID_KUIKKA_UUID,
        ID_PELTORI_UUID,
        ID_HENDRIX_UUID,
        ID_MARLEY_UUID,
        ID_GURU_UUID,
        ID_AMANDA_UUID,
        ID_ANGEL_UUID
    }
}
