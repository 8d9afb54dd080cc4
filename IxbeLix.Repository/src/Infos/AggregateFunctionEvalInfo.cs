/*
 * Builds trace evaluation-detail trees for collection functions: Sum, Min, Max and Average, Count,
 * first or last member, member by index, and plain, sorted, filtered or sorted-filtered member
 * lists. CreateEvaluationDetailPairs picks a builder by FunctionId. Each builder takes the detail
 * of the SourceCollection argument frame and adds its innermost first-child value. It then moves
 * the comparison or filter member sets out of that collection detail and renumbers them to their
 * positions in the outer function's arguments. IsSorted and IsFiltered decide which sets are
 * moved.
 */
using System.Collections.Generic;

using System.Linq;
using IxbeLix.Repository;
using IxbeLix.Runtime.Tracing.Events;
using IxbeLix.Runtime.Tracing.Frames;
using IxbeLix.Common.Instrumentation;
using Ids = IxbeLix.Repository.Infos.FunctionIds;

namespace IxbeLix.Repository.Infos
{
	internal class AggregateFunctionEvalInfo : FunctionEvalInfo, IAggregateFunctionEvalInfo
	{
	    protected override void Initialize()
	    {
	        base.Initialize();
	    }

		#region EvalInfo

	    public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
	    {
	        base.AppendInfoUsages(infoUsageTable);
	    }

	    /// <summary>
	    /// True when any argument is an aggregate eval whose function is the filtered or
	    /// sorted-filtered member list. Failing that, it is true when the first argument is itself
	    /// a filtered aggregate eval, so the check walks down the chain of first arguments. For
	    /// example, Count(GetFilteredCollectionMembers(...)) is filtered through the first test. A
	    /// function whose first argument is that Count is filtered through the recursion. A first
	    /// argument that is not an aggregate eval ends the walk with false.
	    /// </summary>
	    public bool IsFiltered
	    {
	        get
	        {
	            if (Arguments.Any(arg => (arg is AggregateFunctionEvalInfo) &&
	                                     (arg.FunctionId == Ids.GetFilteredCollectionMembersFunction ||
	                                      arg.FunctionId == Ids.GetSortedFilteredCollectionMembersFunction)))
	            {
	                return true;
	            }

	            var firstArgument = Arguments.FirstOrDefault() as AggregateFunctionEvalInfo;
	            return firstArgument != null && firstArgument.IsFiltered;
	        }
	    }

	    /// <summary>
	    /// Same walk as IsFiltered, but it matches the sorted and sorted-filtered member lists, so
	    /// a sorted-filtered argument makes both properties true.
	    /// </summary>
	    public bool IsSorted
	    {
	        get
	        {
	            if (Arguments.Any(arg => (arg is AggregateFunctionEvalInfo)  &&
	                                    (arg.FunctionId == Ids.GetSortedCollectionMembersFunction ||
	                                     arg.FunctionId == Ids.GetSortedFilteredCollectionMembersFunction)))
	            {
	                return true;
	            }

	            var firstArgument = Arguments.FirstOrDefault() as AggregateFunctionEvalInfo;
	            return firstArgument != null && firstArgument.IsSorted;
	        }
	    }

