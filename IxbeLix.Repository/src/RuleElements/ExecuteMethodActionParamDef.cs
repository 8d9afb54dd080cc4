using System;
using System.ComponentModel;
using System.Reflection;
using System.Xml.Serialization;
using IxbeLix.Repository.Attributes;
using IxbeLix.Repository.Differences;
using IxbeLix.Shared;

namespace IxbeLix.Repository.RuleElements
{
	/// <summary>
	/// Encapsulates the metadata that describes an execute method parameter.
	/// </summary>
	[Serializable]
	[XmlType (Namespace=RuleRepositorySchemaDef.Namespace)]
	public class ExecuteMethodActionParamDef : RuleRepositoryDefBase
	{
		private string _argName;
		private CalcDef _argValue;
		private string _fullTypeName;
		private string _fullDisplayTypeName;
		private bool _isOut;
		private string _assemblyName;
		#region Constructors
		/// <summary>
		/// Creates a new instance of ExecuteMethodActionParamDef.
		/// </summary>
		public ExecuteMethodActionParamDef(){}

		/// <summary>
		/// Creates a new instance of ExecuteMethodActionParamDef.
		/// </summary>
		/// <param name="argExpression">An expression that references a field in the rule set or defines how to compute the value of the parameter.</param>
		/// <param name="argName">The name of the parameter.</param>
		/// <param name="fullTypeName">The type of the parameter.</param>
		/// <param name="fullDisplayTypeName">The display name of the type of the parameter.</param>
		/// <param name="assemblyName">The assembly where the type is stored.</param>
		/// <param name="isOut">true if the parameter is an out parameter; otherwise, false.</param>
		public ExecuteMethodActionParamDef(string argExpression, string argName, string fullTypeName, string fullDisplayTypeName, string assemblyName, bool isOut)
		{
			// Setting ArgName also sets Name, so the parameter is found by either in TryGetValue.
			ArgName = argName;
			FullTypeName = fullTypeName;
			FullDisplayTypeName = fullDisplayTypeName;
			AssemblyName = assemblyName;
			IsOut = isOut;
			// Reading ArgValue creates the CalcDef with this as parent before the expression is
			// stored.
			ArgValue.FormulaText = argExpression;
		}
		/// <summary>
		/// Creates a new instance of ExecuteMethodActionParamDef, when the type is an .NET framework type.
		/// </summary>
		/// <param name="argExpression">An expression that references a field in the rule set or defines how to compute the value of the parameter.</param>
		/// <param name="argName">The name of the parameter.</param>
		/// <param name="fullTypeName">The type of the parameter.</param>
		/// <param name="assemblyName">The assembly where the type is stored.</param>
		public ExecuteMethodActionParamDef(string argExpression, string argName, string fullTypeName, string assemblyName)
			: this(argExpression, argName, fullTypeName, null, assemblyName, false)
		{
		}

		/// <summary>
		/// Creates a new instance of ExecuteMethodActionParamDef.
		/// </summary>
		/// <param name="argExpression">An expression that references a field in the rule set or defines how to compute the value of the parameter.</param>
		/// <param name="argName">The name of the parameter.</param>
		/// <param name="type">The type of the parameter.</param>
		public ExecuteMethodActionParamDef(string argExpression, string argName, Type type)
			: this(argExpression, argName, type.FullName, null, type.GetTypeInfo().Assembly.GetName().Name, false)
		{ }

		/// <summary>
		/// Please use the overloaded constructors that require type information.
		/// </summary>
		/// <param name="argExpression">An expression that references a field in the rule set or defines how to compute the value of the parameter.</param>
		/// <param name="argName">The name of the parameter.</param>
		[Obsolete("Please use the overloaded constructors that require type information.", false)]
		public ExecuteMethodActionParamDef(string argExpression, string argName)
			: this(argExpression, argName, null, null)
		{ }

		/// <summary>
		/// Please use the overloaded constructors that require type information.
		/// </summary>
		/// <param name="argExpression">An expression that references a field in the rule set or defines how to compute the value of the parameter.</param>
		[Obsolete("Please use the overloaded constructors that require type information.", true)]
		public ExecuteMethodActionParamDef(string argExpression)
		{
			// Always throws; the attribute also stops any call at compile time.
			throw new NotSupportedException();
		}
		#endregion Constructors

		#region Internal Properties
		[EditorBrowsable( EditorBrowsableState.Never )]
		internal override RevisionsAndGuidOmission RevisionsAndGuidOmissionOmitted
		{
			// Revisions and guids are left out for parameters, so they may be reset on each save.
			get { return RevisionsAndGuidOmission.RevisionAndPublicRevision | RevisionsAndGuidOmission.Guid; }
		}

		#endregion Internal Properties

		#region Public Properties
		/// <summary>
		/// Standard repository's Def property.
		/// </summary>
		[XmlIgnore]
		public override bool IsTestableNode
		{
			get {return true;}
		}

		/// <summary>
		/// When used in UDFs, this is the name of the argument.
		/// </summary>
		public string ArgName
		{
			get {return _argName;}
			set
			{
				_argName = value; 
				// Keeps Name equal to the argument name so lookups by either field agree.
				Name = ArgName;
			}
		}

