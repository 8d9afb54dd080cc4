/*
 * Evaluates to the context container of a field. The builder takes the inner eval of a checked
 * eval-to-container as the child path, stores the owning field, and uses that field's
 * ContextContainerInfo as the result type. Usage tracking records this eval as a child of the
 * owner field.
 */
using System;
using IxbeLix.Runtime.Tracing.Events;
using IxbeLix.Runtime.Tracing.Frames;
using IxbeLix.Repository;

namespace IxbeLix.Repository.Infos
{
    internal class ContextContainerEvalInfo : EvalInfo, IContextContainerEvalInfo
    {
        protected override void Initialize()
        {
            base.Initialize();
        }

		#region EvalInfo

	    public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
	    {
	        base.AppendInfoUsages(infoUsageTable);
	        infoUsageTable.AddUsage(this, InfoUsageType.ChildOf, ContextOwnerInfo);
	    }

	    #region IContextContainerEvalInfo Members
        IFieldInfo IContextContainerEvalInfo.ContextOwnerInfo => ContextOwnerInfo;

	    IEvalInfo IContextContainerEvalInfo.ChildContainerEval => ChildContainerEval;

	    public FieldInfo ContextOwnerInfo { get; set; }

	    public EvalInfo ChildContainerEval { get; set; }
	    #endregion

	    public override string ExpressionSyntax
	    {
	        get
	        {
	            // The placeholders keep the text readable when either part is unset; with no owner
	            // and a child path X, the result is ContextContainer(Owner=?Owner?,Path=X). The
	            // owner appears under its full name.
	            string childSyntax = "?Child?", ownerSyntax = "?Owner?";
	            if (this.ChildContainerEval != null)
	                childSyntax = this.ChildContainerEval.ExpressionSyntax;
	            if (this.ContextOwnerInfo != null)
	                ownerSyntax = this.ContextOwnerInfo.FullName;
	            return String.Format("ContextContainer(Owner={0},Path={1})", ownerSyntax, childSyntax);
	        }
	    }

	    public override string ToString() => this.ExpressionSyntax;
	    #endregion

	    public static ContextContainerEvalInfo BuildEvalToContextContainer(IxbeLix.Repository.Infos.Builders.BuildEngine engine, FieldInfo contextOwner, CheckedEvalToContainer evalToChildContainer)
	    {
	        ContextContainerEvalInfo result = engine.NewInfo<ContextContainerEvalInfo>();
	        result.ChildContainerEval = evalToChildContainer.InnerEvalInfo;
	        result.ContextOwnerInfo = contextOwner;
	        result.FunctionSyntax = "ContextContainer";
	        result.FunctionId = FunctionIds.GetContextContainerFunction;
	        // Unlike ExpressionSyntax, this line reads a member of contextOwner, so the builder
	        // needs a non-null owner.
	        result.ResultDataType = contextOwner.ContextContainerInfo;
	        return result;
	    }
	}
}
