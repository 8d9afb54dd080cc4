/*
 * Extension helpers for walking trace frame trees and for mapping frames to definitions in a rule
 * application. Child traversal dissolves Passthrough frames recursively, so callers see their
 * non-passthrough descendants in place. The EvaluateFunction search looks only at direct children,
 * and the pairing helper reuses it to match each EvaluateFunctionArgument child with the function
 * frame beneath it. Every definition lookup goes through LookupItem with the frame's SourceDefId.
 */
using System.Collections.Generic;
using System.Linq;
using IxbeLix.Repository;

namespace IxbeLix.Runtime.Tracing.Frames
{
    internal static class ITraceFrameRepositoryExtensions
    {
        /// <summary>
        /// Lazy and depth-first. For children [A, P1(B, P2(C)), D], where P1 and P2 are
        /// passthrough, it yields A, B, C, D. A null ChildFrames yields nothing.
        /// </summary>
        public static IEnumerable<ITraceFrame> GetNonPassthroughChildFrames(this ITraceFrame frame)
        {
            var childFrames = frame.ChildFrames;
            if (childFrames == null)
            {
                yield break;
            }
            foreach (var childFrame in childFrames)
            {
                if (childFrame.ActivityType == TraceActivityType.Passthrough)
                {
                    foreach (var passThroughChildFrame in childFrame.GetNonPassthroughChildFrames())
                    {
                        yield return passThroughChildFrame;
                    }
                }
                else
                {
                    yield return childFrame;
                }
            }
        }

        /// <summary>
        /// Returns null when no definition matches the SourceDefId.
        /// </summary>
        public static string GetDefTypeName(this ITraceFrame frame, RuleApplicationDef ruleAppDef)
        {
            return ruleAppDef.LookupItem(frame.SourceDefId)?.GetType().Name;
        }

        public static RuleRepositoryDefBase GetDef(this ITraceFrame frame, RuleApplicationDef ruleAppDef)
        {
            return ruleAppDef.LookupItem(frame.SourceDefId);
        }

        /// <summary>
        /// The direct cast throws InvalidCastException if the definition is of another type; a null
        /// lookup result is returned as null.
        /// </summary>
        public static T GetDef<T>(this ITraceFrame frame, RuleApplicationDef ruleAppDef) where T : RuleRepositoryDefBase
        {
            return (T) ruleAppDef.LookupItem(frame.SourceDefId);
        }

        /// <summary>
        /// Only an ordinal match with bool.TrueString ("True") counts. A missing aspect, "true" or
        /// "TRUE" all give false.
        /// </summary>
        public static bool HasValueChangedAspect(this ITraceFrame frame)
        {
            const bool defaultValue = false;

            var valueChangedAspect = frame.GetAspectValue("ValueChanged");
            if (valueChangedAspect == null ||
                System.StringComparer.Ordinal.Compare(valueChangedAspect, bool.TrueString) != 0)
            {
                return defaultValue;
            }
            return true;
        }

        /// <summary>
        /// The first matching direct child wins. On false, evalFunctionFrame is set to null.
        /// </summary>
        public static bool TryFindEvaluateFunctionFrame(this ITraceFrame frame, out ITraceFrame evalFunctionFrame)
        {
            var childFrames = frame.ChildFrames;
            if (childFrames != null)
            {
                foreach (var childFrame in childFrames)
                {
                    if (childFrame.ActivityType == TraceActivityType.EvaluateFunction)
                    {
                        evalFunctionFrame = childFrame;
                        return true;
                    }
                }
            }
            evalFunctionFrame = null;
            return false;
        }

        /// <summary>
        /// Expects ChildFrames to be non-null. Argument frames with no EvaluateFunction child are
        /// skipped rather than paired with null.
        /// </summary>
        public static IEnumerable<EvalFunctionEvalFunctionArgPair> GetEvalFuncChildPairs(this ITraceFrame evalFunctionFrame)
        {
            foreach (var evalFunctionArgFrame in evalFunctionFrame.ChildFrames.Where(arg => arg.ActivityType == TraceActivityType.EvaluateFunctionArgument))
            {
                ITraceFrame evaluateFunctionFrame;
                if (evalFunctionArgFrame.TryFindEvaluateFunctionFrame(out evaluateFunctionFrame))
                {
                    yield return new EvalFunctionEvalFunctionArgPair(evalFunctionArgFrame, evaluateFunctionFrame);
                }
            }
        }
    }

    internal sealed class EvalFunctionEvalFunctionArgPair
    {
        public readonly ITraceFrame EvaluateFunctionArgumentFrame;
        public readonly ITraceFrame EvaluateFunctionFrame;

        public EvalFunctionEvalFunctionArgPair(ITraceFrame evalFunctionArgFrame, ITraceFrame evalFunctionFrame)
        {
            EvaluateFunctionArgumentFrame = evalFunctionArgFrame;
            EvaluateFunctionFrame = evalFunctionFrame;
        }
    }
}
