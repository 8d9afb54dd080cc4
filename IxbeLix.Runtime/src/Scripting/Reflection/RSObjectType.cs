/*
 * Enumerates object kinds, starting with Field at zero and numbering later members consecutively.
 */
namespace IxbeLix.Runtime.Scripting.Reflection
{
	public enum RSObjectType
	{
		Field = 0,
		Property,
		Method,
		Constant,
		Variable,
		Argument
	}
}
