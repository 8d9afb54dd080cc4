/*
 * Kinds of field definition: plain field, calculation or collection, with values 0 to 2.
 */
namespace IxbeLix.Repository
{
	public enum FieldDefType
	{
		Field,		
		Calculation,
		Collection
	}
}
