using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using IxbeLix.Repository.Attributes;

namespace IxbeLix.Repository.RuleElements
{
	/// <summary>
	/// Represents an action that executes a workflow end point.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class ExecuteWorkflowActionDef : RuleActionDef, IxbeLix.Repository.RuleFlow.IRuleFlowAction
	{
		private string _workflowEndPointName;
		private string _workflowTimeout;

		public ExecuteWorkflowActionDef()
		{
		}

		public ExecuteWorkflowActionDef(string name)
			: base(name)
		{
		}

		[XmlAttribute]
		public override RuleActionType RuleActionType
		{
			get { return RuleActionType.ExecuteWorkflow; }
		}

		/// <summary>
		/// The name of the workflow end point.
		/// </summary>
		[XmlAttribute, ModelProperty]
		public string WorkflowEndPointName
		{
			get { return _workflowEndPointName; }
			set
			{
				if (_workflowEndPointName == value)
					return;
				_workflowEndPointName = value;
				OnPropertyChanged("WorkflowEndPointName");
			}
		}

		[XmlIgnore, EditorBrowsable(EditorBrowsableState.Never)]
		public bool WorkflowEndPointNameSpecified
		{
			get { return !string.IsNullOrEmpty(_workflowEndPointName); }
			set { }
		}

		/// <summary>
		/// The execution timeout as text (a TimeSpan, e.g. "00:01:30"); empty for no timeout.
		/// </summary>
		[XmlAttribute]
		public string WorkflowTimeout
		{
			get { return _workflowTimeout; }
			set
			{
				if (_workflowTimeout == value)
					return;
				_workflowTimeout = value;
				OnPropertyChanged("WorkflowTimeout");
			}
		}

		[XmlIgnore, EditorBrowsable(EditorBrowsableState.Never)]
		public bool WorkflowTimeoutSpecified
		{
			get { return !string.IsNullOrEmpty(_workflowTimeout); }
			set { }
		}

		/// <summary>
		/// Gets whether an execution timeout is set.
		/// </summary>
		[XmlIgnore]
		public bool HasExecutionTimeout
		{
			get { return !string.IsNullOrEmpty(_workflowTimeout); }
		}

		/// <summary>
		/// Gets or sets the execution timeout.
		/// </summary>
		/// <exception cref="FormatException">The stored timeout is not a valid TimeSpan.</exception>
		[XmlIgnore]
		public TimeSpan ExecutionTimeout
		{
			get { return HasExecutionTimeout ? TimeSpan.Parse(_workflowTimeout, System.Globalization.CultureInfo.InvariantCulture) : TimeSpan.Zero; }
			set { WorkflowTimeout = value.ToString("c", System.Globalization.CultureInfo.InvariantCulture); }
		}
	}
}
