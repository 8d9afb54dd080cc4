/*
 * Checks an action that assigns a default value to a target, where both evaluations arrive already
 * built instead of being compiled from text. Build only verifies that both are present and that
 * their types fit for assignment, and it records any failure on the DefaultValue property.
 * AppendInfoUsages records the value as consumed and the target as updated, and ShowInExecutionLog
 * keeps the action out of the execution log.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using IxbeLix.Repository;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Repository.Infos.Loaders;
using IxbeLix.Runtime.Tracing.Events;
using IxbeLix.Runtime.Tracing.Frames;

namespace IxbeLix.Repository.Infos
{
    #region Interface

    internal partial interface ITrySetDefaultValueActionInfo : IActionInfo
    {
    }

    #endregion Interface

    #region Info Object
    internal class TrySetDefaultValueActionInfo : ActionInfo, ITrySetDefaultValueActionInfo
    {
        #region Info Object members
        protected override void Initialize()
        {
            base.Initialize();
        }
        public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
        {
            base.AppendInfoUsages(infoUsageTable);
            infoUsageTable.AddUsage(this, InfoUsageType.Consumes, this.ValueEvalInfo);
            infoUsageTable.AddUsage(this, InfoUsageType.Updates, this.TargetEvalInfo);
        }
        #endregion Info Object members

        #region Action Info members

        IEvalInfo ITrySetDefaultValueActionInfo.TargetEvalInfo
        {
            get { return this.TargetEvalInfo; }
        }

        IEvalInfo ITrySetDefaultValueActionInfo.ValueEvalInfo
        {
            get { return this.ValueEvalInfo; }
        }

        [InternalOnly]
        public EvalInfo TargetEvalInfo { get; set; }

        [InternalOnly]
        public EvalInfo ValueEvalInfo { get; set; }

        protected override string GetIconName()
        {
            return "SetValue";
        }
        #endregion Action Info members

        #region Logic Info Members

        public override IEnumerable<LogicDebugItem> GetLogicDebugItems()
        {
            return base.GetLogicDebugItems()
                .Union(new[]
                {
                    new LogicDebugItem("TargetEvalInfo", TargetEvalInfo),
                    new LogicDebugItem("ValueEvalInfo", ValueEvalInfo)
                });
        }
        #endregion Logic Info Members

        #region Info Object build members

        protected override void Build(BuildEngine engine, BuildTaskFrame taskFrame)
        {
            base.Build(engine, taskFrame);

            this.DataType = engine.DataTypes.Boolean;
            this.FunctionId = FunctionIds.TrySetDefaultValueFunction;

            try
            {
                // Nothing in this class assigns these evaluations, so they must be set before
                // Build. A missing one is reported as an internal authoring error instead of being
                // thrown out of Build.
                if (TargetEvalInfo == null || ValueEvalInfo == null)
                {
                    throw new BuildException(AuthoringErrorMessages.Factory.AdhocErrorMessage("Internal error: default value not available"));
                }
                // Uses the same type check as SetValueActionInfo, with failures recorded on
                // DefaultValue.
                engine.EnsureEvalTypesForSetValue(this.TargetEvalInfo, this.ValueEvalInfo);
            }
            catch (BuildException bex)
            {
                engine.RecordAuthoringError(this, "DefaultValue", bex);
            }
        }

        public override string ToString()
        {
            // A null value prints as <null>, while a null target formats as an empty string.
            return string.Format("{0} (set {1} to {2})", base.ToString(), this.TargetEvalInfo, this.ValueEvalInfo == null ? "<null>" : this.ValueEvalInfo.ToString());
        }

        #endregion Info Object build members

        /// <summary>
        /// Always false, which hides this action from the execution log.
        /// </summary>
        public override bool ShowInExecutionLog
        {
            get { return false; }
        }
    }
    #endregion Info Object
}
