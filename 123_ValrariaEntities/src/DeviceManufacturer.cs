/*
 * Manufacturer enumeration; Nokia is its only member, with value zero.
 */
namespace Valraria.Entities
{
    public enum DeviceManufacturer
    {
        Nokia,       
    }
}
