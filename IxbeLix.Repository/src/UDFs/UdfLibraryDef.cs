using System;
using System.Xml.Serialization;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.UDFs
{
	/// <summary>
	/// A library of user-defined functions; its name is the namespace the functions are called
	/// through.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class UdfLibraryDef : RuleRepositoryDefBase, IPlatformSupport
	{
		private UdfDefCollection _userDefinedFunctions;

		public UdfLibraryDef()
		{
		}

		public UdfLibraryDef(string name)
			: base(name)
		{
		}

		/// <summary>
		/// Gets or sets the functions of the library.
		/// </summary>
		public UdfDefCollection UserDefinedFunctions
		{
			get { return _userDefinedFunctions ?? (_userDefinedFunctions = new UdfDefCollection(this)); }
			set
			{
				_userDefinedFunctions = value;
				if (_userDefinedFunctions != null)
					_userDefinedFunctions._itemParent = this;
			}
		}

		[XmlIgnore]
		public override RuleRepositoryDefCollection ParentCollection
		{
			get
			{
				RuleApplicationDef ruleApp = Parent as RuleApplicationDef;
				return ruleApp == null ? null : ruleApp.UdfLibraries;
			}
		}

		public override RuleRepositoryDefCollection GetChildCollection(Type collectionMemberType)
		{
			if (ReflectionUtils.IsOrIsSubclassOf(typeof(UdfDef), collectionMemberType))
				return UserDefinedFunctions;
			throw new ApplicationException("Unsupported type: " + collectionMemberType.Name);
		}

		public override RuleRepositoryDefCollection[] GetAllChildCollections()
		{
			return new RuleRepositoryDefCollection[] { UserDefinedFunctions };
		}

		internal override void HandleRuleRefactor(RuleRefactorEventArgs e)
		{
			foreach (UdfDef udf in UserDefinedFunctions)
				udf.HandleRuleRefactor(e);
		}

		/// <summary>
		/// Rule script functions run in the engine only, so a library is refused when the build is for another
		/// platform (JavaScript).
		/// </summary>
		bool IPlatformSupport.SupportsPlatform(PlatformValidation platform, out BuildErrorMessage error)
		{
			if (platform == PlatformValidation.IxbeLix || platform == PlatformValidation.None)
			{
				error = null;
				return true;
			}
			error = AuthoringErrorMessages.Factory.PlatformNotSupportedUdf(Name, PlatformValidation.JavaScript.ToString());
			return false;
		}
	}
}
