namespace IxbeLix.Repository.EndPoints
{
	/// <summary>
	/// The items chosen in an import of a schema end point, to be applied to the rule application.
	/// </summary>
	public interface ISchemaEndPointImportedItems
	{
	}
}
