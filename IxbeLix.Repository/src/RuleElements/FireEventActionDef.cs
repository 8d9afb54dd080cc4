using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using IxbeLix.Repository.Attributes;

namespace IxbeLix.Repository.RuleElements
{
	/// <summary>
	/// Represents an action that fires a named event with arguments.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class FireEventActionDef : RuleActionDef
	{
		private string _eventName;
		private FireEventActionArgDefCollection _arguments;

		public FireEventActionDef()
		{
		}

		public FireEventActionDef(string name)
			: base(name)
		{
		}

		[XmlAttribute]
		public override RuleActionType RuleActionType
		{
			get { return RuleActionType.FireEvent; }
		}

		[ModelProperty]
		public string EventName
		{
			get { return _eventName; }
			set
			{
				if (_eventName == value)
					return;
				_eventName = value;
				OnPropertyChanged("EventName");
			}
		}		public FireEventActionArgDefCollection Arguments
		{
			get { return _arguments ?? (_arguments = new FireEventActionArgDefCollection(this)); }
			set
			{
				// No equality check or change notification here. Items of the assigned collection
				// are parented to this action. Null makes the next read create an empty one.
				_arguments = value;
				if (_arguments != null)
					_arguments._itemParent = this;
			}
		}		public override RuleRepositoryDefCollection[] GetAllChildCollections()
		{
			// Arguments is created on demand, so the array never holds null.
			return new RuleRepositoryDefCollection[] { Arguments };
		}

		internal override void HandleRuleRefactor(RuleRefactorEventArgs e)
		{
			// Each argument's value expression is refactored before the versions are.
			foreach (FireEventActionArgDef argument in Arguments)
				ChangeCalcExpressionAsNeeded(argument.ArgValue, e);
			foreach (RuleElementVersion version in Versions)
				version.HandleRuleRefactor(e);
		}
	}
}