		/// <summary>
		/// The full type name of the parameter.
		/// </summary>
		public string FullTypeName
		{
			get { return _fullTypeName; }
			set
			{
				_fullTypeName = value;
			}
		}

		/// <summary>
		/// The full type name (including aliases) of the parameter.
		/// </summary>
		public string FullDisplayTypeName
		{
			// When no display name is set, the full type name is used.
			get { return (_fullDisplayTypeName == null ? FullTypeName : _fullDisplayTypeName); }
			set { _fullDisplayTypeName = value; }
		}

		/// <summary>
		/// Specifies whether the full display type name differs from the full type name.
		/// </summary>
		[XmlIgnore]
		[EditorBrowsable( EditorBrowsableState.Never )]
		public bool FullDisplayTypeNameSpecified
		{
			// Read by XML serialization to skip writing the display name when it equals the type
			// name; the setter is ignored on purpose.
			get { return FullDisplayTypeName != FullTypeName; }
			set { /* noop */ }
		}

		/// <summary>
		/// The name of the assembly where the type is stored.
		/// </summary>
		public string AssemblyName
		{
			get { return _assemblyName; }
			set
			{
				_assemblyName = value;
			}
		}

		/// <summary>
		/// The full type name of the parameter.
		/// </summary>
		[XmlIgnore]
		public string AssemblyQualifiedName
		{
			get
			{
				if( AssemblyName == null )
				{
					// "&" marks a by-reference type in reflection type names, for example
					// "System.Int32&,mscorlib".
					if (IsOut)
						return FullTypeName + "&";
						
					return FullTypeName;
				}
				if (IsOut)
					return FullTypeName + "&," + AssemblyName;
				return FullTypeName + "," + AssemblyName;
			}
		}

		/// <summary>
		/// The type name of the parameter.
		/// </summary>
		[XmlIgnore]
		public string TypeName
		{
			get
			{
				if( FullDisplayTypeName == null ) return null;

				// Keeps text after the last dot, so "System.Int32" gives "Int32"; a generic type
				// name with dots inside its type arguments is cut there instead.
				int last = FullDisplayTypeName.LastIndexOf(".");
				if (last < 0) return FullDisplayTypeName;

				return FullDisplayTypeName.Substring(last + 1);
			}
		}

		/// <summary>
		/// Gets/Sets whether the parameter is an out parameters. Out parameters are method
		/// parameters that are effectively passed in by-reference and assigned within the method body.
		/// </summary>
		public bool IsOut
		{
			get { return _isOut; }
			set { _isOut = value; }
		}

		/// <summary>
		/// The definition of an expression that defines how to compute the parameter's value.
		/// </summary>
		public CalcDef ArgValue
		{
			get
			{
				if( _argValue == null )
				{
					// Created on first read with this as parent, so ArgValue is never null to
					// callers.
					_argValue = new CalcDef(this);
				}
				return _argValue;
			}
			set
			{
				_argValue = value;
				if (_argValue != null)
				{
					// An assigned CalcDef is re-parented to this parameter.
					_argValue.SetParent(this);
				}
			}
		}

		/// <summary>
		/// The expression that defines how to compute the parameter's value.
		/// </summary>
		[XmlIgnore]
		public string ArgExpression
		{
			get {return ArgValue.FormulaText;}
			set
			{
				if( value != ArgValue.FormulaText )
				{
					ArgValue.FormulaText = value;
					OnPropertyChanged("ArgExpression");
				}
			}
		}
		#endregion Public Properties

		#region Protected Instance Methods 

		protected override bool FindModifiedDifferences(RuleRepositoryDefBase editedDef, RuleRepositoryDifferenceMessageCollection messages)
		{
			bool differenceFound = false;
			ExecuteMethodActionParamDef edefEdited = (ExecuteMethodActionParamDef)editedDef;
			if (ArgName != edefEdited.ArgName)
			{
				differenceFound = true;
				AddStandardChangeMessage(messages, "argument name", ArgName, edefEdited.ArgName);
			}
			// Compares short type names, so a namespace-only change is not reported.
			if (TypeName != edefEdited.TypeName)
			{
				differenceFound = true;
				AddStandardChangeMessage(messages, "type", TypeName, edefEdited.TypeName);
			}
			if (IsOut != edefEdited.IsOut)
			{
				differenceFound = true;
				AddStandardChangeMessage(messages, "'Is Out'", IsOut.ToString(), edefEdited.IsOut.ToString());
			}
			if (ArgValue.FormulaText != edefEdited.ArgValue.FormulaText)
			{
				differenceFound = true;
				AddStandardChangeMessage(messages, "value", ArgValue.FormulaText, edefEdited.ArgValue.FormulaText);
			}
			return differenceFound;
		}

		public override RuleTextSearchContext ContainsText(RuleTextSearchContext searchMode, string searchText, bool recurseIntoChildren)
		{
			RuleTextSearchContext retVal = base.ContainsText(searchMode, searchText, recurseIntoChildren);

			if ((searchMode & RuleTextSearchContext.Expressions) == RuleTextSearchContext.Expressions)
			{
				// Value Expression
				if(ArgValue.FormulaText.ToLower().IndexOf(searchText)>-1)
					retVal |= RuleTextSearchContext.Expressions;
			}

			return retVal;
		}

		#endregion Protected Instance Methods
	}
}
