/*
 * Defines the reply types of the repository service. An abstract base sends its AggExecStats value
 * as a message header, named RepositoryAggExeStatsHeader both there and as an XML element. Each
 * derived class wraps one result as a single message body member: an object, an array, a string or
 * a validation error collection. Each derived class has an empty constructor for deserialization
 * and one that stores the given value by reference, without copying or checking it.
 */
using System;
using IxbeLix.Repository.SchemaOperations;
using IxbeLix.Security;
using System.Xml.Serialization;
using System.ServiceModel;

namespace IxbeLix.Repository.Service.Responses
{
	/// <summary>
	/// Base object for responses from the Repository Service
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.vendor.example/XmlSchema/Schema")]
	[MessageContract(WrapperNamespace = "http://www.vendor.example/XmlSchema/Schema")]
	public abstract class RepositoryWebResponse
	{
		/// <summary>
		/// Information about the server
		/// </summary>
		[XmlElement("RepositoryAggExeStatsHeader")]
		[MessageHeader(Name = "RepositoryAggExeStatsHeader")]

		public RepositoryServiceServerAggExecStats AggExecStats;
	}

	/// <summary>
	/// Wraps one RuleGroup, but the field holding it is named RuleUser, and that member name is
	/// what a client reads the group from.
	/// </summary>
	[XmlType(Namespace = "http://www.vendor.example/XmlSchema/Schema")]
	[MessageContract(WrapperNamespace = "http://www.vendor.example/XmlSchema/Schema")]
	public class RuleGroupResponse : RepositoryWebResponse
	{
		[MessageBodyMember]
		public RuleGroup RuleUser;

		public RuleGroupResponse()
		{
		}

		public RuleGroupResponse(RuleGroup ruleGroup)
		{
			this.RuleUser = ruleGroup;
		}
	}

	/// <summary>
	/// Wraps an array of RuleGroupRole objects in a field also named RuleGroupRole; the array is
	/// stored by reference, not copied.
	/// </summary>
	[XmlType(Namespace = "http://www.vendor.example/XmlSchema/Schema")]
	[MessageContract(WrapperNamespace = "http://www.vendor.example/XmlSchema/Schema")]
	public class RuleGroupRolesResponse : RepositoryWebResponse
	{
		[MessageBodyMember]
		public RuleGroupRole[] RuleGroupRole;

		public RuleGroupRolesResponse()
		{
		}

		public RuleGroupRolesResponse(RuleGroupRole[] ruleGroupRoles)
		{
			this.RuleGroupRole = ruleGroupRoles;
		}
	}

	/// <summary>
	/// Returns a set of groups as a RuleGroup array; the constructor passes a null array and an
	/// empty one through unchanged, so callers must tell them apart.
	/// </summary>
	[XmlType(Namespace = "http://www.vendor.example/XmlSchema/Schema")]
	[MessageContract(WrapperNamespace = "http://www.vendor.example/XmlSchema/Schema")]
	public class RuleGroupsResponse : RepositoryWebResponse
	{
		[MessageBodyMember]
		public RuleGroup[] RuleGroups;

		public RuleGroupsResponse()
		{
		}

		public RuleGroupsResponse(RuleGroup[] ruleGroups)
		{
			this.RuleGroups = ruleGroups;
		}
	}

	/// <summary>
	/// Wraps a single RuleServiceUser; passing null leaves the body member null, because the
	/// constructor does no checking.
	/// </summary>
	[XmlType(Namespace = "http://www.vendor.example/XmlSchema/Schema")]
	[MessageContract(WrapperNamespace = "http://www.vendor.example/XmlSchema/Schema")]
	public class RuleServiceUserResponse : RepositoryWebResponse
	{
		[MessageBodyMember]
		public RuleServiceUser RuleServiceUser;

		public RuleServiceUserResponse()
		{
		}

		public RuleServiceUserResponse(RuleServiceUser ruleServiceUser)
		{
			this.RuleServiceUser = ruleServiceUser;
		}
	}

