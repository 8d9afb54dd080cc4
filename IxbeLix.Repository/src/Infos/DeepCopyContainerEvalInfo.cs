/*
 * Describes an expression that deep-copies a source container into a target field of a target
 * parent container, using a separate child action expression to copy the children.
 * BuildEvalToDeepCopyContainer is the factory that fills every part, tags the instance with a
 * fixed function id and the name registered for that id, and takes the result context from the
 * target field.
 */
using System;
using System.Diagnostics;

using IxbeLix.Repository.Infos.Builders;

namespace IxbeLix.Repository.Infos
{
    [DebuggerDisplay("{ToDebuggerDisplay()}")]
    internal class DeepCopyContainerEvalInfo : EvalInfo, IDeepCopyContainerEvalInfo
    {
        /// <summary>
        /// Fixed id assigned as FunctionId by the factory and used to look up the function's name
        /// for FunctionSyntax.
        /// </summary>
        public static readonly Guid DeepCopyContainerEvalFunctionId = new Guid("BC43A783-7481-4B55-B69C-06B7735E7901");
        public string ExistingContainerLookupKey = "ExistingContainerLookupKey";

        protected override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Only the base usages are recorded; none of the container, field or action properties
        /// below are added.
        /// </summary>
        public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
        {
            base.AppendInfoUsages(infoUsageTable);
        }

        #region Interface Properites

        IEvalInfo IDeepCopyContainerEvalInfo.SourceContainer
        {
            get { return this.SourceContainer; }
        }

        IFieldInfo IDeepCopyContainerEvalInfo.TargetField
        {
            get { return this.TargetField; }
        }

        IEvalInfo IDeepCopyContainerEvalInfo.TargetParentContainer
        {
            get { return this.TargetParentContainer; }
        }

        IEvalInfo IDeepCopyContainerEvalInfo.CopyChildrenAction
        {
            get { return this.CopyChildrenAction; }
        }

        #endregion

        #region Properties

        public EvalInfo SourceContainer { get; set; }
        public FieldInfo TargetField { get; set; }
        public EvalInfo TargetParentContainer { get; set; }
        public string TargetContainerValueStackKey { get; set; }
        public EvalInfo CopyChildrenAction { get; set; }

        #endregion Properties

        #region Expression Syntax

        public override string ExpressionSyntax
        {
            get;
        }

        #endregion Expression Syntax

        /// <summary>
        /// targetFieldInfo must not be null, because the result context is read from it. The other
        /// arguments are stored as given without checks, and the stack key is kept as a plain
        /// string.
        /// </summary>
        public static EvalInfo BuildEvalToDeepCopyContainer(BuildEngine engine, EvalInfo sourceEvalInfo, EvalInfo targetEvalInfo, FieldInfo targetFieldInfo, EvalInfo childActionEvalInfo, string targetContainerStackKey)
        {
            DeepCopyContainerEvalInfo result = engine.NewInfo<DeepCopyContainerEvalInfo>();
            result.TargetField = targetFieldInfo;
            result.TargetParentContainer = targetEvalInfo;
            result.SourceContainer = sourceEvalInfo;
            result.TargetContainerValueStackKey = targetContainerStackKey;
            result.CopyChildrenAction = childActionEvalInfo;


            result.FunctionId = DeepCopyContainerEvalFunctionId;
            result.FunctionSyntax = FunctionIds.GetFunctionName(DeepCopyContainerEvalFunctionId);

            result.ResultContext = targetFieldInfo.GetValueInfoResultContext();
            return result;

        }
    }
}
