using System;
using System.ComponentModel;
using System.Management.Instrumentation;
using System.Runtime.Serialization;
using IxbeLix.Repository.Service.Data;
using System.Linq;
using System.Reflection;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;
using IxbeLix.Security;

namespace IxbeLix.Repository.Service
{
	/// <summary>
	/// The exception that is thrown when an already checked-out ID is reused on PUT to the repository.
	/// </summary>
	[Serializable]
	[Obfuscation(ApplyToMembers=true)]
	public class AlreadyCheckedOutException : CheckOutException
	{
		/// <summary>
		/// The user and def name go into State rather than fields, so they travel with the
		/// exception's state.
		/// </summary>
		internal AlreadyCheckedOutException(string defName, string userName)
			: base(defName, CreateMessage(defName, userName))
		{
			// The base CheckOutException constructor has already stored DefName, so writing it
			// again here puts the same value back.
			State["UserName"] = userName;
			State["DefName"]   = defName;
		}

		/// <summary>
		/// The username of the user that already has the def checked out.
		/// </summary>
		/// <value>The username of the user that already has the def checked out.</value>
		public string UserName
		{
			// Reads from State; an instance built by the protected message/inner constructor never
			// sets this entry.
			get { return State["UserName"]; }
		}

		/// <summary>
		/// The name of the already checked-out def.
		/// </summary>
		/// <value>The name of the already checked-out def.</value>
		public string DefName
		{
			get { return State["DefName"]; }
		}

		private static string CreateMessage(string defName, string userName)
		{
			return string.Format("The def '{0}' is already checked out by '{1}'.", defName, userName);
		}

		#region Protected Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="AlreadyCheckedOutException"/> class.
		/// </summary>
		/// <param name="message">The message.</param>
		/// <param name="innerException">The inner exception.</param>
		protected AlreadyCheckedOutException(string message, Exception innerException) : base(message, innerException) {}

		#endregion
	}

	/// <summary>
	/// The exception that is thrown when a request is made that requires the requesting user to be authenticated.
	/// </summary>
	[Serializable]
	[Obfuscation(ApplyToMembers=true)]
	public class AuthenticationException : RepositoryServiceException
	{
		internal AuthenticationException(string message) : base(message) {}

		internal AuthenticationException(string message, Exception inner) : base(message, inner) {}

		#region Protected Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="AuthenticationException"/> class.
		/// </summary>
		/// <param name="info">The <see cref="SerializationInfo"/> that holds the serialized object data about the exception being thrown.</param>
		/// <param name="context">The <see cref="StreamingContext"/> that contains contextual information about the source or destination.</param>
		protected AuthenticationException(SerializationInfo info,
			StreamingContext context)
			: base(info, context)
		{}

		#endregion
	}

	/// <summary>
	/// The exception that is thrown when the requesting user does not have a permission required by the request.
	/// </summary>
	[Serializable]
	[Obfuscation(ApplyToMembers=true)]
	public class AuthorizationException : RepositoryServiceException
	{
		internal AuthorizationException(string message) : base(message) {}

		/// <summary>
		/// The message names the user and the permission that failed; a null user throws while the
		/// message is being built, before the base constructor runs.
		/// </summary>
		internal AuthorizationException(RuleUser user, RuleUserRolePermissions failedPermission)
			: base(CreateMessage(user, failedPermission))
		{
		}

		#region Protected Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="AuthorizationException"/> class.
		/// </summary>
		/// <param name="info">The <see cref="SerializationInfo"/> that holds the serialized object data about the exception being thrown.</param>
		/// <param name="context">The <see cref="StreamingContext"/> that contains contextual information about the source or destination.</param>
		protected AuthorizationException(SerializationInfo info, StreamingContext context)
			: base(info, context) {}

		private static string CreateMessage(RuleUser user, RuleUserRolePermissions permission)
		{
			// permission.ToString() gives the enum member's name, or its number if the value
			// matches no named member.
			return string.Format("User '{0}' does not have permission '{1}'.", user.Name, permission.ToString());
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="AuthorizationException"/> class.
		/// </summary>
		/// <param name="message">The message.</param>
		/// <param name="innerException">The inner exception.</param>
		protected AuthorizationException(string message, Exception innerException) : base(message, innerException) {}

		#endregion
	}

