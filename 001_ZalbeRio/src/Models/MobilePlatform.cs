/*
 * Mobile platforms, with Unknown as the zero default.
 */
namespace ZalbeRio.Models
{
	public enum MobilePlatform
	{
		Unknown = 0,
		Android,
		iOS
	}
}
