/*
 * Records whether an entity came from the SDK as root, as non-root, or internally.
 */
namespace IxbeLix.Runtime.Engine.State
{
	internal enum EntityOrigin
	{
		RootSDK = 1,
		NonRootSDK = 2,
		Internal = 3
	}
}
