/*
 * Chooses which stored version applies for a pair of context dates, effective as-of and created
 * as-of. At compile time BuildExpression builds both date arguments, sorts the known versions
 * newest first by effective date and then by created date, and registers each as a TemporalVersion
 * constant. It then emits a call to GetEffectiveCreatedVersionIndex, which walks that sorted array
 * at run time and returns the index of the first version whose dates are both on or before the
 * context dates.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.ImplicitCasting;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Internal
{
    internal sealed class GetEffectiveCreatedVersionIndexFunction : Function
    {
        public override Guid Id
        {
            get { return GetEffectiveCreatedVersionIndexFunctionBuilder.FunctionId; }
        }
        protected override Expression BuildExpression(IInfo info, FunctionCompileContext compileContext)
        {
            IGetVersionIndexEvalInfo getVersionIndexEvalInfo = (IGetVersionIndexEvalInfo) info;

            Expression contextEffectiveDateExpr =
                ExpressionBuilder.BuildFunctionArgument(compileContext, getVersionIndexEvalInfo.EffectiveDateEval, LogicInfoArgument.ContextEffectiveAsOfDate)
                         .EnsureCastToDateTime();
            Expression contextCreatedDateExpr =
                ExpressionBuilder.BuildFunctionArgument(compileContext, getVersionIndexEvalInfo.CreatedDateEval, LogicInfoArgument.ContextCreatedAsOfDate)
                         .EnsureCastToDateTime();

            // This sort is what makes the runtime scan pick the version with the latest qualifying
            // effective date. GetEffectiveCreatedVersionIndex does not sort, so it returns
            // whichever match comes first in the array it is given.
            Expression versionDatesExpr =
                Expression.NewArrayInit(typeof(TemporalVersion),
                                        getVersionIndexEvalInfo.VersionDates.OrderByDescending(ver => ver.EffectiveAsOfDate)
                                                                                 .ThenByDescending(ver => ver.CreatedAsOfDate)
                                                                                 .Select(version =>
                                                                                         compileContext.RegisterConstant(new TemporalVersion(version.EffectiveAsOfDate, version.CreatedAsOfDate, version.VersionIndex))));

            return Expressions.GetEffectiveCreatedVersion(contextEffectiveDateExpr,contextCreatedDateExpr,versionDatesExpr);

        }

        /// <summary>
        /// Both context dates must be on or after the version's dates. Take versions in the order
        /// V2 (effective d3, created d4, index 2) then V1 (effective d1, created d2, index 1), with
        /// d1 &lt; d2 &lt; d3 &lt; d4. A context with both dates equal to d3 skips V2, because d3
        /// is before d4, and returns 1.
        /// </summary>
        public static Int32 GetEffectiveCreatedVersionIndex(DateTime contextEffectiveDate,DateTime contextCreatedDate, params TemporalVersion[] versionDates)
        {
            foreach (var version in versionDates)
            {
                if (contextEffectiveDate >= version.EffectiveDate && contextCreatedDate >= version.CreatedDate)
                {
                    return version.VersionIndex;
                }
            }
            // No version applies, for example before the earliest effective date or with an empty
            // array, so index 0 is returned.
            return 0;
        }

        private static class Expressions
        {
            private static readonly MethodInfo _getEffectiveCreatedVersionIndex =
                new Func<DateTime,DateTime,TemporalVersion[],Int32>(GetEffectiveCreatedVersionIndex).Method;

            public static Expression GetEffectiveCreatedVersion(Expression contextEffectiveDate, Expression contextCreatedDate, Expression versionDates)
            {
                return ExpressionFactory.Call(_getEffectiveCreatedVersionIndex,
                                              new[]
                                                  {
                                                      contextEffectiveDate.EnsureCastToDateTime(),
                                                      contextCreatedDate.EnsureCastToDateTime(),
                                                      versionDates
                                                  });
            }
        }
    }

    internal sealed class TemporalVersion
    {
        public readonly DateTime EffectiveDate;
        public readonly DateTime CreatedDate;
        public readonly Int32 VersionIndex;

        public TemporalVersion(DateTime effectiveDate, DateTime createdDate, Int32 versionIndex)
        {
            EffectiveDate = effectiveDate;
            CreatedDate = createdDate;
            VersionIndex = versionIndex;
        }

        /// <summary>
        /// CreatedDate stays default(DateTime), the earliest possible value, so this version passes
        /// the created-date test for any context created date.
        /// </summary>
        public TemporalVersion(DateTime effectiveDate, Int32 versionIndex)
        {
            EffectiveDate = effectiveDate;
            VersionIndex = versionIndex;
        }
    }
}
