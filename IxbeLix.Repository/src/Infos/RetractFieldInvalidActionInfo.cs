/*
 * Represents an action that retracts a field-invalid mark set by an earlier action, linked through
 * SourceMarkInvalidActionInfo. The icon and both target field evaluations come from that source,
 * so it must be assigned before TargetFieldEvalInfo or TargetIsInvalidFieldEvalInfo is read, or
 * the getters throw a NullReferenceException. Build gives the action a Boolean type and compiles
 * an evaluation that fetches the element to retract from the source.
 */
namespace IxbeLix.Repository.Infos
{
    using System;
    using Builders;

    internal class RetractFieldInvalidActionInfo :
		ActionInfo,
		IRetractFieldInvalidActionInfo
	{
		protected override void Initialize()
		{
			base.Initialize();
		}

		public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
			base.AppendInfoUsages(infoUsageTable);
        }

        #region IRetractFieldInvalidActionInfo Members

        ISetFieldInvalidActionInfo IRetractFieldInvalidActionInfo.SourceMarkInvalidActionInfo
        {
            get { return SourceMarkInvalidActionInfo; }
        }

        IEvalInfo IRetractFieldInvalidActionInfo.ElementReferenceToRetractEvalInfo
        {
            get { return ElementReferenceToRetractEvalInfo; }
        }
        #endregion // IRetractFieldInvalidActionInfo Members


        public SetFieldInvalidActionInfo SourceMarkInvalidActionInfo { get; set; }
        public EvalInfo ElementReferenceToRetractEvalInfo { get; set; }

		protected override string GetIconName()
		{
			// Without a linked source no icon name is returned.
			if (this.SourceMarkInvalidActionInfo != null)
				return this.SourceMarkInvalidActionInfo.TreeIconName;

			return null;
		}
		#region Code generation and build

		#region Properties
		IEvalInfo IRetractFieldInvalidActionInfo.TargetFieldEvalInfo
		{
			get { return TargetFieldEvalInfo; }
		}
		IEvalInfo IRetractFieldInvalidActionInfo.TargetIsInvalidFieldEvalInfo
		{
			get { return TargetIsInvalidFieldEvalInfo; }
		}

		public EvalInfo TargetFieldEvalInfo
		{
			get
			{
				return this.SourceMarkInvalidActionInfo.TargetFieldEvalInfo;
			}
		}
		public EvalInfo TargetIsInvalidFieldEvalInfo
		{
			get
			{
				return this.SourceMarkInvalidActionInfo.TargetIsInvalidFieldEvalInfo;
			}
		}

		#endregion

		protected override void Build(BuildEngine engine, BuildTaskFrame taskFrame)
		{
			base.Build(engine, taskFrame);
			this.DataType = engine.DataTypes.Boolean;


			FunctionId = FunctionIds.RetractFieldInvalidActionFunction;

			var source = this.SourceMarkInvalidActionInfo;
			// The element evaluation depends only on the source action; nothing else is compiled
			// here.
			this.ElementReferenceToRetractEvalInfo = engine.BuildEvalToGetElement(source);
		}

		#endregion
	}
}
