/*
 * Contract for objects exposing a settable collection of list definitions.
 */
namespace IxbeLix.Repository
{
	public interface IContainsLists
	{
		ListDefCollection Lists { get; set; }
	}
}