	/// <summary>
	/// An exception that is thrown when attempting to detect rule model re-name relationships between currently checked out and already-in-use defs on the repository server.
	/// </summary>
	[Serializable]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class CannotRenameDefWithCheckedInDependenciesException : IxbeLixCatalogException
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="CannotRenameDefWithCheckedInDependenciesException"/> class.
		/// </summary>
		/// <param name="renamedDef">The renamed def.</param>
		/// <param name="newName">The new name.</param>
		/// <param name="checkedInDependencies">The checked in dependencies.</param>
		public CannotRenameDefWithCheckedInDependenciesException(Def renamedDef, string newName, Dictionary<Def, string> checkedInDependencies) : base(renamedDef, IxbeLixCatalogError.RenamedDefHasCheckedInRelatedDefs)
		{
			var sb = new StringBuilder();
			// The message lists every dependent def that is not checked out and so cannot be
			// updated on the server.
			sb.AppendFormat("Renaming of {0} to '{1}' cannot proceed, as the following defs are dependent upon it are not checked out and cannot be updated on the server:\r\n", renamedDef.DefType.Name, newName);
			sb.AppendLine();
			// A dictionary gives no defined order, so the dependent defs may be listed in any
			// order.
			foreach(Def def in checkedInDependencies.Keys)
	        {
				sb.AppendFormat("{0} - {1}\r\n", def.DefType.Name, checkedInDependencies[def]);
	        }
			// Stored in State because Message is overridden to read from there; the message given
			// to the base constructor is not used.
			State["__message"] = sb.ToString();
		}

		#region Protected Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="CannotRenameDefWithCheckedInDependenciesException"/> class.
		/// </summary>
		/// <param name="message">The message.</param>
		/// <param name="innerException">The inner exception.</param>
		protected CannotRenameDefWithCheckedInDependenciesException(string message, Exception innerException) : base(message, innerException) {}

		/// <summary>
		/// When overridden in a derived class, returns a string representation of the current exception.
		/// </summary>
		/// <returns>
		/// A string representation of the current exception.
		/// </returns>
		public override string Message
		{
			// An instance built by the protected message/inner constructor never sets "__message",
			// so this returns whatever State gives for a missing key.
			get { return State["__message"]; }
		}

		#endregion
	}

	/// <summary>
	/// The exception that is thrown when Def compilation has failed, and Def add, checkin, rollback, or update has failed as a result.
	/// </summary>
	public class CatalogCompileFailureException : IxbeLixCatalogException
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="CatalogCompileFailureException"/> class.
		/// </summary>
		/// <param name="def">The def.</param>
		/// <param name="errorMessages">The error messages.</param>
		public CatalogCompileFailureException(Def def, IEnumerable<String> errorMessages)
			: base(def, IxbeLixCatalogError.CompileFailure)
		{
			// The messages are joined with newlines so they fit in one string entry in State; a
			// null sequence throws here.
			State["__ErrorMessages"] = string.Join(Environment.NewLine, errorMessages);
		}

		/// <summary>
		/// Contains a collection of human-readable error strings from the compiler.
		/// </summary>
		public IEnumerable<string> ErrorMessages
		{
			get
			{
				string errorMessages = State["__ErrorMessages"];
				if (errorMessages != null)
				{
					// Splits the joined text back into separate messages. An empty message, or one
					// that itself contains a newline, does not come back as one entry, so the
					// result may not match the original list.
					return errorMessages.Split(new[] {Environment.NewLine}, StringSplitOptions.RemoveEmptyEntries);
				}
				return Enumerable.Empty<string>();
			}
		}

		#region Protected Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="CatalogCompileFailureException"/> class.
		/// </summary>
		/// <param name="message">The message.</param>
		/// <param name="innerException">The inner exception.</param>
		protected CatalogCompileFailureException(string message, Exception innerException)
			: base(message, innerException) {}

