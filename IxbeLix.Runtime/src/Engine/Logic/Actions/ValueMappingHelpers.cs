/*
 * Builds expression trees that map values between external objects, such as SQL query rows, and
 * engine state, using one InfoBasedValueMapping per mapping. MapInbound, MapOutbound and
 * MapInboundQueryResult wrap the generated code in a try/catch from MakeErrorHandler, which turns
 * a ValueMappingException into an engine exception at run time. The nested Expressions class holds
 * MethodInfos for the row-selection helpers, so the compiled code calls GetValueAccessorFirstRow
 * and its siblings when it runs, not when it is built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using IxbeLix.Repository;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.Data;

namespace IxbeLix.Runtime.Engine.Logic.Actions
{
	internal static class ValueMappingHelpers
	{
		#region Private Methods

		/// <summary>
		/// Throws for both directions; the compiled catch block passes outbound in, but the method
		/// does not use it.
		/// </summary>
		private static void HandleMappingError(bool outbound, ValueMappingException ex)
		{
			throw ex.ToEngineException();
		}

		#endregion

		#region Public Static Methods

		/// <summary>
		/// Materializes the sequence once so it can be counted: zero rows give null, one row gives
		/// that row, and two or more throw.
		/// </summary>
		public static ValueAccessor GetValueAccessorFirstRow(IEnumerable<ValueAccessor> accessors)
		{
			var rows = accessors.ToArray();
			var count = rows.Length;

			if (count > 1)
			{
				throw new InvalidOperationException(string.Format("Expected 0 or 1 rows, received {0}.", count));
			}

			return rows.FirstOrDefault();
		}

		/// <summary>
		/// Works like GetValueAccessorFirstRow, except that an empty result becomes a one-value
		/// accessor holding defaultValue instead of null.
		/// </summary>
		public static ValueAccessor GetValueAccessorFirstRowWithDefault(IEnumerable<ValueAccessor> accessors, object defaultValue)
		{
			var rows = accessors.ToArray();
			var count = rows.Length;

			if (count > 1)
			{
				throw new InvalidOperationException(string.Format("Expected 0 or 1 rows, received {0}.", count));
			}

			ValueAccessor firstRow;
			if (count == 0)
			{
				firstRow = new SingleValueValueAccessor(defaultValue);
			}
			else
			{
				firstRow = rows[0];
			}

			return firstRow;
		}

		/// <summary>
		/// Reads a scalar: zero rows return defaultValue, and a single row must have exactly one
		/// column. For example, one row with the single column 42 returns 42, while a row with two
		/// columns throws.
		/// </summary>
		public static object GetValueAccessorFirstColumnInFirstRow(IEnumerable<ValueAccessor> accessors, object defaultValue)
		{
			var rows = accessors.ToArray();
			var count = rows.Length;

			if (count > 1)
			{
				throw new InvalidOperationException(string.Format("Expected 0 or 1 rows, received {0}.", count));
			}

			var accessor = rows.FirstOrDefault();
			
			if (accessor == null)
			{
				return defaultValue;		
			}

			if (accessor.Count != 1)
			{
				throw new InvalidOperationException(string.Format("Error assigning scalar value from implicitly-mapped SQL query; expected 1 column but received {0}.", accessor.Count));
			}

			return accessor[0];
		}

		/// <summary>
		/// Chooses how to read a query result from the expression's static type and the mapping's
		/// shape. For a row sequence, a container mapping takes the single row, a primitive mapping
		/// with child mappings takes that row or a default row, and a plain primitive mapping takes
		/// the single column value. For a single ValueAccessor, a plain primitive mapping uses its
		/// first value.
		/// </summary>
		public static Expression MapInboundQueryResult(FunctionCompileContext compileContext, Expression externalObjectExpr, Expression defaultValueExpr, IValueMappingInfo mappingInfo)
		{
			var vm = new InfoBasedValueMapping(mappingInfo);

			if (typeof(IEnumerable<ValueAccessor>).IsAssignableFrom(externalObjectExpr.Type))
			{
				if (vm.IsContainer())
				{
					externalObjectExpr = Expressions.GetFirstRow(externalObjectExpr);
				}
				else if (vm.IsPrimitive())
				{
					if (mappingInfo.ChildMappings_HasMembers)
					{
						externalObjectExpr = Expressions.GetFirstRowWithDefault(externalObjectExpr, defaultValueExpr);
						// Returns here with the flag passed as true and without the try/catch that
						// the final line adds.
						return vm.MapInbound(externalObjectExpr, compileContext, true);
					}

					externalObjectExpr = Expressions.GetFirstColumnInFirstRow(externalObjectExpr, defaultValueExpr);
				}
			}
			else if (externalObjectExpr.Type == typeof(ValueAccessor))
			{ 
				if (vm.IsPrimitive())
				{
					if (mappingInfo.ChildMappings_HasMembers)
					{
						// As in the sequence case, a primitive mapping with child mappings maps
						// the whole accessor directly and skips the try/catch wrapper.
						return vm.MapInbound(externalObjectExpr, compileContext, true);
					}

					externalObjectExpr = ValueAccessor.Expressions.GetFirst(externalObjectExpr);

				}
			}

			return MakeErrorHandler(false, vm.MapInbound(externalObjectExpr, compileContext, false));
		}

		public static Expression MapInbound(FunctionCompileContext compileContext, Expression externalObjectExpr, IEnumerable<IValueMappingInfo> mappings)
		{
			var steps = new List<Expression>();

			foreach (var mapping in mappings)
			{
				var tm = new InfoBasedValueMapping(mapping);
				steps.Add(tm.MapInbound(externalObjectExpr, compileContext, true));
			}

			// An empty mapping list yields a void no-op with no try/catch; otherwise the block's
			// value is that of the last step.
			return steps.Count > 0
				       ? MakeErrorHandler(false, Expression.Block(steps))
				       : Expression.Empty();
		}

		public static Expression MapOutbound(FunctionCompileContext compileContext, Expression externalObjectExpr, IEnumerable<IValueMappingInfo> mappings)
		{
			var steps = new List<Expression>();

			foreach (var mapping in mappings)
			{
				var tm = new InfoBasedValueMapping(mapping);
				steps.Add(tm.MapOutbound(externalObjectExpr, compileContext));
			}

			return steps.Count > 0
				       ? MakeErrorHandler(true, Expression.Block(steps))
				       : Expression.Empty();
		}

		/// <summary>
		/// The catch body calls HandleMappingError, which always throws; the trailing Default only
		/// gives the catch the same type as expr, as Expression.TryCatch requires.
		/// </summary>
		public static Expression MakeErrorHandler(bool outbound, Expression expr)
		{
			var varException = Expression.Variable(typeof(ValueMappingException));

			return Expression.Block(new [] { varException },
			                        Expression.TryCatch(
			                        	expr,
			                        	Expression.Catch(varException,
			                        	                 Expression.Block(Expressions.HandleMappingException(outbound, varException),
			                        	                                  Expression.Default(expr.Type)))));
		}

		#endregion

		#region Helper Class: Expressions

		public static class Expressions
		{
			/// <summary>
			/// Taking the MethodInfos from method-group delegates, rather than looking them up by
			/// name, ties them to the methods at compile time.
			/// </summary>
			static Expressions()
			{
				_getHandleMappingErrorMethodInfo = ((Action<bool, ValueMappingException>)HandleMappingError).Method;
				_getFirstRow = ((Func<IEnumerable<ValueAccessor>, ValueAccessor>)GetValueAccessorFirstRow).Method;
				_getFirstRowWithDefault = ((Func<IEnumerable<ValueAccessor>, object, ValueAccessor>)GetValueAccessorFirstRowWithDefault).Method;
				_getFirstColumnInFirstRow = ((Func<IEnumerable<ValueAccessor>, object, object>)GetValueAccessorFirstColumnInFirstRow).Method;
			}

			private static readonly System.Reflection.MethodInfo _getHandleMappingErrorMethodInfo;
			private static readonly System.Reflection.MethodInfo _getFirstRow;
			private static readonly System.Reflection.MethodInfo _getFirstRowWithDefault;
			private static readonly System.Reflection.MethodInfo _getFirstColumnInFirstRow;

			public static Expression HandleMappingException(bool outbound, Expression ex)
			{
				return ExpressionFactory.Call(_getHandleMappingErrorMethodInfo, Expression.Constant(outbound), ex);
			}

			public static Expression GetFirstRow(Expression accessors)
			{
				return ExpressionFactory.Call(_getFirstRow, accessors);
			}

			public static Expression GetFirstRowWithDefault(Expression accessors, Expression defaultValue)
			{
				// The helper's defaultValue parameter is object, so the default expression is made
				// object-typed to fit the call.
				return ExpressionFactory.Call(_getFirstRowWithDefault, accessors, BindingUtils.EnsureObjectResult(defaultValue));
			}

			public static Expression GetFirstColumnInFirstRow(Expression accessors, Expression defaultValue)
			{
				return ExpressionFactory.Call(_getFirstColumnInFirstRow, accessors, BindingUtils.EnsureObjectResult(defaultValue));
			}
			
		} 
		
		#endregion
	}
}
