/*
 * A trace token whose content comes from the evaluation held in PlaceholderEvalInfo; TokenType is
 * Placeholder. AppendInfoUsages only forwards to the empty base, so this class does not record
 * that evaluation as a usage.
 */
namespace IxbeLix.Repository.Infos
{
	#region Using Directives

	using System;
	using System.Security;
	using IxbeLix.Repository;
	using IxbeLix.Repository.Infos;
	using IxbeLix.Repository.Infos.Builders;
	using IxbeLix.Repository.Vocabulary;
		using IxbeLix.Repository.RuleElements;

	using IxbeLix.Runtime.Tracing.Events;
	using IxbeLix.Runtime.Tracing.Frames;
	
	#endregion

	internal sealed class TraceTokenPlaceholderInfo : TraceTokenInfo, ITraceTokenPlaceholderInfo
	{
		#region Public Properties
		
		
		public EvalInfo PlaceholderEvalInfo {
			get;
			set;
		}
	
		#endregion

		#region Enum Accessors
		public override TraceTokenType TokenType {
			get { return TraceTokenType.Placeholder; }
		}

		#endregion

		#region Explicit IInfoMethods
		protected override void Initialize()
		{
			base.Initialize();
		}

		public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
			base.AppendInfoUsages(infoUsageTable);
		}
		#endregion
	}
}
