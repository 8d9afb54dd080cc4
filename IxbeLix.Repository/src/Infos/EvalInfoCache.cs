/*
 * Holds two lookup caches used while building: literal eval infos keyed by a GUID plus a string,
 * and operator eval infos keyed by one composite string. Both Add methods end in Dictionary.Add,
 * which throws on a repeated key, so a TryGetValue check should come first.
 */
using System;
using System.Collections.Generic;

namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Optimization for RuleApplication building.
    /// </summary>
    internal class EvalInfoCache
    {
        public LiteralEvalInfoCache LiteralEvalInfos = new LiteralEvalInfoCache();
        public OperatorEvalInfoCache OperatorEvalInfos = new OperatorEvalInfoCache();
    }

    internal class LiteralEvalInfoCache : MultiKeyDictionary<Guid, string, LiteralValueEvalInfo>
    {
     }

    internal class OperatorEvalInfoCache
    { 
        public bool TryGetValue(Guid functionId, string functionSyntax, DataTypeInfo resultDataType, EvalInfo leftEval, EvalInfo rightEval, out OperatorEvalInfo operatorEvalInfo)
        {
            string key = CreateKey(functionId, functionSyntax, resultDataType, leftEval, rightEval);
            bool existed = _cachedOperatorInfos.TryGetValue(key, out operatorEvalInfo);
            return existed;
        }

        private static string CreateKey(OperatorEvalInfo operatorEvalInfo)
        {
            return CreateKey(operatorEvalInfo.FunctionId, operatorEvalInfo.FunctionSyntax, operatorEvalInfo.ResultDataType, operatorEvalInfo.Arguments[0], operatorEvalInfo.Arguments[1]);
        }

        private static string CreateKey(Guid functionId, string functionSyntax, DataTypeInfo resultDataType, EvalInfo leftEval, EvalInfo rightEval)
        {
            // The key joins the function id, the syntax, the left and right argument InfoIds and
            // the result type's InfoId with hyphens. The Add overload takes arguments 0 and 1, so
            // both paths build the same key for the same operator.
            return string.Format("{0}-{1}-{2}-{3}-{4}", functionId, functionSyntax, leftEval.InfoId, rightEval.InfoId, resultDataType.InfoId);
        }

        public void Add(OperatorEvalInfo operatorEvalInfo)
        {
            _cachedOperatorInfos.Add(CreateKey(operatorEvalInfo), operatorEvalInfo);
        }

        Dictionary<string, OperatorEvalInfo> _cachedOperatorInfos = new Dictionary<string, OperatorEvalInfo>();

    }
}
