/*
 * Controller contracts for schema end points: Apply takes imported items and returns a string
 * array, and the internal extension adds OnEntryEntityDefsInfo.
 */
using System.ComponentModel;

namespace IxbeLix.Repository.ViewsAndControllers
{
	internal interface ISchemaEndpointControllerInternal : ISchemaEndPointController
	{
		EntityDefsInfo OnEntryEntityDefsInfo { get; set; }
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	internal interface ISchemaEndPointController
	{
		string[] Apply(EndPoints.ISchemaEndPointImportedItems importedItems);
		void CheckAllSelectedDependentEntities(EntityDefInfo aJustSelectedEntity);
	}
}
