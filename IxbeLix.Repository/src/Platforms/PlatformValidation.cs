/*
 * Platforms to validate against. Universal equals IxbeLix | JavaScript, which is 3.
 */
namespace IxbeLix.Repository.Platforms
{
	internal enum PlatformValidation
	{
		None = 0,
		IxbeLix = 1,
		JavaScript = 2,
		Universal = IxbeLix | JavaScript
	}
}
