using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using IxbeLix.Repository.Attributes;

namespace IxbeLix.Repository.RuleElements
{
	/// <summary>
	/// An argument of a fired event: a name with the expression of its value.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class FireEventActionArgDef : RuleRepositoryDefBase
	{
		private string _argName;
		private CalcDef _argValue;

		public FireEventActionArgDef()
		{
		}

		[ModelProperty]
		public string ArgName
		{
			// ArgName is kept apart from Name, so setting it leaves Name unchanged.
			get { return _argName; }
			set
			{
				if (_argName == value)
					return;
				_argName = value;
				OnPropertyChanged("ArgName");
			}
		}		[ModelProperty]
		public CalcDef ArgValue
		{
			get { return _argValue ?? (_argValue = new CalcDef(this)); }
			set
			{
				// The same instance is ignored so it is not detached. Null is allowed, and the
				// next read makes a new CalcDef parented here.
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
