/*
 * Image encoding choices with implicit values 0 to 6 in declaration order.
 */
namespace DraneNo.WindowsPhone8.Model.REST
{
	public enum ImageFormat
	{
		Jpeg, 
		Png, 
		Gif, 
		Bmp, 
		Tiff,
		MemoryBmp,
		Icon
    }
}
