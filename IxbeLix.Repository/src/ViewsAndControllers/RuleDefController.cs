/*
 * Keeps a model object and a view object in step by copying the members marked with
 * ModelPropertyAttribute between them, using the model's runtime type to pick those members. Load
 * copies from the model into the view. Save copies from the view back into the model, records that
 * a save happened and reports whether the model is valid. Both need a non-null view. Each one sets
 * its own in-progress flag for the length of the copy and clears it in a finally block, so a
 * second call made during the copy throws.
 */
using System;
using System.ComponentModel;
using System.Runtime.Versioning;
using System.Web.Services.Description;
using System.Xml.Schema;
using System.Xml.Serialization;
using IxbeLix.Common;
using IxbeLix.Common.Exceptions;
using IxbeLix.Common.Utilities;
using IxbeLix.Common.Xml.Schema.Xsd;
using IxbeLix.Repository.Attributes;
using IxbeLix.Repository.EndPoints;
using IxbeLix.Repository.ViewsAndControllers.WebService;
using IxbeLix.Repository.SchemaOperations;
using System.Security.Policy;



namespace IxbeLix.Repository.ViewsAndControllers
{
	[Serializable]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public abstract class RuleDefController
	{
		/// <summary>
		/// The model is required, but the view may be null, as WebServiceDefController passes it;
		/// with a null view, Load and Save throw instead of copying.
		/// </summary>
		public RuleDefController(RuleRepositoryDefBase model, object view)
		{
			if (model == null)
				throw new RuleException("Non-null model is required.");
			this._model = model;
			this._view = view;
		}

		public virtual RuleRepositoryDefBase Model
		{
			get { return _model; }
		}
		private readonly RuleRepositoryDefBase _model;

		public bool OnLoadInProgress
		{
			get { return _onLoadInProgress; }
		}
		private bool _onLoadInProgress;

		public bool OnSaveInProgress
		{
			get { return _onSaveInProgress; }
		}
		private bool _onSaveInProgress;

		public bool OnLoadOrOnSaveInProgress
		{
			get { return OnLoadInProgress || OnSaveInProgress; }
		}

		public virtual object View
		{
			get { return _view; }
		}
		private object _view;

		public virtual void Load()
		{
			if (OnLoadInProgress)
				throw new RuleRepositoryException("Load already in progress");
			if (_view == null)
				throw new RuleException("view not initialized, cannot Load");
			this._onLoadInProgress = true;
			try
			{
				// Copies in the model-to-view direction, and the members come from the model's
				// runtime type, not from the view's type.
				ReflectionUtils.CopyMarkedFieldsAndProperties(typeof(ModelPropertyAttribute), this._model.GetType(), this._model, this._view);
				this._model.GetInvalidMessagesList();
			}
			finally
			{
				// The flag is cleared even when the copy throws, so a failed load does not block
				// every later Load.
				this._onLoadInProgress = false;
			}
		}
		public virtual bool Save()
		{
			if (OnSaveInProgress)
				throw new RuleRepositoryException("Save already in progress");
			if (_view == null)
				throw new RuleException("view not initialized, cannot Save");
			this._onSaveInProgress = true;
			try
			{
				// Copies in the view-to-model direction, the reverse of Load.
				ReflectionUtils.CopyMarkedFieldsAndProperties(typeof(ModelPropertyAttribute), this._model.GetType(), this._view, this._model);
				this.IsAlreadySavedState = true;
				// Returns true only when the model reports zero invalid messages after taking the
				// view's values.
				return this._model.GetInvalidMessagesList().Length == 0;
			}
			finally
			{
				this._onSaveInProgress = false;
			}
		}

		/// <summary>
		/// Set by Save; XmlSchemaDefController.Apply clears it so that the shared Apply path saves
		/// the view once more.
		/// </summary>
		internal protected bool IsAlreadySavedState;
		public virtual bool IsAlreadySaved
		{
			get { return this.IsAlreadySavedState; }
		}
	}
}
