/*
 * Gives compiled rules a common shape for query rows and parameter sets, plus expression-tree
 * builders that read them. The nested Expressions class caches reflection metadata once, in its
 * static constructor, and every builder then reuses those cached members. Each builder takes an
 * expression and returns a new property-read or method-call expression; nothing is evaluated until
 * the compiled rule runs. The builders cover the accessor's Count and first value, and the row,
 * output-parameter and return-value members of the three query result types.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;
using IxbeLix.Runtime.Engine.Compiler;

namespace IxbeLix.Runtime.Engine.Data
{
    /// <summary>
    /// Row or parameter set readable by position or by column name; compiled rules reach it through
    /// the Expressions helpers.
    /// </summary>
    internal abstract class ValueAccessor
    {
        /// <summary>
        /// Subclasses supply all storage and lookup; the base class holds no state.
        /// </summary>
        protected ValueAccessor()
        {
        }

        public abstract int Count { get; }
        public abstract object this[int index] { get; set; }
        public abstract object this[string name] { get; set; }

        public static class Expressions
        {
            private static readonly PropertyInfo _countPropertyInfo;
            /// <summary>
            /// The SelectValue fields hold DataQueryScalarResult members and the Execute fields
            /// hold DataQueryExecuteResult members, as filled in by the static constructor.
            /// </summary>
            private static readonly PropertyInfo _selectRowsQueryResultsPropertyInfo;
            private static readonly PropertyInfo _selectRowsOutParametersPropertyInfo;
            private static readonly PropertyInfo _selectValueQueryResultsPropertyInfo;
            private static readonly PropertyInfo _selectValueOutParametersPropertyInfo;
            private static readonly PropertyInfo _executeQueryResultsPropertyInfo;
            private static readonly PropertyInfo _executeOutParametersPropertyInfo;
            /// <summary>
            /// Holds only the getter of the int indexer, so the builders can read by position but
            /// cannot build an assignment through it.
            /// </summary>
            private static readonly MethodInfo _intIndexMethodInfo;

            /// <summary>
            /// MemberInfos are taken from sample lambdas so renames stay checked by the compiler;
            /// any conversion wrapper is removed first.
            /// </summary>
            static Expressions()
            {
                Expression<Func<ValueAccessor, int>> countExpr = va => va.Count;
                // The index is a sample value; only the indexer getter method is kept.
                Expression<Func<ValueAccessor, object>> indexIntExpr = va => va[0];
                // Rows is an array with one ValueAccessor per row, while OutputParameters is a
                // single accessor for the whole result.
                Expression<Func<DataQueryResultSet, ValueAccessor[]>> selectRowsQueryResultsExpr = result => result.Rows;
                Expression<Func<DataQueryResultSet, ValueAccessor>> selectRowsOutputParametersExpr = result => result.OutputParameters;
                Expression<Func<DataQueryScalarResult, ValueAccessor>> selectSingleValueQueryResultExpr = result => result.Row;
                Expression<Func<DataQueryScalarResult, ValueAccessor>> selectSingleValueOutParamsExpr = result => result.OutputParameters;
                // ReturnValue is an int rather than an accessor, so Count and GetFirst cannot be
                // applied to what DataQueryExecuteResult_Value builds.
                Expression<Func<DataQueryExecuteResult, int>> selectExecuteQueryResultExpr = result => result.ReturnValue;
                Expression<Func<DataQueryExecuteResult, ValueAccessor>> selectExecuteOutParamsExpr = result => result.OutputParameters;

                // If a lambda body were not the expected member or call node, these casts would
                // throw inside the static constructor. The Expressions type would then fail to
                // initialize, and every later use would raise TypeInitializationException.
                _countPropertyInfo = (PropertyInfo)((MemberExpression)countExpr.Body.UnwrapConversionExpression()).Member;
                _intIndexMethodInfo = ((MethodCallExpression)indexIntExpr.Body.UnwrapConversionExpression()).Method;
                _selectRowsQueryResultsPropertyInfo = (PropertyInfo)((MemberExpression)selectRowsQueryResultsExpr.Body.UnwrapConversionExpression()).Member;
                _selectRowsOutParametersPropertyInfo = (PropertyInfo)((MemberExpression)selectRowsOutputParametersExpr.Body.UnwrapConversionExpression()).Member;
                _selectValueQueryResultsPropertyInfo = (PropertyInfo)((MemberExpression)selectSingleValueQueryResultExpr.Body.UnwrapConversionExpression()).Member;
                _selectValueOutParametersPropertyInfo = (PropertyInfo)((MemberExpression)selectSingleValueOutParamsExpr.Body.UnwrapConversionExpression()).Member;
                _executeQueryResultsPropertyInfo = (PropertyInfo)((MemberExpression)selectExecuteQueryResultExpr.Body.UnwrapConversionExpression()).Member;
                _executeOutParametersPropertyInfo = (PropertyInfo)((MemberExpression)selectExecuteOutParamsExpr.Body.UnwrapConversionExpression()).Member;
            }

            public static Expression Count(Expression valueAccessor)
            {
                // The input is converted to ValueAccessor first so typed subclasses and
                // object-typed expressions both bind to the base property.
                return Expression.Convert(valueAccessor, typeof(ValueAccessor)).Property(_countPropertyInfo);
            }

            public static Expression GetFirst(Expression valueAccessor)
            {
                // Reads index zero; if the accessor is empty, the failure comes from the indexer
                // implementation when the expression runs.
                return Expression.Convert(valueAccessor, typeof(ValueAccessor)).Call(_intIndexMethodInfo, ImplicitCasting.Int32Caster.Zero);
            }

            public static Expression DataQueryResultSet_Rows(Expression dataQueryResultSet)
            {
                // Unlike Count and GetFirst, the argument is passed to Property with no conversion
                // to the declaring type.
                return dataQueryResultSet.Property(_selectRowsQueryResultsPropertyInfo);
            }

            public static Expression DataQueryResultSet_OutputParameters(Expression dataQueryResultSet)
            {
                // Reads the result set's own output parameters, which come from the same result
                // object as Rows but are separate from any single row.
                return dataQueryResultSet.Property(_selectRowsOutParametersPropertyInfo);
            }

            public static Expression DataQueryScalarResult_Row(Expression dataQueryScalarResult)
            {
                // Reads the one Row accessor of a scalar result; pairing it with GetFirst gives an
                // expression for the first value of that row.
                return dataQueryScalarResult.Property(_selectValueQueryResultsPropertyInfo);
            }

            public static Expression DataQueryScalarResult_OutputParameters(Expression dataQueryScalarResult)
            {
                return dataQueryScalarResult.Property(_selectValueOutParametersPropertyInfo);
            }

            public static Expression DataQueryExecuteResult_Value(Expression dataQueryExecuteResult)
            {
                // Produces an int-typed expression holding the return value of an execute query.
                return dataQueryExecuteResult.Property(_executeQueryResultsPropertyInfo);
            }

            public static Expression DataQueryExecuteResult_OutputParameters(Expression dataQueryExecuteResult)
            {
                // Built the same way as the other output-parameter readers, but bound to the
                // DataQueryExecuteResult property.
                return dataQueryExecuteResult.Property(_executeOutParametersPropertyInfo);
            }
        }
    }
}
