using System.Reflection;

namespace IxbeLix.Repository.EndPoints
{
	/// <summary>
	/// A cache that a schema end point builds of its schema, to look up types and members fast.
	/// </summary>
	[Obfuscation]
	internal interface ISchemaCache
	{
	}
}
