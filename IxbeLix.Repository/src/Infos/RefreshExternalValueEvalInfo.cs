/*
 * Evaluation node that refreshes one external value target. For each refresh path FunctionInfo
 * fills in RefreshTargetEvalInfo and the recursion flag, and for a path that starts at a parameter
 * it also sets the argument switch and index. The result data type is set to the engine's Null
 * type.
 */
using IxbeLix.Repository.Infos.Builders;

namespace IxbeLix.Repository.Infos
{
    internal class RefreshExternalValueEvalInfo : EvalInfo, IRefreshExternalValueEvalInfo
    {
        protected override void Initialize()
        {
            base.Initialize();
        }

        public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
        {
            base.AppendInfoUsages(infoUsageTable);
        }

        #region IRefreshExternalValueEvalInfo Members

        IEvalInfo IRefreshExternalValueEvalInfo.RefreshTargetEvalInfo
        {
            get { return RefreshTargetEvalInfo; }
        }

        #endregion

        public string ValuePath
        {
            get;
            set;
        }

        public EvalInfo RefreshTargetEvalInfo
        {
            get;
            set;
        }

        public bool RefreshTargetRecursivly
        {
            get;
            set;
        }

        /// <summary>
        /// When FunctionInfo builds a node from a parameter path, it sets this flag and
        /// SwitchContextToArgumentIndex together; nodes built from the current container leave both
        /// at their defaults.
        /// </summary>
        public bool SwitchContextToArgument
        {
            get;
            set;
        }

        public int SwitchContextToArgumentIndex
        {
            get;
            set;
        }

        public RefreshExternalValueEvalInfo()
        {
            FunctionSyntax = "RefreshExternalValue"; // just so it'll have something as a place-holder.
            FunctionId = FunctionIds.RefreshExternalValueFunction;
        }

        /// <summary>
        /// Renders a debug string from the function syntax, the target eval's text (or "null" when
        /// no target is set) and recursion text chosen from RefreshTargetRecursivly.
        /// </summary>
        public override string ExpressionSyntax
        {
            get
            {
                string pathExpression = "null"; 
                if (RefreshTargetEvalInfo != null)
                {
                    pathExpression = RefreshTargetEvalInfo.ToString();
                }
                string recursionText = "NoRecursion";
                if (RefreshTargetRecursivly)
                {
                    recursionText = ", WithRecursion";
                }

                return EvalInfo.FormatExpressionForDebug(FunctionEvalInfo.RenderToFunctionString(FunctionSyntax, new object[] { pathExpression, recursionText}));
            }
        }

    }

}
