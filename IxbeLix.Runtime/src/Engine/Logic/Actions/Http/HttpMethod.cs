/*
 * Lists the four HTTP verbs an HTTP action can send.
 */
namespace IxbeLix.Runtime.Engine.Logic.Actions.Http
{
	internal enum HttpMethod
	{
		Get,
		Post,
		Put,
		Delete
	}
}
