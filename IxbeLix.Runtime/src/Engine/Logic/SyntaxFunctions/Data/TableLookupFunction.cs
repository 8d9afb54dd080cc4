/*
 * Compiles a table lookup into a call to Lookup, which queries a table container for one field of
 * the first row that matches name/value pairs and falls back to a default value. At compile time
 * the arguments are split into container, field name, pairs and an optional default. At run time
 * Lookup turns the pairs into a parameterized where clause, and GetArgumentType picks each
 * parameter's data type from the boxed value. The nested Expressions class holds the reflected
 * method and constructor that these trees call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.Data;
using IxbeLix.Runtime.Engine.Dependencies;
using IxbeLix.Runtime.Engine.ImplicitCasting;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Data
{
	internal sealed class TableLookupFunction : PreResolvedArgumentsFunction
	{
		public static readonly Guid FunctionId = TableLookupFunctionBuilder.FunctionId;

		public override Guid Id => FunctionId;

		protected override Expression EvaluateFromResolvedArguments(IInfo info, FunctionCompileContext compileContext, Expression[] args)
		{
			var functionEvalInfo = (IFunctionEvalInfo)info;
			var tableContainerExpr = Expression.Convert(args[0], typeof(ITableDataContainer));
			var returnFieldExpr = args[1].EnsureCastToString();

			// parse the lookup parameters
			var i = 2;
			var functionParameters = new List<Expression>();
			// Reads pairs from index 2 while a full pair remains. With 6 args the pairs are (2,3)
			// and (4,5) and i ends at 6; with 7 args the same pairs are read and args[6] is left
			// over as the default.
			for (; i + 2 <= args.Length; i += 2)
			{
				// even parameters must be output as string names
				var name = args[i].EnsureCastToString();

				// odd parameters can be any type, but first cast up to the parameter type
				var value = BindingUtils.EnsureObjectResult(args[i + 1].EnsureCastTo(TypeUtils.ToCLRType(functionEvalInfo.Arguments[i + 1].ResultDataType, true)));

				functionParameters.Add(Expressions.CreateFunctionParameter(name, value));
			}

			// make sure default value is cast up to the lookup result type
			var defaultValueExpr = i + 1 == args.Length
				? BindingUtils.EnsureObjectResult(args[i].EnsureCastTo(TypeUtils.ToCLRType(functionEvalInfo.ResultDataType, true)))
				: Expression.Default(typeof(object));

			var lookupMatchesExpr = Expression.NewArrayInit(typeof(FunctionParameter), functionParameters);

			return Expressions.TableLookup(compileContext, tableContainerExpr, returnFieldExpr, lookupMatchesExpr, defaultValueExpr)
				.EnsureCastTo(TypeUtils.ToCLRType(functionEvalInfo.ResultDataType, true));
		}

		public static FunctionParameter NewFunctionParameter(string s, object o)
		{
			return new FunctionParameter(s, o);
		}

		public static object Lookup(RuleEngine engine, ITableDataContainer container, string returnField, FunctionParameter[] matches, object defaultValue, DependencyScope scope, long frameId, RuleSessionDataProvider dataProvider)
		{
			var queryParameterList = new List<QueryParameter>();
			var whereClauseBuilder = new StringBuilder();

			for (var i = 0; i < matches.Length; i++)
			{
				if (i > 0)
				{
					whereClauseBuilder.Append(" AND ");
				}

				var functionParam = matches[i];
				// A null value becomes an is-null test with no query parameter. For matches ("A",
				// 5) and ("B", null) the clause is "A = @Parameter1 AND B is null", with one
				// Integer parameter.
				if (functionParam.Value == null)
				{
					whereClauseBuilder.Append(functionParam.Name + " is null");
				}
				else
				{
					// Parameters are numbered by match position, not by parameter count, so a null
					// match leaves a gap in the numbering.
					var parameterName = string.Format("@Parameter{0}", i + 1);
                    queryParameterList.Add(new QueryParameter(parameterName, GetArgumentType(functionParam.Value), functionParam.Value));
					whereClauseBuilder.Append(functionParam.Name + " = " + parameterName);
				}
			}

			bool hasRows;
		    // Only the return field is requested, filtered by the built where clause. With no
		    // matches the clause is an empty string.
		    var resultValue = container.ExecuteRows(engine, (IDataInfo) container.Info, 
                    frameId, container.CacheTimeout, new[] { returnField }, 
                    out hasRows, queryParameterList.ToArray(),
                    whereClauseBuilder.ToString(), null).Rows.FirstOrDefault();

		    // A missing first row yields the default value, which is null when no default argument
		    // was given.
		    return resultValue != null ? resultValue[returnField] : defaultValue;
		}

        /// <summary>
        /// Tests the boxed value in this order. Any other runtime type, such as long or double,
        /// falls through to the string type.
        /// </summary>
        private static DataTypeInfo GetArgumentType(object arg)
        {
            if (arg is bool)
                return new BooleanDataTypeInfo();
            if (arg is int)
                return new IntegerDataTypeInfo();
            if (arg is Decimal)
                return new DecimalDataTypeInfo();
            if (arg is IxbeLix.Runtime.Date)
                return new DateDataTypeInfo();
            if (arg is DateTime)
                return new DateTimeDataTypeInfo();
            return new StringDataTypeInfo();//strings, and anything else
        }

        private static class Expressions
		{
            /// <summary>
            /// Casting the method group to a Func gives the MethodInfo of Lookup, so TableLookup
            /// must pass its arguments in this same order.
            /// </summary>
            private static readonly MethodInfo _getLookupMethodInfo = ((Func<RuleEngine/*engine*/, ITableDataContainer/*container*/, string/*returnField*/, FunctionParameter[]/*matches*/, object/*defaultValue*/, DependencyScope/*scope*/, long/*frameId*/, RuleSessionDataProvider/*dataProvider*/, object>)Lookup).Method;
            private static readonly ConstructorInfo _functionParameterConstructorInfo = typeof(FunctionParameter).GetConstructor(new[] { typeof(string)/*name*/, typeof(object)/*value*/ });

			public static Expression TableLookup(FunctionCompileContext compileContext, Expression tableContainer, Expression returnField, Expression matches, Expression defaultValue)
			{
                    // ReSharper disable once AssignNullToNotNullAttribute -- GetLookupMethodInfo is non-null
				return ExpressionFactory.Call
					(
                            _getLookupMethodInfo,
                            compileContext.EngineExpr,			// engine
						tableContainer						// container
                            , returnField							// returnField
                            , matches								// matches
						, defaultValue						// defaultValue
                            , compileContext.ScopeExpr			// scope
                            , compileContext.FrameIdExpr			// frameId
                            , compileContext.DataProviderExpr	// dataProvider
					);
			}

			public static Expression CreateFunctionParameter(Expression name, Expression value)
			{
				// ReSharper disable once AssignNullToNotNullAttribute  -- _functionParameterConstructorInfo is non-null
				return Expression.New(_functionParameterConstructorInfo, name, value);
			}
		}
	}
}
