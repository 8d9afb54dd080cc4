/*
 * Supplies the processor core count together with how it was found.
 */
namespace IxbeLix.Repository.Licensing
{
	internal interface IPlatform
	{
		ICoreCountDetails GetCoreCount();
	}
}