	    /// <summary>
	    /// Dispatches on FunctionId, and ids that match none of the checks fall through to the base
	    /// builder. The first four groups compare against the builders' FunctionId constants and
	    /// the member-list groups against FunctionIds.
	    /// </summary>
	    protected override TraceEventEvaluationDetail CreateEvaluationDetailPairs(IInfoResolver infoResolver, ITraceFrame evalFunctionArgFrame, ITraceFrame evalFunctionFrame, TraceEventEvaluationDetailSourceKey sourceKey)
	    {
	        if (FunctionId == IxbeLix.Repository.Infos.Builders.SumFunctionBuilder.FunctionId ||
	            FunctionId == IxbeLix.Repository.Infos.Builders.MinFunctionBuilder.FunctionId ||
	            FunctionId == IxbeLix.Repository.Infos.Builders.MaxFunctionBuilder.FunctionId ||
	            FunctionId == IxbeLix.Repository.Infos.Builders.AverageFunctionBuilder.FunctionId)
	        {
	            return this.CreateAggregateEvaluationDetail(infoResolver, evalFunctionArgFrame, evalFunctionFrame, sourceKey);
	        }
	        if (FunctionId == IxbeLix.Repository.Infos.Builders.CountFunctionBuilder.FunctionId)
	        {
	            return this.CreateCountEvaluationDetail(infoResolver, evalFunctionArgFrame, evalFunctionFrame, sourceKey);
	        }
	        if (FunctionId == IxbeLix.Repository.Infos.Builders.GetFirstFunctionBuilder.FunctionId ||
	            FunctionId == IxbeLix.Repository.Infos.Builders.GetLastFunctionBuilder.FunctionId)
	        {
	            return this.CreateGetFirstLastEvaluationDetail(infoResolver, evalFunctionArgFrame, evalFunctionFrame, sourceKey);
	        }
	        if (FunctionId == IxbeLix.Repository.Infos.Builders.GetMemberByIndexFunctionBuilder.FunctionId)
	        {
	            return this.CreateGetMemberByIndexEvaluationDetail(infoResolver, evalFunctionArgFrame, evalFunctionFrame, sourceKey);
	        }
		    if (FunctionId == Ids.GetCollectionMembersFunction)
		    {
			    return CreateGetCollectionMembersEvaluationDetail(infoResolver, evalFunctionFrame, sourceKey);
		    }
		    if (FunctionId == Ids.GetFilteredCollectionMembersFunction)
		    {
			    return this.CreateGetFilteredCollectionMemberEvaluationDetail(infoResolver, evalFunctionArgFrame, evalFunctionFrame, sourceKey);
		    }
		    if (FunctionId == Ids.GetSortedCollectionMembersFunction)
		    {
			    return this.CreateGetSortedCollectionMembersEvaluationDetail(infoResolver, evalFunctionArgFrame, evalFunctionFrame, sourceKey);
		    }
		    if (FunctionId == Ids.GetSortedFilteredCollectionMembersFunction)
		    {
			    return this.CreateGetSortedFilteredCollectionMembersEvaluationDetail(infoResolver, evalFunctionArgFrame, evalFunctionFrame, sourceKey);
		    }
		    return base.CreateEvaluationDetailPairs(infoResolver, evalFunctionArgFrame, evalFunctionFrame, sourceKey);
	    }

	    /// <summary>
	    /// Returns one EvalDetailArg whose children come in a fixed order: the collection detail,
	    /// then the comparison set as argument 1, then the filter set as argument 2. The
	    /// GetFirst/GetLast and GetMemberByIndex builders depend on this order, taking the first
	    /// CollectionMemberSet child as the sort set and the last as the filter set.
	    /// </summary>
	    private TraceEventEvaluationDetail CreateGetSortedFilteredCollectionMembersEvaluationDetail(IInfoResolver infoResolver, ITraceFrame evalFunctionArgFrame, ITraceFrame evalFunctionFrame, TraceEventEvaluationDetailSourceKey sourceKey)
	    {
	        var collectionArgDetail = new EvalDetailArg(this.FunctionSyntax, this.FunctionSyntax, evalFunctionArgFrame.FrameId, sourceKey.ToString(), evalFunctionArgFrame.ArgumentIndex, this.NodeType);
	        collectionArgDetail.Add(GetCollectionArg(infoResolver, evalFunctionFrame, sourceKey));
	        collectionArgDetail.Add(this.GetMemberSetArg(infoResolver, evalFunctionFrame, sourceKey, 1, InstrumentationPayloadNames.Comparison.ToString()));
	        collectionArgDetail.Add(this.GetMemberSetArg(infoResolver, evalFunctionFrame, sourceKey, 2, InstrumentationPayloadNames.Filter.ToString()));
	        return collectionArgDetail;
	    }

