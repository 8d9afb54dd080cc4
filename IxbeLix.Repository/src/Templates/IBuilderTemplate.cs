/*
 * Carries a read-write builder class name; EditorBrowsable Never hides it from IntelliSense.
 */
using System.ComponentModel;

namespace IxbeLix.Repository.Templates
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public interface IBuilderTemplate
	{
		string BuilderClassName { get; set; }
	}
}
