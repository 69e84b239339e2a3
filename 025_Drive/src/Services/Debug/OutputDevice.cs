/*
 * Output targets with bit values: File is 1 and Console is 2, so File | Console combines to 3.
 */
namespace Drive.Services.Debug
{
    internal enum OutputDevice
    {
        File = 1 << 0,
        Console = 1 << 1,
    }
}