	    /// <summary>
	    /// The collection detail is followed only by the comparison set, as argument 1.
	    /// </summary>
	    private TraceEventEvaluationDetail CreateGetSortedCollectionMembersEvaluationDetail(IInfoResolver infoResolver, ITraceFrame evalFunctionArgFrame, ITraceFrame evalFunctionFrame, TraceEventEvaluationDetailSourceKey sourceKey)
	    {
	        var collectionArgDetail = new EvalDetailArg(this.FunctionSyntax, this.FunctionSyntax, evalFunctionArgFrame.FrameId, sourceKey.ToString(), evalFunctionArgFrame.ArgumentIndex, this.NodeType);
	        collectionArgDetail.Add(GetCollectionArg(infoResolver, evalFunctionFrame, sourceKey));
	        collectionArgDetail.Add(this.GetMemberSetArg(infoResolver, evalFunctionFrame, sourceKey, 1, InstrumentationPayloadNames.Comparison.ToString()));
	        return collectionArgDetail;
	    }

	    /// <summary>
	    /// The collection detail is followed by the filter set as argument 1, so in a filtered-only
	    /// collection the filter set is the only member-set child.
	    /// </summary>
	    private TraceEventEvaluationDetail CreateGetFilteredCollectionMemberEvaluationDetail(IInfoResolver infoResolver, ITraceFrame evalFunctionArgFrame, ITraceFrame evalFunctionFrame, TraceEventEvaluationDetailSourceKey sourceKey)
	    {
	        var collectionArgDetail = new EvalDetailArg(this.FunctionSyntax, this.FunctionSyntax, evalFunctionArgFrame.FrameId, sourceKey.ToString(), evalFunctionArgFrame.ArgumentIndex, this.NodeType);
	        collectionArgDetail.Add(GetCollectionArg(infoResolver, evalFunctionFrame, sourceKey));
	        collectionArgDetail.Add(this.GetMemberSetArg(infoResolver, evalFunctionFrame, sourceKey, 1, InstrumentationPayloadNames.Filter.ToString()));
	        return collectionArgDetail;
	    }

	    /// <summary>
	    /// Unlike the other member-list builders, this adds no wrapper node. It returns the
	    /// SourceCollection argument's own detail, or TraceEventEvaluationDetail.Empty when the
	    /// frame has no such argument; the body matches GetCollectionArg.
	    /// </summary>
	    private static TraceEventEvaluationDetail CreateGetCollectionMembersEvaluationDetail(IInfoResolver infoResolver, ITraceFrame evalFunctionFrame, TraceEventEvaluationDetailSourceKey sourceKey)
	    {
	        var sourceCollectionArg = evalFunctionFrame.GetEvalFuncChildPairs()
	                                                   .FirstOrDefault(pair => LogicInfoArgument.SourceCollection.EqualsName(pair.EvaluateFunctionArgumentFrame.Name));

	        return sourceCollectionArg == null ? TraceEventEvaluationDetail.Empty 
                    : EvalInfo.GetEvaluationDetailPairs(infoResolver, sourceCollectionArg.EvaluateFunctionArgumentFrame, sourceKey);
	    }

