using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using IxbeLix.Repository.Attributes;

namespace IxbeLix.Repository.RuleElements
{
	/// <summary>
	/// The value passed to one parameter of an executed SQL query.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class ExecuteSqlQueryActionParameterValueDef : RuleRepositoryDefBase
	{
		private string _argName;
		private DataType _paramType;
		/// <summary>
		/// Input is the default, so a parameter built with the parameterless constructor, or loaded
		/// without a direction, is an input.
		/// </summary>
		private SqlQueryParmDef.ParameterDirection _parameterDirection = SqlQueryParmDef.ParameterDirection.Input;
		private CalcDef _argValue;

		public ExecuteSqlQueryActionParameterValueDef()
		{
		}

		public ExecuteSqlQueryActionParameterValueDef(string argName, string argExpression, DataType paramType, SqlQueryParmDef.ParameterDirection parameterDirection)
		{
			// Set through the property so Name follows ArgName. Type and direction go straight to
			// the fields, so construction raises no change notifications.
			ArgName = argName;
			_paramType = paramType;
			_parameterDirection = parameterDirection;
			// ArgValue creates its CalcDef on first read, so the expression always lands in a
			// CalcDef parented to this parameter.
			ArgValue.FormulaText = argExpression;
		}

		/// <summary>
		/// The text of the value expression.
		/// </summary>
		[XmlIgnore]
		public string ArgExpression
		{
			get { return ArgValue.FormulaText; }
			set { ArgValue.FormulaText = value; OnPropertyChanged("ArgExpression"); }
		}

		[ModelProperty]
		public string ArgName
		{
			get { return _argName; }
			set
			{
				if (_argName == value)
					return;
				_argName = value;
				// Name mirrors ArgName: the loader matches the query's parameters on Name.
				Name = value;
				OnPropertyChanged("ArgName");
			}
		}		[ModelProperty]
		public DataType ParamType
		{
			get { return _paramType; }
			set
			{
				if (_paramType == value)
					return;
				_paramType = value;
				OnPropertyChanged("ParamType");
			}
		}		[ModelProperty]
		public SqlQueryParmDef.ParameterDirection ParameterDirection
		{
			get { return _parameterDirection; }
			set
			{
				if (_parameterDirection == value)
					return;
				_parameterDirection = value;
				OnPropertyChanged("ParameterDirection");
			}
		}		[ModelProperty]
		public CalcDef ArgValue
		{
			get { return _argValue ?? (_argValue = new CalcDef(this)); }
			set
			{
				// A reference check, so reassigning the same CalcDef does not detach it. Null is
				// allowed, and the next read creates a fresh empty CalcDef.
				if (ReferenceEquals(_argValue, value))
					return;
				_argValue?.SetParent(null);
				_argValue = value;
				_argValue?.SetParent(this);
				OnPropertyChanged("ArgValue");
			}
		}		public override RuleRepositoryDefBase[] GetAllRootItems()
		{
			return new RuleRepositoryDefBase[] { ArgValue };
		}
	}
}
