/*
 * Transfer object carrying image bytes as a signed byte array.
 */
namespace DALVERO
{
    public class TImageData : DTO
    {
        public sbyte[] imageData { get; set; }
    }
}