	    /// <summary>
	    /// Layout for GetFirst/GetLast: the collection value is argument 0, the sort set 1 and the
	    /// filter set 2. Each set is removed from the collection detail and appended to the result.
	    /// </summary>
	    private TraceEventEvaluationDetail CreateGetFirstLastEvaluationDetail(IInfoResolver infoResolver, ITraceFrame evalFunctionArgFrame, ITraceFrame evalFunctionFrame, TraceEventEvaluationDetailSourceKey sourceKey)
	    {
	        TraceEventEvaluationDetail result = new EvalDetailArg(this.FunctionSyntax, this.FunctionSyntax, evalFunctionArgFrame.FrameId, sourceKey.ToString(), evalFunctionArgFrame.ArgumentIndex, this.NodeType);
	        TraceEventEvaluationDetail collectionArgPair = GetCollectionArg(infoResolver, evalFunctionFrame, sourceKey);
	        // Only the innermost first-child value of the collection detail is shown, not the
	        // whole collection tree; see GetCollectionValue.
	        result.Add(GetCollectionValue(collectionArgPair));

	        // The sort set is the first member-set child, in line with the order in which the
	        // sorted builders add their sets.
	        if (this.IsSorted)
	        {
	            TraceEventEvaluationDetail sortArg = collectionArgPair.ChildPairs.FirstOrDefault(child => child.NodeType == EvaluationDetailNodeType.CollectionMemberSet);

	            if (sortArg != null)
	            {
	                foreach (TraceEventEvaluationDetail memberArg in sortArg.ChildPairs)
	                {
	                    memberArg.UpdateArgumentIndex(1);
	                }
	                sortArg.UpdateArgumentIndex(1);
                    // Because the sort set is removed here, the LastOrDefault below cannot pick it
                    // a second time, even when it is the only set present.
                    collectionArgPair.Remove(sortArg);
                    result.Add(sortArg);
	            }
	        }
	        if (this.IsFiltered)
	        {
	            // The filter set is the last member-set child, and in a sorted-filtered collection
	            // it comes after the comparison set.
	            TraceEventEvaluationDetail searchArg = collectionArgPair.ChildPairs.LastOrDefault(child => child.NodeType == EvaluationDetailNodeType.CollectionMemberSet);

	            if (searchArg != null)
	            {
	                foreach (TraceEventEvaluationDetail memberArg in searchArg.ChildPairs)
	                {
	                    memberArg.UpdateArgumentIndex(2);
	                }
	                searchArg.UpdateArgumentIndex(2);
                    collectionArgPair.Remove(searchArg);
                    result.Add(searchArg);
	            }
	        }

	        return result;
	    }

	    /// <summary>
	    /// Uses the GetFirst/GetLast scheme with the member index inserted: the collection value is
	    /// 0, the MemberIndex argument 1, the sort set 2 and the filter set 3.
	    /// </summary>
	    private TraceEventEvaluationDetail CreateGetMemberByIndexEvaluationDetail(IInfoResolver infoResolver, ITraceFrame evalFunctionArgFrame, ITraceFrame evalFunctionFrame, TraceEventEvaluationDetailSourceKey sourceKey)
	    {
	        TraceEventEvaluationDetail result = new EvalDetailArg(this.FunctionSyntax, this.FunctionSyntax, evalFunctionArgFrame.FrameId, sourceKey.ToString(), evalFunctionArgFrame.ArgumentIndex, this.NodeType);
	        TraceEventEvaluationDetail collectionArgPair = GetCollectionArg(infoResolver, evalFunctionFrame, sourceKey);
            result.Add(GetCollectionValue(collectionArgPair));

	        // The MemberIndex frame is found by name among all child frames, not through the
	        // evaluate-function pairs used for the collection. When it is missing, an Empty detail
	        // is added in its place.
	        ITraceFrame memberIndexArgFrame = evalFunctionFrame.ChildFrames.FirstOrDefault(child => LogicInfoArgument.MemberIndex.EqualsName(child.Name));
	        result.Add(memberIndexArgFrame == null ? TraceEventEvaluationDetail.Empty : EvalInfo.GetEvaluationDetailPairs(infoResolver, memberIndexArgFrame, sourceKey));

	        if (this.IsSorted)
	        {
                TraceEventEvaluationDetail sortArg = collectionArgPair.ChildPairs.FirstOrDefault(child => child.NodeType == EvaluationDetailNodeType.CollectionMemberSet);

	            if (sortArg != null)
	            {
	                foreach (TraceEventEvaluationDetail memberArg in sortArg.ChildPairs)
	                {
	                    memberArg.UpdateArgumentIndex(2);
	                }
	                sortArg.UpdateArgumentIndex(2);
                    collectionArgPair.Remove(sortArg);
                    result.Add(sortArg);
	            }
	        }
	        if (this.IsFiltered)
	        {
	            TraceEventEvaluationDetail searchArg = collectionArgPair.ChildPairs.LastOrDefault(child => child.NodeType == EvaluationDetailNodeType.CollectionMemberSet);

	            if (searchArg != null)
	            {
	                foreach (TraceEventEvaluationDetail memberArg in searchArg.ChildPairs)
	                {
	                    memberArg.UpdateArgumentIndex(3);
	                }
	                searchArg.UpdateArgumentIndex(3);
                    collectionArgPair.Remove(searchArg);
                    result.Add(searchArg);
	            }
	        }

	        return result;
	    }

