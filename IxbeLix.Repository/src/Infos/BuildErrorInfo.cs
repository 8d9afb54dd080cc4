using System;

namespace IxbeLix.Repository.Infos
{
	/// <summary>
	/// Available information about a SourceDef build error.
	/// </summary>
	[Info(typeof(IBuildErrorInfo))]
	internal class BuildErrorInfo : IRequiresInfoProvider, IBuildErrorInfo
	{
		protected IRuleAppInfoProvider _provider;

		protected virtual void Initialize() { }

		public virtual void AppendInfoUsages(InfoUsageTable infoUsageTable) { }

		#region IRequiresInfoProvider Members
		void IRequiresInfoProvider.SetInfoProvider(IRuleAppInfoProvider provider)
		{
			_provider = provider;
			Initialize();
		}
		#endregion

		/// <summary>
		/// Gets the info provider.
		/// </summary>
		/// <value>The provider.</value>
		public IRuleAppInfoProvider Provider
		{
			get { return _provider; }
		}

		/// <summary>
		/// Gets the id.
		/// </summary>
		/// <value>The id.</value>
		public int InfoId { get; set; }

		/// <summary>
		/// Gets or sets the user message.
		/// </summary>
		/// <value>The user message.</value>
		public string UserMessage { get; set; }
		/// <summary>
		/// Gets or sets the source def GUID.
		/// </summary>
		/// <value>The source def GUID.</value>
		public Guid SourceDefGuid { get; set; }
		/// <summary>
		/// Gets or sets the source def aspect.
		/// </summary>
		/// <value>The source def aspect.</value>
		public string SourceDefAspect { get; set; }
		/// <summary>
		/// Gets or sets the source def path.
		/// </summary>
		/// <value>The source def path.</value>
		public string SourceDefPath { get; set; }
		/// <summary>
		/// Gets or sets the source row.
		/// </summary>
		/// <value>The source row.</value>
		public int SourceRow { get; set; }
		/// <summary>
		/// Gets or sets the source column.
		/// </summary>
		/// <value>The source column.</value>
		public int SourceColumn { get; set; }
		/// <summary>
		/// Gets or sets the element type.
		/// </summary>
		/// <value>The element type.</value>
		public string AuthoringElementTypeName { get; set; }
		/// <summary>
		/// Gets or sets the inner exception message.
		/// </summary>
		/// <value>The inner exception message.</value>
		public string SystemExceptionData { get; set; }
		/// <summary>
		/// Gets or sets the error code.
		/// </summary>
		/// <value>The error code.</value>
		public AuthoringErrorCode AuthoringErrorCode { get; set; }

		/// <summary>
		/// Returns a <see cref="System.String" /> that represents this instance.
		/// </summary>
		/// <returns>
		/// A <see cref="System.String" /> that represents this instance.
		/// </returns>
		public override string ToString()
		{
		    var result = UserMessage;
			// Looks up the def through the rule application; a found def's full name wins over the
			// stored path.
			var defInfo = _provider.RuleApplicationInfo.GetSourceDefInfo(SourceDefGuid);
			if (defInfo != null)
				result = result + " On " + defInfo.FullName;
			else if (!string.IsNullOrEmpty(SourceDefPath))
				result = result + " On " + SourceDefPath;

			if (!string.IsNullOrEmpty(SourceDefAspect))
			    result = result + " Aspect: " + SourceDefAspect;

			if (!string.IsNullOrEmpty(SystemExceptionData))
			    result = result + " System Data: " + SystemExceptionData;
			    
			// Trim removes surrounding whitespace, e.g. the leading space when UserMessage is
			// empty and only " On X" was added.
			return result.Trim();
		}

		/// <summary>
		/// Converts to comile error.
		/// </summary>
		/// <returns></returns>
		public CompileError ToCompileError()
		{
			var result = new CompileError
			             	{
			             		SystemMessage = SystemExceptionData,
			             		AuthoringErrorCode = AuthoringErrorCode,
			             		SourceDefGuid = SourceDefGuid,
			             		SourceDefAspect = SourceDefAspect,
			             		Message = UserMessage,
			             		SourceRow = SourceRow,
			             		SourceColumn = SourceColumn,
			             	};

			// This lookup goes through the provider directly, unlike ToString, and here the stored
			// path wins over the def's full name, the reverse of ToString's order.
			var defInfo = _provider.GetSourceDefInfo(SourceDefGuid);
			
			if (!string.IsNullOrEmpty(SourceDefPath))
				result.SourceDefPath = SourceDefPath;
			else if (defInfo != null)
				result.SourceDefPath = defInfo.FullName;

			if (!string.IsNullOrEmpty(AuthoringElementTypeName))
				result.AuthoringElementTypeName = AuthoringElementTypeName;
			else if (defInfo != null)
				result.AuthoringElementTypeName = defInfo.AuthoringElementTypeName;


			return result;
		}

		/// <summary>
		/// Gets a value indicating whether this instance is unsupported feature error.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if this instance is unsupported feature error; otherwise, <c>false</c>.
		/// </value>
		public bool IsUnsupportedFeatureError
		{
			get
			{
				// Relies on the enum member names: any code whose name starts with
				// PlatformNotSupported counts, so renaming such a member changes this result.
				return AuthoringErrorCode.ToString().StartsWith("PlatformNotSupported", StringComparison.Ordinal);
			}
		}
	}
}
