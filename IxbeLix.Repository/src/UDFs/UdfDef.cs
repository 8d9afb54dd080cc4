using System;
using System.Xml.Serialization;
using IxbeLix.Repository.EndPoints;

namespace IxbeLix.Repository.UDFs
{
	/// <summary>
	/// A user-defined function: a script body with typed arguments and return value, kept in a
	/// UDF library.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class UdfDef : RuleRepositoryDefBase
	{
		private CalcDef _functionBody;
		private UdfArgumentDefCollection _functionArguments;
		private UdfTypeInfo _returnTypeInfo;
		private RuleWriteInfo[] _ruleWriteInfos = new RuleWriteInfo[0];

		[NonSerialized]
		private RuleRepositoryDefChangeEventHandler _returnTypeInfoChanged;
		[NonSerialized]
		private RuleRepositoryDefChangeEventHandler _functionArgumentsChanged;

		public UdfDef()
		{
		}

		public UdfDef(string name)
			: base(name)
		{
		}

		/// <summary>
		/// Gets or sets the script of the function.
		/// </summary>
		public CalcDef FunctionBody
		{
			get { return _functionBody ?? (_functionBody = new CalcDef(this)); }
			set
			{
				_functionBody = value;
				if (_functionBody != null)
					_functionBody.SetParent(this);
				OnPropertyChanged("FunctionBody");
			}
		}

		/// <summary>
		/// Gets or sets the arguments of the function. Assigning new arguments lets the places that
		/// call the function bring their argument values in line.
		/// </summary>
		public UdfArgumentDefCollection FunctionArguments
		{
			get { return _functionArguments ?? (_functionArguments = new UdfArgumentDefCollection(this)); }
			set
			{
				_functionArguments = value;
				if (_functionArguments != null)
					_functionArguments._itemParent = this;
				RuleApplicationDef ruleApp = GetRuleApp();
				if (ruleApp != null)
					ruleApp.HandleRuleRefactor(new UdfArgumentsRefactorEventArgs(this));
				OnFunctionArgumentsChanged(new RuleRepositoryDefChangeEventArgs(this));
			}
		}

		/// <summary>
		/// Gets or sets the type of the value the function returns (DataType.None for none).
		/// </summary>
		public UdfTypeInfo ReturnTypeInfo
		{
			get { return _returnTypeInfo ?? (_returnTypeInfo = new UdfTypeInfo()); }
			set
			{
				_returnTypeInfo = value;
				OnReturnTypeInfoChanged(new RuleRepositoryDefChangeEventArgs(this));
			}
		}

		/// <summary>
		/// Gets or sets whether a call of the function is taken to change any field.
		/// </summary>
		[XmlAttribute]
		public bool RuleWriteAll { get; set; }

		/// <summary>
		/// The fields a call of the function changes, when not <see cref="RuleWriteAll"/>.
		/// </summary>
		public RuleWriteInfo[] RuleWriteInfos
		{
			get { return _ruleWriteInfos; }
			set { _ruleWriteInfos = value ?? new RuleWriteInfo[0]; }
		}

		/// <summary>
		/// Event raised after the return type has been assigned.
		/// </summary>
		public event RuleRepositoryDefChangeEventHandler ReturnTypeInfoChanged
		{
			add { _returnTypeInfoChanged += value; }
			remove { _returnTypeInfoChanged -= value; }
		}

		/// <summary>
		/// Event raised after the arguments have been assigned.
		/// </summary>
		public event RuleRepositoryDefChangeEventHandler FunctionArgumentsChanged
		{
			add { _functionArgumentsChanged += value; }
			remove { _functionArgumentsChanged -= value; }
		}

		protected virtual void OnReturnTypeInfoChanged(RuleRepositoryDefChangeEventArgs e)
		{
			if (_returnTypeInfoChanged != null)
				_returnTypeInfoChanged(this, e);
		}

		protected virtual void OnFunctionArgumentsChanged(RuleRepositoryDefChangeEventArgs e)
		{
			if (_functionArgumentsChanged != null)
				_functionArgumentsChanged(this, e);
		}

		[XmlIgnore]
		public override RuleRepositoryDefCollection ParentCollection
		{
			get
			{
				UdfLibraryDef library = Parent as UdfLibraryDef;
				return library == null ? null : library.UserDefinedFunctions;
			}
		}

		public override RuleRepositoryDefCollection GetChildCollection(Type collectionMemberType)
		{
			if (IxbeLix.Common.Utilities.ReflectionUtils.IsOrIsSubclassOf(typeof(UdfArgumentDef), collectionMemberType))
				return FunctionArguments;
			throw new ApplicationException("Unsupported type: " + collectionMemberType.Name);
		}

		public override RuleRepositoryDefCollection[] GetAllChildCollections()
		{
			return new RuleRepositoryDefCollection[] { FunctionArguments };
		}
	}
}
