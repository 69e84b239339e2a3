/*
 * Read-only contract for items shown with a title and background image.
 */
namespace DraneNo.WindowsPhone8.Model.Models
{
	public interface IFeaturable
	{
		string Title { get; }
		ImageV3 BackgroundImage { get; }
	}
}
