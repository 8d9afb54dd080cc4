/*
 * A trace token made of fixed text: TokenType is Literal and the text sits in Literal. The
 * debugger shows it as "LiteralTraceToken: " followed by that text. Initialize and
 * AppendInfoUsages only forward to the empty base, so this token records no usages.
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

	[System.Diagnostics.DebuggerDisplay("LiteralTraceToken: {Literal}")]
	internal sealed class TraceTokenLiteralInfo : TraceTokenInfo, ITraceTokenLiteralInfo
	{
		#region Public Properties
		public string Literal {
			get;
			set;
		}
	
		#endregion

		#region Enum Accessors
		public override TraceTokenType TokenType {
			get { return TraceTokenType.Literal; }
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
