/*
 * Gives the short text for a DependencyRelationship used in dependency ToString output: EqualTo
 * prints as "==", CollectionVersion as "CollectionVersion:", and any other member as its enum
 * name.
 */
namespace IxbeLix.Runtime.Engine.Dependencies
{
	internal static class DependencyRelationshipExtensions
	{
		public static string GetString(this DependencyRelationship relationship)
		{
			switch (relationship)
			{
				case DependencyRelationship.EqualTo:
					return "==";
				case DependencyRelationship.CollectionVersion:
					return "CollectionVersion:";
				default:
					return relationship.ToString();
			}
		}
	}
}
