using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.Web.Services.Protocols;

namespace IxbeLix.Common.Utilities
{
	/// <summary>
	/// A public field or writable public property of a type, i.e. a member a caller can set, as
	/// the parts of a web service request or response message are.
	/// </summary>
	public class MutableMemberInfo
	{
		private readonly MemberInfo _member;

		private MutableMemberInfo(MemberInfo member, Type memberType)
		{
			_member = member;
			MemberType = memberType;
		}

		public string Name
		{
			get { return _member.Name; }
		}

		/// <summary>
		/// The type of the field or property.
		/// </summary>
		public Type MemberType { get; }

		/// <summary>
		/// True for a SOAP header part: a member marked as a message header, or of a SoapHeader
		/// type.
		/// </summary>
		public bool IsSOAPHeader
		{
			get
			{
				return _member.IsDefined(typeof(MessageHeaderAttribute), true)
					|| typeof(SoapHeader).IsAssignableFrom(MemberType);
			}
		}

		/// <summary>
		/// True if the member holds the result of the method, named after the method with
		/// "Result" appended (e.g. GetQuoteResult for GetQuote).
		/// </summary>
		public bool IsResultMember(MethodInfo methodInfo)
		{
			return string.Equals(Name, methodInfo.Name + "Result", StringComparison.Ordinal);
		}

		/// <summary>
		/// The public instance fields and the writable public instance properties of the type, in
		/// declaration order; none for void or a null type.
		/// </summary>
		public static IEnumerable<MutableMemberInfo> GetMembers(Type type)
		{
			if (type == null || type == typeof(void))
				yield break;

			// A by-reference parameter type ("T&") stands for T.
			if (type.IsByRef)
				type = type.GetElementType();

			foreach (MemberInfo member in type.GetMembers(BindingFlags.Public | BindingFlags.Instance).OrderBy(m => m.MetadataToken))
			{
				var field = member as FieldInfo;
				if (field != null && !field.IsInitOnly && !field.IsLiteral)
				{
					yield return new MutableMemberInfo(field, field.FieldType);
					continue;
				}

				var property = member as PropertyInfo;
				if (property != null && property.CanWrite && property.GetSetMethod() != null && property.GetIndexParameters().Length == 0)
					yield return new MutableMemberInfo(property, property.PropertyType);
			}
		}

		/// <summary>
		/// True if any member of the type is a SOAP header part.
		/// </summary>
		public static bool HasSOAPHeader(Type type)
		{
			return GetMembers(type).Any(m => m.IsSOAPHeader);
		}
	}
}