	    /// <summary>
	    /// Count has no per-member expression, so any filter set becomes argument 1. It is taken as
	    /// the first member-set child, which in a filtered-only collection is its only set.
	    /// </summary>
	    private TraceEventEvaluationDetail CreateCountEvaluationDetail(IInfoResolver infoResolver, ITraceFrame evalFunctionArgFrame, ITraceFrame evalFunctionFrame, TraceEventEvaluationDetailSourceKey sourceKey)
	    {
	        TraceEventEvaluationDetail result = new EvalDetailArg(this.FunctionSyntax, this.FunctionSyntax, evalFunctionArgFrame.FrameId, sourceKey.ToString(), evalFunctionArgFrame.ArgumentIndex, this.NodeType);
	        TraceEventEvaluationDetail collectionArgPair = GetCollectionArg(infoResolver, evalFunctionFrame, sourceKey);
            result.Add(GetCollectionValue(collectionArgPair));

	        if (this.IsFiltered)
	        {
	            TraceEventEvaluationDetail searchArg = collectionArgPair.ChildPairs.FirstOrDefault(child => child.NodeType == EvaluationDetailNodeType.CollectionMemberSet);

	            if (searchArg != null)
	            {
	                foreach (TraceEventEvaluationDetail memberArg in searchArg.ChildPairs)
	                {
	                    memberArg.UpdateArgumentIndex(1);
	                }
	                searchArg.UpdateArgumentIndex(1);
                    collectionArgPair.Remove(searchArg);
                    result.Add(searchArg);
	            }
	        }

	        return result;
	    }

	    /// <summary>
	    /// Sum, Min, Max and Average share this layout: the collection value is 0, the per-member
	    /// Expression set 1 and the filter set 2. The Expression set is built from this function's
	    /// own frame, whereas the filter set is moved out of the collection detail.
	    /// </summary>
	    private TraceEventEvaluationDetail CreateAggregateEvaluationDetail(IInfoResolver infoResolver, ITraceFrame evalFunctionArgFrame, ITraceFrame evalFunctionFrame, TraceEventEvaluationDetailSourceKey sourceKey)
	    {
	        TraceEventEvaluationDetail result = new EvalDetailArg(this.FunctionSyntax, this.FunctionSyntax, evalFunctionArgFrame.FrameId, sourceKey.ToString(), evalFunctionArgFrame.ArgumentIndex, this.NodeType);
	        TraceEventEvaluationDetail collectionArgPair = GetCollectionArg(infoResolver, evalFunctionFrame, sourceKey);
            result.Add(GetCollectionValue(collectionArgPair));
	        // When there are no Expression frames, GetMemberSetArg reads Arguments[1], so these
	        // functions need at least two arguments.
	        result.Add(GetMemberSetArg(infoResolver, evalFunctionFrame, sourceKey, 1, InstrumentationPayloadNames.Expression.ToString()));

	        if (this.IsFiltered)
	        {
	            TraceEventEvaluationDetail searchArg = collectionArgPair.ChildPairs.FirstOrDefault(child => child.NodeType == EvaluationDetailNodeType.CollectionMemberSet);

	            if (searchArg != null)
	            {
	                foreach (TraceEventEvaluationDetail memberArg in searchArg.ChildPairs)
	                {
	                    memberArg.UpdateArgumentIndex(2);
	                }
	                searchArg.UpdateArgumentIndex(2);
                    collectionArgPair.Remove(searchArg);
                    result.Add(searchArg);
	            }
	        }

	        return result;
	    }

