/*
 * Minimal contract exposing a settable field collection; IContainsFields builds on it.
 */
namespace IxbeLix.Repository
{
	public interface IContainsFieldsCore
	{
		FieldDefCollection Fields { get; set; }
	}
}
