/*
 * Names how a dependency value relates: equality or collection version.
 */
namespace IxbeLix.Runtime.Engine.Dependencies
{
	internal enum DependencyRelationship
	{
		EqualTo = 0,
		CollectionVersion = 1
	}
}
