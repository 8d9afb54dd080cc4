/*
 * Turns a refresh-fields action definition into a buildable action that holds one element
 * evaluation per named target field, plus a recurse flag. The nested loader copies the field names
 * into a private list, and Build later compiles each name and adds the result to a target field
 * collection. That collection keeps a cached read-only view for the interface. On every change, it
 * drops the cache and sets the owner's TargetFields_HasMembers flag.
 */
#region Using Directives

using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Repository.Infos.Loaders;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Runtime.Tracing.Events;
using IxbeLix.Runtime.Tracing.Frames;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Services.Protocols;

#endregion

namespace IxbeLix.Repository.Infos
{
	#region TargetFieldsInfo Collection Classes

	internal class ReadOnlyRefreshFieldsActionInfoTargetFieldsCollection : ReadOnlyInfoCollection<IEvalInfo>, IRefreshFieldsActionInfoTargetFieldsCollection
	{
		internal ReadOnlyRefreshFieldsActionInfoTargetFieldsCollection(List<IEvalInfo> inner)
			: base(inner)
		{
		}
	}

	internal class RefreshFieldsActionInfoTargetFieldsCollection : InfoCollection<EvalInfo, IEvalInfo>
	{
		public RefreshFieldsActionInfo RefreshFieldsActionInfo { get; private set; }
		public RefreshFieldsActionInfoTargetFieldsCollection(RefreshFieldsActionInfo parentInfo)
			: base(parentInfo.Provider, null)
		{
			RefreshFieldsActionInfo = parentInfo;
		}

		/// <summary>
		/// Built lazily from ToReadOnlyList on the first read of ReadOnly and reused until the
		/// collection changes.
		/// </summary>
		private ReadOnlyRefreshFieldsActionInfoTargetFieldsCollection _readOnlyCopy;

		public ReadOnlyRefreshFieldsActionInfoTargetFieldsCollection ReadOnly
		{
			get
			{
				if (_readOnlyCopy == null)
				{
					_readOnlyCopy = new ReadOnlyRefreshFieldsActionInfoTargetFieldsCollection(ToReadOnlyList());
				}
				return _readOnlyCopy;
			}
		}

		/// <summary>
		/// Runs on every change without looking at its kind, so the next ReadOnly read builds a
		/// fresh view and TargetFields_HasMembers becomes true.
		/// </summary>
		protected override void _onCollectionChanged(System.ComponentModel.CollectionChangeEventArgs args)
		{
			RefreshFieldsActionInfo.TargetFields_HasMembers = true;
			_readOnlyCopy = null;
			base._onCollectionChanged(args);
		}
	}
	#endregion

	internal class RefreshFieldsActionInfo : ActionInfo, IRefreshFieldsActionInfo
    {
		private RefreshFieldsActionInfoTargetFieldsCollection _targetFields;

		#region Constructors

		protected override void Initialize()
		{
			base.Initialize();

			// TargetFields stays null until Initialize runs; the collection takes this info for
			// its provider and its back reference.
			_targetFields = new RefreshFieldsActionInfoTargetFieldsCollection(this);
		}

		#endregion

		#region Info Support Methods

		public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
			base.AppendInfoUsages(infoUsageTable);

			// Each built target field evaluation is recorded as consumed.
			infoUsageTable.AddUsage(this, InfoUsageType.Consumes, TargetFields.Cast<IInfo>());
		}
		#endregion

		#region IRefreshFieldsActionInfo implementation
		IRefreshFieldsActionInfoTargetFieldsCollection IRefreshFieldsActionInfo.TargetFields => TargetFields.ReadOnly;

		public bool Recurse { get; set; }
        public RefreshFieldsActionInfoTargetFieldsCollection TargetFields => _targetFields;
        public bool TargetFields_HasMembers { get; set; }
        #endregion

        #region Info Display Properties

        protected override string GetIconName()
            { return "Refresh"; }

		#endregion

		#region Build and Check Support Methods
		/// <summary>
		/// For each name left by the loader, this evaluates the name in the action's context,
		/// converts it to an element evaluation, and adds the result under the TargetField error
		/// key. With no names, nothing is added.
		/// </summary>
		protected override void Build(BuildEngine engine, BuildTaskFrame taskFrame)
        {
            base.Build(engine, taskFrame);

            DataType = engine.DataTypes.Boolean;
            FunctionId = FunctionIds.RefreshFieldsActionFunction;

            foreach (var targetFieldGroup in _targetFieldNames)
            {
                // Copied so the lambda captures this iteration's name.
                var targetFieldGroupCopy = targetFieldGroup;
                TargetFields.Add(engine.BuildEvalInfoWithErrorCheck(taskFrame, this,
                    "TargetField",
                    // buildTargetFieldAction
                    () =>
                    {
                        return engine.BuildEvalToElement(
                            engine.BuildEvalInfo(taskFrame, this, targetFieldGroupCopy)
                        );
                    }));
            }
        }

        #endregion

        /// <summary>
        /// Filled only by the loader and read only by Build.
        /// </summary>
        private readonly List<string> _targetFieldNames = new List<string>();

		internal class RefreshFieldsActionDefLoader
        {
			public static void LoadRefreshFieldsActionDef(LogicDefLoadContext loadContext, RefreshFieldsActionDef actionDef)
            {
				// A failed optimization check stops loading before any info is added.
				if (!loadContext.InfoLoadEngine.AuthoringErrorCheckers.Ensure_ActionIsNotUnderOptimized(loadContext, actionDef))
					return;

				var refreshFieldsActionInfo = loadContext.AddChildInfo<RefreshFieldsActionInfo>(actionDef);
				refreshFieldsActionInfo.Recurse = actionDef.IncludeChildren;

				// A null FieldNames leaves the list empty, so Build adds no target fields;
				// duplicate names are copied as they come.
				if (actionDef.FieldNames != null)
                {
                    foreach (var fieldGroup in actionDef.FieldNames)
                    {
                        refreshFieldsActionInfo._targetFieldNames.Add(fieldGroup);
                    }
                }
            }
        }
    }
}