	/// <summary>
	/// Wraps a single RuleUser; passing null leaves the body member null, because the constructor
	/// does no checking.
	/// </summary>
	[XmlType(Namespace = "http://www.vendor.example/XmlSchema/Schema")]
	[MessageContract(WrapperNamespace = "http://www.vendor.example/XmlSchema/Schema")]
	public class RuleUserResponse : RepositoryWebResponse
	{
		[MessageBodyMember]
		public RuleUser RuleUser;

		public RuleUserResponse()
		{
		}

		public RuleUserResponse(RuleUser ruleUser)
		{
			this.RuleUser = ruleUser;
		}
	}

	/// <summary>
	/// Wraps a single RuleUserRole as the only message body member.
	/// </summary>
	[XmlType(Namespace = "http://www.vendor.example/XmlSchema/Schema")]
	[MessageContract(WrapperNamespace = "http://www.vendor.example/XmlSchema/Schema")]
	public class RuleUserRoleResponse : RepositoryWebResponse
	{
		[MessageBodyMember]
		public RuleUserRole RuleUserRole;

		public RuleUserRoleResponse()
		{
		}

		public RuleUserRoleResponse(RuleUserRole ruleUserRole)
		{
			this.RuleUserRole = ruleUserRole;
		}
	}

	/// <summary>
	/// Wraps an array of RuleUserRole objects, stored by reference, so later changes to the array
	/// show in the response.
	/// </summary>
	[XmlType(Namespace = "http://www.vendor.example/XmlSchema/Schema")]
	[MessageContract(WrapperNamespace = "http://www.vendor.example/XmlSchema/Schema")]
	public class RuleUserRolesResponse : RepositoryWebResponse
	{
		[MessageBodyMember]
		public RuleUserRole[] RuleUserRoles;

		public RuleUserRolesResponse()
		{
		}

		public RuleUserRolesResponse(RuleUserRole[] ruleUserRoles)
		{
			this.RuleUserRoles = ruleUserRoles;
		}
	}

	/// <summary>
	/// Wraps an array of RuleUser objects, stored by reference; the empty constructor leaves
	/// RuleUsers null rather than an empty array.
	/// </summary>
	[XmlType(Namespace = "http://www.vendor.example/XmlSchema/Schema")]
	[MessageContract(WrapperNamespace = "http://www.vendor.example/XmlSchema/Schema")]
	public class RuleUsersResponse : RepositoryWebResponse
	{
		[MessageBodyMember]
		public RuleUser[] RuleUsers;

		public RuleUsersResponse()
		{
		}

		public RuleUsersResponse(RuleUser[] ruleUsers)
		{
			this.RuleUsers = ruleUsers;
		}
	}

	/// <summary>
	/// Carries a plain string result in Value; the empty constructor leaves it null.
	/// </summary>
	[XmlType(Namespace = "http://www.vendor.example/XmlSchema/Schema")]
	[MessageContract(WrapperNamespace = "http://www.vendor.example/XmlSchema/Schema")]
	public class StringResponse : RepositoryWebResponse
	{
	    [MessageBodyMember]
	    public string Value;

	    public StringResponse()
	    {
	    }

	    public StringResponse(string value)
	    {
	        this.Value = value;
	    }
	}

	/// <summary>
	/// Wraps a RuleApplicationValidationErrorCollection, the one response type here whose body is a
	/// collection class rather than an array or a single object.
	/// </summary>
	[XmlType(Namespace = "http://www.vendor.example/XmlSchema/Schema")]
	[MessageContract(WrapperNamespace = "http://www.vendor.example/XmlSchema/Schema")]
	public class ValidationErrorsResponse : RepositoryWebResponse
	{
		[MessageBodyMember]
		public RuleApplicationValidationErrorCollection ValidationErrors;

		public ValidationErrorsResponse()
		{
		}

		public ValidationErrorsResponse(RuleApplicationValidationErrorCollection validationErrors)
		{
			this.ValidationErrors = validationErrors;
		}
	}
}
