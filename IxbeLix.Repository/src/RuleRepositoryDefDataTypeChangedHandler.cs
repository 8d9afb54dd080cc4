/*
 * Event handler signature receiving the sender and data-type-changed event arguments.
 */
namespace IxbeLix.Repository
{
	public delegate void RuleRepositoryDefDataTypeChangedHandler(object sender, RuleRepositoryDataTypeChangedEventArgs e);
}
