/*
 * Compiles a map-data action into an expression block that evaluates the source as a string,
 * registers the source type and the three matching options as constants, builds the target as an
 * assignment target, and calls the static MapData method before yielding true. At run time MapData
 * rejects a primitive target, then hands the text to the XML mapper when the type is XML and to
 * the JSON mapper otherwise. The dependency scope, frame id and value stack from the compile
 * context are passed through to the mapper. The nested Expressions class looks up MapData's
 * MethodInfo once in its static constructor, so every compiled map-data action calls that same
 * method.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;
using IxbeLix.Common;
using IxbeLix.Common.Instrumentation;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository;
using IxbeLix.Repository.EndPoints;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.Dependencies;
using IxbeLix.Runtime.Engine.ImplicitCasting;
using IxbeLix.Runtime.Engine.State;
using IxbeLix.Runtime.Engine.State.Elements;
using Newtonsoft.Json.Linq;

namespace IxbeLix.Runtime.Engine.Logic.Actions
{
    /// <summary>
    /// Compiles an action that maps XML or JSON text onto a non-primitive target entity.
    /// </summary>
    internal class MapDataActionFunction : Function
    {
        public override Guid Id { get { return FunctionIds.MapDataActionFunction; } }

        protected override Expression BuildExpression(IInfo targetInfo, FunctionCompileContext compileContext)
        {
            var targetInfoAs = (IMapDataActionInfo)targetInfo;
            List<Expression> expressions = new List<Expression>();
            // The cast to string happens in the tree, so MapData always receives text whatever
            // type the source evaluates to.
            var sourceArg = ExpressionBuilder.BuildFunctionArgument(compileContext, targetInfoAs.SourceExpressionEval).EnsureCastToString();
            // The options are registered as constants and passed as expressions, matching
            // MapData's runtime parameters.
            var dataType = compileContext.RegisterConstant(targetInfoAs.SourceType);
            var ignoreCastingErrors = compileContext.RegisterConstant(targetInfoAs.IgnoreCastingErrors);
            var ignoreDataShapeErrors = compileContext.RegisterConstant(targetInfoAs.IgnoreDataShapeErrors);
            var useCaseInsensitiveNameMatch = compileContext.RegisterConstant(targetInfoAs.UseCaseInsensitiveNameMatch);
            // Built as an assignment target rather than a value, so MapData gets the element
            // itself and the mappers can write into it.
            Expression targetElement = ExpressionBuilder.BuildFunctionArgumentAssignmentTarget(compileContext, targetInfoAs.TargetExpressionEval);
            Expression mapDataExpression = Expressions.CallMapData(sourceArg, dataType, targetElement, ignoreCastingErrors, ignoreDataShapeErrors, useCaseInsensitiveNameMatch, compileContext.ScopeExpr, compileContext.FrameIdExpr, compileContext.ValueStackExpr);
            expressions.Add(mapDataExpression);
            expressions.Add(TrueExpression);
            // A block's value is its last expression, so the action yields true; if MapData
            // throws, that value is never reached.
            return Expression.Block(expressions);
        }

        /// <summary>
        /// A primitive target is rejected up front, before any parsing.
        /// </summary>
        public static void MapData(string source, SourceDocumentDataType dataType, IStateElement targetElement, bool ignoreCastingErrors, bool ignoreDataShapeErrors, bool useCaseInsensitiveNameMatch, DependencyScope scope, long frameId, IValueStack valueStack)
        {
            if (targetElement.IsPrimitive)
            {
                throw EngineExceptionFactory.CannotMapDataToPrimitiveField(targetElement.ElementInfo.Name);
            }

            // Every type other than XmlDocument is treated as JSON.
            if (dataType == SourceDocumentDataType.XML)
            {
                // The XML mapper takes no merge strategy, unlike the JSON call below.
                XmlValueMapper.Map(source, ignoreCastingErrors, ignoreDataShapeErrors, useCaseInsensitiveNameMatch, targetElement, scope, frameId, valueStack);
            }
            else
            {
                // JSON always uses the Merge strategy, so the mapping merges into the target's
                // existing data rather than choosing a strategy per action.
                JsonValueMapper.Map(source, JsonValueMapper.MergeStrategy.Merge, ignoreCastingErrors, ignoreDataShapeErrors, useCaseInsensitiveNameMatch, targetElement, scope, frameId, valueStack, null);
            }
        }

        #region Expressions
        public static class Expressions
        {
            private static readonly MethodInfo _mapData;
            static Expressions()
            {
                // Casting to an Action with MapData's exact parameter types selects this method
                // and stops compiling if its signature changes.
                _mapData = ((Action<string, SourceDocumentDataType, IStateElement, bool, bool, bool, DependencyScope, long, IValueStack>)MapData).GetMethodInfo();
            }
            /// <summary>
            /// Arguments are positional, so the nine expressions must follow MapData's parameter
            /// order; a type mismatch makes Expression.Call throw when the tree is built, not when
            /// it runs.
            /// </summary>
            public static Expression CallMapData(Expression sourceExpr, Expression sourceDocumentTypeExpr, Expression targetElementExpr, Expression ignoreCastingErrorsExpr, Expression ignoreDataShapeErrorsExpr, Expression useCaseInsensitiveNameMatchExpr, Expression dependencyScopeExpr, Expression frameExpr, Expression valueStackExpr) => Expression.Call(_mapData, sourceExpr, sourceDocumentTypeExpr, targetElementExpr, ignoreCastingErrorsExpr, ignoreDataShapeErrorsExpr, useCaseInsensitiveNameMatchExpr, dependencyScopeExpr, frameExpr, valueStackExpr);
        }
        #endregion
    }
}
