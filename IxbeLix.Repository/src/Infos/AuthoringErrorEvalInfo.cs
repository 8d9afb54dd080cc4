/*
 * Stands in for an evaluation with a build error. Create fills in the raise-error function id, the
 * name Error and an unknown result type, and HasAuthoringError always reports true.
 */
using System;

using IxbeLix.Runtime.Tracing.Events;
using IxbeLix.Runtime.Tracing.Frames;

namespace IxbeLix.Repository.Infos
{
    internal class AuthoringErrorEvalInfo : EvalInfo, IAuthoringErrorEvalInfo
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

	    IBuildErrorInfo IAuthoringErrorEvalInfo.ErrorInfo => ErrorInfo;

	    public BuildErrorInfo ErrorInfo { get; set; }

	    /// <summary>
	    /// Renders the error's text inside Error(...). Both this and ToString read ErrorInfo, so it
	    /// must be set, as Create does.
	    /// </summary>
	    public override string ExpressionSyntax => String.Format("Error({0})", this.ErrorInfo.ToString());

	    public override string ToString() => ErrorInfo.ToString();
		#endregion

		#region IEvalInfo
	    public override bool HasAuthoringError => true;

	    #endregion

	    internal static EvalInfo Create(IxbeLix.Repository.Infos.Builders.BuildEngine engine, BuildErrorInfo associatedBuildError)
	    {
	        AuthoringErrorEvalInfo result = engine.NewInfo<AuthoringErrorEvalInfo>();
	        result.FunctionId = FunctionIds.RaiseAuthoringErrorFunction;
	        result.ErrorInfo = associatedBuildError;
	        result.FunctionSyntax = "Error";
	        result.ResultDataType = engine.DataTypes.UnknownDataType;
	        return result;
	    }
	}
}
