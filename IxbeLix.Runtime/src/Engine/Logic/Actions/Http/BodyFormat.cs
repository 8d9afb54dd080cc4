/*
 * Lists the encodings an HTTP action can use for its body.
 */
namespace IxbeLix.Runtime.Engine.Logic.Actions.Http
{
	internal enum BodyFormat
	{
		Xml,
		Json,
		Form
	}
}