	    #region EvalInfo Details Builder

	    /// <summary>
	    /// Finds the evaluate-function pair whose argument frame is named SourceCollection and
	    /// returns that frame's detail tree. A missing argument yields
	    /// TraceEventEvaluationDetail.Empty rather than null.
	    /// </summary>
	    private static TraceEventEvaluationDetail GetCollectionArg(IInfoResolver infoResolver, ITraceFrame evalFunctionFrame, TraceEventEvaluationDetailSourceKey sourceKey)
	    {
	        var sourceCollectionArg = evalFunctionFrame.GetEvalFuncChildPairs()
	                                                   .FirstOrDefault(pair => LogicInfoArgument.SourceCollection.EqualsName(pair.EvaluateFunctionArgumentFrame.Name));

	        return sourceCollectionArg == null ? TraceEventEvaluationDetail.Empty
                    : EvalInfo.GetEvaluationDetailPairs(infoResolver, sourceCollectionArg.EvaluateFunctionArgumentFrame, sourceKey);
	    }

	    /// <summary>
	    /// Follows first children down to a node that has none and returns that node; a node with
	    /// no children is returned unchanged. Example: a filtered-collection detail whose first
	    /// child is the source collection's detail, whose own first child is a leaf L, yields L.
	    /// </summary>
	    private static TraceEventEvaluationDetail GetCollectionValue(TraceEventEvaluationDetail collectionArg)
	    {
	        var collection = collectionArg.ChildPairs.FirstOrDefault();
	        return collection == null ? collectionArg : GetCollectionValue(collection);
	    }

	    /// <summary>
	    /// Builds the member set for argumentIndex from child frames of evalFunctionFrame that are
	    /// EvaluateFunctionArgument frames named memberName with a MemberIndex of 0 or more. Each
	    /// member is evaluated under a source key started at argumentIndex.
	    /// </summary>
	    private TraceEventEvaluationDetail GetMemberSetArg(IInfoResolver infoResolver, ITraceFrame evalFunctionFrame, TraceEventEvaluationDetailSourceKey sourceKey, int argumentIndex, string memberName)
	    {
	        TraceEventEvaluationDetailSourceKey passedSourceKey = sourceKey.StartArgument(argumentIndex);

	        List<TraceEventEvaluationDetail> members = new List<TraceEventEvaluationDetail>();

	        // Example: Filter frames with MemberIndex 2, 0 and 1 become members in the order 0, 1,
	        // 2, and frames with a negative MemberIndex are left out.
	        var collectionMembers = evalFunctionFrame.ChildFrames.Where(frame =>
	                                                                           frame.ActivityType == TraceActivityType.EvaluateFunctionArgument &&
	                                                                           frame.MemberIndex >= 0 &&
	                                                                           frame.Name == memberName).OrderBy(frame => frame.MemberIndex);

	        foreach (ITraceFrame searchTerm in collectionMembers)
	        {
	            TraceEventEvaluationDetail evalDetailPairs = EvalInfo.GetEvaluationDetailPairs(infoResolver, searchTerm, passedSourceKey);
	            // Each member is marked as argument 1 whatever argumentIndex is, and the callers
	            // that move a set renumber its members.
	            evalDetailPairs.UpdateArgumentIndex(1);
	            members.Add(evalDetailPairs);
	        }

	        TraceEventEvaluationDetail result;

	        // With members, the set takes its source text and key from the first member. With
	        // none, it uses the argument's expression syntax and the started key, so Arguments
	        // must have an entry at argumentIndex.
	        if (members.Count > 0)
	        {
	            result = new EvalDetailMemberArgSet(members[0].Source, members[0].SourceKey, argumentIndex);
	        }
	        else
	        {
	            result = new EvalDetailMemberArgSet(this.Arguments[argumentIndex].ExpressionSyntax, passedSourceKey.ToString(), argumentIndex);
	        }

	        result.AddRange(members);

	        return result;
	    }

	    #endregion
		#endregion
	}
}
