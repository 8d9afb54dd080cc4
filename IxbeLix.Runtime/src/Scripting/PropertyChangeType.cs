/*
 * Names how a property changed: added, removed or modified; zero is unnamed.
 */
namespace IxbeLix.Runtime.Scripting
{
	internal enum PropertyChangeType
	{
		Added = 1,
		Removed = 2,
		Modified = 3
	}
}
