/*
 * Wraps an EvalInfo whose result has been checked as a collection, container, ruleset or value,
 * and exposes that result as the matching info type. The collection and container wrappers cast on
 * every property read, through conversions that throw a BuildException when the result data type
 * is not of the expected kind.
 */
using IxbeLix.Repository.Expressions;

namespace IxbeLix.Repository.Infos
{
	internal class CheckedEvalToCollection
	{
		public EvalInfo InnerEvalInfo { get; set; }

		public CheckedEvalToCollection(EvalInfo innerEvalInfo)
		{
			InnerEvalInfo = innerEvalInfo;
		}
		/// <summary>
		/// Recomputed on each read; MemberDataType goes through it, so both throw if InnerEvalInfo
		/// is replaced with a non-collection result.
		/// </summary>
		public CollectionInfo CollectionInfo { get { return InnerEvalInfo.ResultDataType.ToCollectionInfo(); } }
		public DataTypeInfo MemberDataType { get { return CollectionInfo.MemberDataType; } }
	}

	internal class CheckedEvalToComplexOrEntityCollection : CheckedEvalToCollection
	{
		public CheckedEvalToComplexOrEntityCollection(EvalInfo innerEvalInfo) : base(innerEvalInfo) { }
	}

	internal class CheckedEvalToContainer
	{
		public EvalInfo InnerEvalInfo { get; set; }

		public CheckedEvalToContainer(EvalInfo innerEvalInfo)
		{
			InnerEvalInfo = innerEvalInfo;
		}

		public ContainerInfo ContainerInfo { get { return InnerEvalInfo.ResultDataType.ToContainerInfo(); } }
	}

	internal class CheckedEvalToRulesetInfo
	{
		public EvalInfo InnerEvalInfo { get; set; }

		public CheckedEvalToRulesetInfo(EvalInfo innerEvalInfo)
		{
			InnerEvalInfo = innerEvalInfo;
		}

		public static bool IsEvalToRuleset(EvalInfo evalInfo)
		{
			return evalInfo.ResultContext.IsRuleSetInfo;
		}

		public RuleSetInfo RuleSetInfo
		{
			get { return InnerEvalInfo.ResultContext.ToRuleSetInfo(); }
		}
	}

	internal class CheckedEvalToValueInfo
	{
		public EvalInfo InnerEvalInfo { get; set; }

		public CheckedEvalToValueInfo(EvalInfo innerEvalInfo)
		{
			InnerEvalInfo = innerEvalInfo;
		}

		public ValueInfo ValueInfo
		{
			get { return InnerEvalInfo.ResultContext.ToValueInfo(); }
		}
	}
}
