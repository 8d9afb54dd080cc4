/*
 * Lets a container be used as a value. The factory sets the container-as-value function id and
 * makes the container itself the result data type. Usage tracking records that this eval consumes
 * the container. Its trace detail is a single value node, named after the container, that holds
 * the frame's result.
 */
using System;
using IxbeLix.Repository;
using IxbeLix.Runtime.Tracing.Events;
using IxbeLix.Runtime.Tracing.Frames;

namespace IxbeLix.Repository.Infos
{
	internal class ContainerEvalInfo : EvalInfo, IContainerEvalInfo
	{
	    protected override void Initialize()
	    {
	        base.Initialize();
	    }

		#region EvalInfo

	    public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
			base.AppendInfoUsages(infoUsageTable);
			// Records the Consumes link from this eval to its container after the usages the base
			// adds.
			infoUsageTable.AddUsage(this, InfoUsageType.Consumes, this.ContainerInfo);
		}

	    #region IContainerEvalInfo Members
        IContainerInfo IContainerEvalInfo.ContainerInfo => this.ContainerInfo;

	    public ContainerInfo ContainerInfo { get; set; }
	    #endregion

	    public override string ExpressionSyntax => this.ContainerInfo.Name;

	    public override string ToString() => String.Format("ContainerContext({0})", this.ContainerInfo.Name);

	    protected override TraceEventEvaluationDetail CreateEvaluationDetailPairs(IInfoResolver infoResolver, ITraceFrame evalFunctionArgFrame, ITraceFrame evalFunctionFrame, TraceEventEvaluationDetailSourceKey sourceKey)
	    {
	        // Builds a leaf Value detail, with the container's name as the label and the argument
	        // frame's Result as the value.
	        return EvalDetailArg.Create(this.ContainerInfo.Name, evalFunctionArgFrame.Result, evalFunctionArgFrame.FrameId, sourceKey.ToString(), evalFunctionArgFrame, EvaluationDetailNodeType.Value);
	    }
		#endregion
		#region EvalInfo Factory

        public class Factory
	    {
	        public static ContainerEvalInfo Create(IxbeLix.Repository.Infos.Builders.BuildEngine engine, ContainerInfo containerInfo)
	        {
	            ContainerEvalInfo result = engine.NewInfo<ContainerEvalInfo>();
	            result.ContainerInfo = containerInfo;
	            result.FunctionId = FunctionIds.GetContainerAsValueFunction;
	            result.FunctionSyntax = FunctionIds.GetFunctionName(result.FunctionId);
	            result.ResultDataType = containerInfo;
	            return result;
	        }
	    }
	    #endregion
	}
}
