/*
 * Represents an action that retracts a notification raised by an earlier action, held as a general
 * LogicInfo in SourceFireNotificationActionInfo. The icon comes from that source when one is set,
 * and Build gives the action a Boolean type and compiles an evaluation that fetches the element to
 * retract from it.
 */
namespace IxbeLix.Repository.Infos
{
	using System;
	using Builders;
	using Loaders;

	internal class RetractNotificationActionInfo :
		ActionInfo,
		IRetractNotificationActionInfo
	{
		protected override void Initialize()
		{
			base.Initialize();
		}

		public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
			base.AppendInfoUsages(infoUsageTable);
        }

        #region IRetractNotificationActionInfo Members

        ILogicInfo IRetractNotificationActionInfo.SourceFireNotificationActionInfo
        {
            get { return SourceFireNotificationActionInfo; }
        }

        IEvalInfo IRetractNotificationActionInfo.ElementReferenceToRetractEvalInfo
        {
            get { return ElementReferenceToRetractEvalInfo; }
        }
        #endregion // IRetractNotificationActionInfo Members


        public LogicInfo SourceFireNotificationActionInfo { get; set; }
        public EvalInfo ElementReferenceToRetractEvalInfo { get; set; }

		protected override string GetIconName()
		{
			if (this.SourceFireNotificationActionInfo != null)
				return this.SourceFireNotificationActionInfo.TreeIconName;

			return null;
		}

		#region Code generation and build

		protected override void Build(BuildEngine engine, BuildTaskFrame taskFrame)
		{
			base.Build(engine, taskFrame);
			this.DataType = engine.DataTypes.Boolean;

			FunctionId = FunctionIds.RetractNotificationActionFunction;

			var source = this.SourceFireNotificationActionInfo;
			// The source is passed as it stands; its element evaluation is all this action needs
			// compiled.
			this.ElementReferenceToRetractEvalInfo = engine.BuildEvalToGetElement(source);
		}

		#endregion
	}
}
