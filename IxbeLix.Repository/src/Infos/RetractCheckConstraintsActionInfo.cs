/*
 * Represents an action that retracts the effect of an earlier check-constraints action, linked
 * through SourceCheckConstraintsActionInfo. The icon and both target field evaluations are read
 * from that source, so it must be set before TargetFieldEvalInfo or TargetIsInvalidFieldEvalInfo
 * is read, or those getters throw a NullReferenceException. Build marks the action Boolean and
 * compiles an evaluation that fetches the element to retract from the source action.
 */
namespace IxbeLix.Repository.Infos
{
    using System;
    using Builders;
    using Loaders;

	internal class RetractCheckConstraintsActionInfo :
		ActionInfo,
		IRetractCheckConstraintsActionInfo
	{
		protected override void Initialize()
		{
			base.Initialize();
		}

		public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
			base.AppendInfoUsages(infoUsageTable);
        }

        #region IRetractCheckConstraintsActionInfo Members

        ICheckConstraintsActionInfo IRetractCheckConstraintsActionInfo.SourceCheckConstraintsActionInfo
        {
            get { return SourceCheckConstraintsActionInfo; }
        }

        IEvalInfo IRetractCheckConstraintsActionInfo.ElementReferenceToRetractEvalInfo
        {
            get { return ElementReferenceToRetractEvalInfo; }
        }
        #endregion // IRetractCheckConstraintsActionInfo Members


        public CheckConstraintsActionInfo SourceCheckConstraintsActionInfo { get; set; }
        public EvalInfo ElementReferenceToRetractEvalInfo { get; set; }

		protected override string GetIconName()
		{
			// With no source linked the action has no icon name.
			if (this.SourceCheckConstraintsActionInfo != null)
				return this.SourceCheckConstraintsActionInfo.TreeIconName;

			return null;
		}

		#region Code generation and build

		#region Properties
		IEvalInfo IRetractCheckConstraintsActionInfo.TargetFieldEvalInfo
		{
			get { return TargetFieldEvalInfo; }
		}
		IEvalInfo IRetractCheckConstraintsActionInfo.TargetIsInvalidFieldEvalInfo
		{
			get { return TargetIsInvalidFieldEvalInfo; }
		}

		public EvalInfo TargetFieldEvalInfo
		{
			get
			{
				return this.SourceCheckConstraintsActionInfo.TargetFieldEvalInfo;
			}
		}
		public EvalInfo TargetIsInvalidFieldEvalInfo
		{
			get
			{
				return this.SourceCheckConstraintsActionInfo.TargetIsInvalidFieldEvalInfo;
			}
		}

		#endregion

		protected override void Build(BuildEngine engine, BuildTaskFrame taskFrame)
		{
			base.Build(engine, taskFrame);
			this.DataType = engine.DataTypes.Boolean;

			FunctionId = FunctionIds.RetractCheckConstraintsActionFunction;

            // Built from the source action alone; this action has no expressions of its own to
            // compile.
            this.ElementReferenceToRetractEvalInfo = engine.BuildEvalToGetElement(this.SourceCheckConstraintsActionInfo);
		}

		#endregion
	}
}
