/*
 * Lists three authoring views, each marked EnumMember so data contract serialization includes it.
 */
namespace IxbeLix.Repository
{
	using System;
	using System.Runtime.Serialization;

	[DataContract]
	[Serializable]
	public enum AuthoringView
	{
		[EnumMember]
		None,

		[EnumMember]
		Syntax,

		[EnumMember]
		BusinessLangauge
	}
}
