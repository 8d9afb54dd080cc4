/*
 * Literal expression nodes for GUID, null, string, date-time, date and decimal values. An abstract
 * base marks each of them as literal and builds trace detail from the subclass's GetValueAsString
 * text together with the traced frame's recorded result. Each subclass supplies only its stored
 * value, its expression text and its bare string form. The two texts differ: expression text adds
 * quotes or # delimiters so it reads back as a literal, while the value string carries neither.
 */
using System;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Tracing.Events;
using System.Xml.Serialization;
using System.Diagnostics;
using IxbeLix.Runtime.Tracing.Frames;
using System.IO;

namespace IxbeLix.Repository.Infos
{
	[DebuggerDisplay("{ToDebuggerDisplay()}")]
	internal abstract class LiteralValueEvalInfo : EvalInfo, ILiteralValueEvalInfo
	{
		protected override void Initialize()
		{
			base.Initialize();
		}

		public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
			base.AppendInfoUsages(infoUsageTable);
		}

		/// <summary>
		/// Sealed to true for every subclass here, which none of them overrides.
		/// </summary>
		public override bool IsLiteral
		{
			get { return true; }
		}

		#region LiteralValueEvalInfo Members

		/// <summary>
		/// The bare text of the value, used as the detail label, while ExpressionSyntax gives the
		/// delimited form.
		/// </summary>
		public abstract string GetValueAsString();

		/// <summary>
		/// A literal has no arguments, so the detail is a single node with no children: the label
		/// comes from GetValueAsString, the value from the frame's Result, and the frame id and
		/// source key identify where it was traced.
		/// </summary>
		protected override TraceEventEvaluationDetail CreateEvaluationDetailPairs(IInfoResolver infoResolver, ITraceFrame evalFunctionArgFrame, ITraceFrame evalFunctionFrame, TraceEventEvaluationDetailSourceKey sourceKey)
		{
			return EvalDetailArg.Create(
				GetValueAsString(),
				evalFunctionArgFrame.Result,
				evalFunctionArgFrame.FrameId,
				sourceKey.ToString(),
				evalFunctionArgFrame,
				EvaluationDetailNodeType.Literal);
		}
		#endregion
	}


	internal class LiteralGuidEvalInfo : LiteralValueEvalInfo, ILiteralGuidEvalInfo
	{
		protected override void Initialize()
		{
			base.Initialize();
		}

		public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
			base.AppendInfoUsages(infoUsageTable);
		}

		#region ILiteralGuidEvalInfo Members

		public Guid GuidValue { get; set; }

		public override string ExpressionSyntax
		{
			// Quoted so the GUID reads back as a string literal.
			get { return string.Format("\"{0}\"", this.GuidValue); }
		}

		/// <summary>
		/// Same text as ExpressionSyntax without the surrounding quotes.
		/// </summary>
		public override string GetValueAsString()
		{
			return this.GuidValue.ToString();
		}

		#endregion
	}


	internal class LiteralNullEvalInfo : LiteralValueEvalInfo, ILiteralNullEvalInfo
	{
		protected override void Initialize()
		{
			base.Initialize();
		}

		public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
			base.AppendInfoUsages(infoUsageTable);
		}

		#region ILiteralNullEvalInfo Members

		/// <summary>
		/// Rendered unquoted so it reads as the null keyword rather than as a string.
		/// </summary>
		public override string ExpressionSyntax
		{
			get { return "null"; }
		}

		public override string GetValueAsString()
		{
			return "null";
		}

		#endregion
	}


	internal class LiteralStringEvalInfo : LiteralValueEvalInfo, ILiteralStringEvalInfo
	{
		protected override void Initialize()
		{
			base.Initialize();
		}

		public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
			base.AppendInfoUsages(infoUsageTable);
		}

		#region ILiteralStringEvalInfo Members
		
		public string StringValue { get; set; }

		public override string ExpressionSyntax
		{
			// Embedded quotes are doubled, e.g. a"b renders as "a""b"; a null StringValue throws
			// here.
			get { return "\"" + this.StringValue.Replace("\"", "\"\"") + "\""; }
		}
		
		/// <summary>
		/// Returned raw, without the quote doubling of ExpressionSyntax, so a"b stays a"b and a
		/// null StringValue passes through.
		/// </summary>
		public override string GetValueAsString()
		{
			return this.StringValue;
		}
		#endregion
	}


	internal class LiteralDateTimeEvalInfo : LiteralValueEvalInfo, ILiteralDateTimeEvalInfo
	{
		protected override void Initialize()
		{
			base.Initialize();
		}

		public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
			base.AppendInfoUsages(infoUsageTable);
		}

		#region ILiteralDateTimeEvalInfo Members

		public DateTime DateTimeValue { get; set; }

		public override string ExpressionSyntax
		{
			// Formatted with the current culture, so the text differs between machines.
			get { return string.Format("#{0}#", this.DateTimeValue); }
		}

		/// <summary>
		/// Current-culture form that includes the time, matching ExpressionSyntax minus the #
		/// delimiters.
		/// </summary>
		public override string GetValueAsString()
		{
			return this.DateTimeValue.ToString();
		}

		#endregion
	}


	internal class LiteralDateEvalInfo : LiteralValueEvalInfo, ILiteralDateEvalInfo
	{
		protected override void Initialize()
		{
			base.Initialize();
		}

		public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
			base.AppendInfoUsages(infoUsageTable);
		}

		#region ILiteralDateEvalInfo Members

		public DateTime DateValue { get; set; }

		public override string ExpressionSyntax
		{
			// Short date pattern of the current culture; the time part is dropped.
			get { return string.Format("#{0:d}#", this.DateValue); }
		}

		/// <summary>
		/// Same short date text as ExpressionSyntax without the # delimiters, e.g. #d# versus d.
		/// </summary>
		public override string GetValueAsString()
		{
			return string.Format("{0:d}", this.DateValue);
		}

		#endregion
	}


	internal class LiteralDecimalEvalInfo : LiteralValueEvalInfo, ILiteralDecimalEvalInfo
	{
		protected override void Initialize()
		{
			base.Initialize();
		}

		public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
			base.AppendInfoUsages(infoUsageTable);
		}

		#region ILiteralDecimalEvalInfo Members
		
		public decimal DecimalValue { get; set; }

		public override string ExpressionSyntax
		{
			// Uses the current culture, so the decimal separator may be a comma.
			get { return string.Format("{0}", this.DecimalValue); }
		}

		/// <summary>
		/// Decimal keeps its scale, so 1.50m gives 1.50 rather than 1.5, with the current culture's
		/// separator.
		/// </summary>
		public override string GetValueAsString()
		{
			return this.DecimalValue.ToString();
		}

		#endregion
	}
}
