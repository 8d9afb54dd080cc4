using System;
using System.ComponentModel;
using System.Collections.Generic;

namespace IxbeLix.Repository.EndPoints.Overrides
{
	/// <summary>
	/// Runtime override that replaces a file-based XOML workflow with one that points at a
	/// different file.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	[Serializable]
	public class FileBasedXomlWorkflowDefOverrideInfo : OverrideInfo
	{
		string _xmlPath;

		/// <summary>
		/// Specifies the type of RuleRepositoryDef.  Meant to be used by subclass authors to indicate a specific known type.
		/// </summary>
		[Browsable(false)]
		public override EndPointType EndPointType
		{
			get { return EndPointType.Workflow; }
		}

		/// <summary>
		/// Applies current values to the supplied object.
		/// </summary>
		public override EndPointDef BuildEndPointDef(EndPointDef sourceEndPointDef)
		{
			#region Validate Arguments

			// Returns null for anything that is not a workflow using a file-based XOML source.
			if (!(sourceEndPointDef is WorkflowDef))
				return null;
			
			var asWorkflowDef = sourceEndPointDef as WorkflowDef;
			if (asWorkflowDef.WorkflowSource == null ||
			    !(asWorkflowDef.WorkflowSource is WorkflowDef.FileBasedXomlWorkflowSourceDef))
				return null;
			#endregion
			//No 'typed' version of "BuildEndPointDef", so we have to clone it and change the path.

			WorkflowDef workflowDef = new WorkflowDef
			                               {
			                               	Name = sourceEndPointDef.Name,
			                               	WorkflowSource = new WorkflowDef.FileBasedXomlWorkflowSourceDef()
			                               };
			(workflowDef.WorkflowSource as WorkflowDef.FileBasedXomlWorkflowSourceDef).XomlFilePath = this._xmlPath;
			// Only the name and file path are carried over from the source definition.
			return workflowDef;
		}

		#region Properties

		[Category("Override Settings"), Description("Path to XOML.")]
		public string XomlPath
		{
			// Never returns null, so Validate's empty check covers an unset path as well.
			get { return this._xmlPath == null ? string.Empty : this._xmlPath; }
			set
			{
				if (this._xmlPath != value)
				{
					this._xmlPath = value;
					OnPropertyChanged("XomlPath");
				}
			}
		}

		#endregion

		public override bool Validate(List<string> messages)
		{
			bool isValid = true;
			if (string.IsNullOrEmpty(this.XomlPath))
			{
				messages.Add("XOML path cannot be empty.");
				isValid = false;
			}
			return isValid;
		}

		#region Constructors
		public FileBasedXomlWorkflowDefOverrideInfo()
		{

		}
		#endregion
	}
}