        #endregion
	}


	/// <summary>
	/// The exception that is thrown when Def check-in is requested, but the Defs have changed on the repository server since they were last checked out.
	/// </summary>
	[Serializable]
	[Obfuscation(ApplyToMembers=true)]
	public class CheckInException : RepositoryServiceException
	{
		internal CheckInException(int defId, string message) : base(message)
		{
			// The int-id form stores Guid.Empty as its "no guid" value, so DefGuid never fails to
			// parse.
			State["DefId"] = defId.ToString();
			State["DefGuid"] = Guid.Empty.ToString();
		}

		internal CheckInException(Guid def, string message) : base(message)
		{
			// The guid form stores int.MinValue as its "no id" value, so DefId still parses.
			State["DefGuid"] = def.ToString();
			State["DefId"] = int.MinValue.ToString();
		}

		/// <summary>
		/// Gets the DefGuid of the def for which check-in was attempted.
		/// </summary>
		/// <value>The DefGuid of the def for which check-in was attempted.</value>
		public Guid DefGuid
		{
			// Throws if the entry is missing, as it is on instances built by the protected
			// message/inner constructor.
			get { return new Guid(State["DefGuid"]); }
		}

		/// <summary>
		/// Gets the ID of the def for which check-in was attempted.
		/// </summary>
		/// <value>The ID of the def for which check-in was attempted.</value>
		public int DefId
		{
			// Same rule as DefGuid: a missing entry throws instead of returning a default.
			get { return int.Parse(State["DefId"]); }
		}

		#region Protected Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="CheckInException"/> class.
		/// </summary>
		/// <param name="info">The <see cref="SerializationInfo"/> that holds the serialized object data about the exception being thrown.</param>
		/// <param name="context">The <see cref="StreamingContext"/> that contains contextual information about the source or destination.</param>
		protected CheckInException(SerializationInfo info, StreamingContext context)
			: base(info, context) {}

		/// <summary>
		/// Initializes a new instance of the <see cref="CheckInException"/> class.
		/// </summary>
		/// <param name="message">The message.</param>
		/// <param name="innerException">The inner exception.</param>
		protected CheckInException(string message, Exception innerException) : base(message, innerException) {}

		#endregion
	}

	/// <summary>
	/// The exception thrown when attempting to perform an operation that requires the def to be checked out.
	/// </summary>
	[Serializable]
	[Obfuscation(ApplyToMembers=true)]
	public class CheckOutException : RepositoryServiceException
	{
		internal CheckOutException(string defName, string message) : base(message)
		{
			State["DefName"] = defName;
		}

		/// <summary>
		/// Gets the name of the def that could not be checked out.
		/// </summary>
		/// <value>The name of the def that could not be checked out.</value>
		public string DefName
		{
			get { return State["DefName"]; }
		}

		#region Protected Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="CheckOutException"/> class.
		/// </summary>
		/// <param name="info">The <see cref="SerializationInfo"/> that holds the serialized object data about the exception being thrown.</param>
		/// <param name="context">The <see cref="StreamingContext"/> that contains contextual information about the source or destination.</param>
		protected CheckOutException(SerializationInfo info,
			StreamingContext context)
			: base(info, context) {}

		/// <summary>
		/// Initializes a new instance of the <see cref="CheckOutException"/> class.
		/// </summary>
		/// <param name="message">The message.</param>
		/// <param name="innerException">The inner exception.</param>
		protected CheckOutException(string message, Exception innerException) : base(message, innerException) {}

		#endregion
	}

	/// <summary>
	/// The exception that is thrown when database corruption is detected during Def verification.
	/// </summary>
	[Serializable]
	[Obfuscation(ApplyToMembers=true)]
	public class DataCorruptionCheckException : RepositoryServiceException
	{
		internal DataCorruptionCheckException(string message) : base(message)
		{
			// Neither id is known here, so both get placeholders (Guid.Empty, int.MinValue) that
			// callers must treat as "not set".
			State["DefGuid"] = Guid.Empty.ToString();
			State["DefId"] = int.MinValue.ToString();
		}

		internal DataCorruptionCheckException(Guid def, string message) : base(message)
		{
			// Only the guid form is available; DefId always reads back as int.MinValue.
			State["DefGuid"] = def.ToString();
			State["DefId"] = int.MinValue.ToString();
		}

		/// <summary>
		/// Gets the DefGuid of the def in which a reference was found to be missing.
		/// </summary>
		/// <value>The DefGuid of the def in which a reference was found to be missing.</value>
		public Guid DefGuid
		{
			get { return new Guid(State["DefGuid"]); }
		}

		/// <summary>
		/// Gets the ID of the def in which a reference was found to be missing.
		/// </summary>
		/// <value>The ID of the def in which a reference was found to be missing.</value>
		public int DefId
		{
			get { return int.Parse(State["DefId"]); }
		}

		#region Protected Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="DataCorruptionCheckException"/> class.
		/// </summary>
		/// <param name="info">The <see cref="SerializationInfo"/> that holds the serialized object data about the exception being thrown.</param>
		/// <param name="context">The <see cref="StreamingContext"/> that contains contextual information about the source or destination.</param>
		protected DataCorruptionCheckException(SerializationInfo info,
			StreamingContext context)
			: base(info, context)
		{}

		/// <summary>
		/// Initializes a new instance of the <see cref="DataCorruptionCheckException"/> class.
		/// </summary>
		/// <param name="message">The message.</param>
		/// <param name="innerException">The inner exception.</param>
		internal DataCorruptionCheckException(string message, Exception innerException)
			: base(message, innerException)
		{}

		#endregion
	}

	/// <summary>
	/// The exception that is thrown when Def check-in is requested, but the Defs have changed on the repository server since they were last checked out.
	/// </summary>
	[Serializable]
	[Obfuscation(ApplyToMembers=true)]
	public class DifferentRevisionException : CheckInException
	{
		/// <summary>
		/// Only an int id is taken, so DefGuid on this exception is always Guid.Empty.
		/// </summary>
		internal DifferentRevisionException(int defId) :
			base(defId, CreateMessage(defId))
		{ }

		#region Protected Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="DifferentRevisionException"/> class.
		/// </summary>
		/// <param name="info">The <see cref="SerializationInfo"/> that holds the serialized object data about the exception being thrown.</param>
		/// <param name="context">The <see cref="StreamingContext"/> that contains contextual information about the source or destination.</param>
		protected DifferentRevisionException(SerializationInfo info, StreamingContext context) :
			base(info, context)
		{ }

		private static string CreateMessage(int defId)
		{
			return string.Format("The Def with ID '{0}' cannot be checked in because its revision number does not match the revision number in the repository.", defId);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DifferentRevisionException"/> class.
		/// </summary>
		/// <param name="message">The message.</param>
		/// <param name="innerException">The inner exception.</param>
		protected DifferentRevisionException(string message, Exception innerException) : base(message, innerException) {}

		#endregion
	}

	/// <summary>
	/// The exception that is thrown when an attempt is made to save a duplicate email address on a user.
	/// </summary>
	[Serializable]
	[Obfuscation(ApplyToMembers=true)]
	public class DuplicateEmailAddressException : RepositoryServiceException
	{
		internal DuplicateEmailAddressException(string emailAddress)
			: base(CreateMessage(emailAddress))
		{
			// The address is kept in State as well, so callers can read it without parsing the
			// message.
			State["EmailAddress"] = emailAddress;
		}

		/// <summary>
		/// The email address of the duplicate user.
		/// </summary>
		/// <value>The email address of the duplicate user.</value>
		public string EmailAddress
		{
			get { return State["EmailAddress"]; }
		}

		private static string CreateMessage(string emailAddress)
		{
			return string.Format("A 'user' with the email address '{0}' already exists.", emailAddress);
		}

		#region Protected Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="DuplicateEmailAddressException"/> class.
		/// </summary>
		/// <param name="info">The <see cref="SerializationInfo"/> that holds the serialized object data about the exception being thrown.</param>
		/// <param name="context">The <see cref="StreamingContext"/> that contains contextual information about the source or destination.</param>
		protected DuplicateEmailAddressException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{}

		/// <summary>
		/// Initializes a new instance of the <see cref="DuplicateEmailAddressException"/> class.
		/// </summary>
		/// <param name="message">The message.</param>
		/// <param name="innerException">The inner exception.</param>
		protected DuplicateEmailAddressException(string message, Exception innerException) : base(message, innerException) {}

		#endregion
	}

	/// <summary>
	/// The exception that is thrown when duplicate-named defs are detected during Def verification.
	/// </summary>
	[Serializable]
	[Obfuscation(ApplyToMembers=true)]
	public class DuplicateNameException : RepositoryServiceException
	{
		internal DuplicateNameException(string typeName, string name) : base(CreateMessage(typeName, name))
		{
			// The name and type name are kept separately from the formatted message so callers can
			// read them without parsing it.
			State["Name"] = name;
			State["TypeName"] = typeName;
		}

		/// <summary>
		/// Gets the name of the duplicate def.
		/// </summary>
		/// <value>The name of the duplicate def.</value>
		public string Name
		{
			get { return State["Name"]; }
		}

		/// <summary>
		/// Gets the type name of the duplicate def.
		/// </summary>
		/// <value>The type name of the duplicate def.</value>
		public string TypeName
		{
			get { return State["TypeName"]; }
		}

		private static string CreateMessage(string typeName, string name)
		{
			return string.Format("A '{0}' with the name '{1}' already exists.", typeName, name);
		}

		#region Protected Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="DuplicateNameException"/> class.
		/// </summary>
		/// <param name="info">The <see cref="SerializationInfo"/> that holds the serialized object data about the exception being thrown.</param>
		/// <param name="context">The <see cref="StreamingContext"/> that contains contextual information about the source or destination.</param>
		protected DuplicateNameException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{}

		/// <summary>
		/// Initializes a new instance of the <see cref="DuplicateNameException"/> class.
		/// </summary>
		/// <param name="message">The message.</param>
		/// <param name="innerException">The inner exception.</param>
		protected DuplicateNameException(string message, Exception innerException) : base(message, innerException) {}

		#endregion
	}
}
