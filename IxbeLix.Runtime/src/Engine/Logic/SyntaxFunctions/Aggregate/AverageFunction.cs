/*
 * Computes the average of a per-member value across a collection. BuildArgumentList compiles the
 * second function argument into a member-value lambda and appends it to the base arguments. That
 * lambda becomes the last parameter of one of four static Execute methods in CandidateMethodInfos,
 * one for each supported member type. Each method evaluates the lambda on every member, averages
 * the results and returns 0 for an empty collection.
 */
using System.Linq;
using System.Collections.Generic;
using System.Reflection;
using IxbeLix.Runtime.Engine.Compiler;
using System.Linq.Expressions;
using System;
using IxbeLix.Common.Instrumentation;
using IxbeLix.Runtime.Engine.ImplicitCasting;
using IxbeLix.Runtime.Engine.State;
using IxbeLix.Runtime.Engine.Dependencies;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.State.Elements;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Aggregate
{
	internal sealed class AverageFunction : AggregateFunctionBase
	{
		#region Fields

		/// <summary>
		/// Member result types passed when compiling the value lambda; each of the four has a
		/// matching Execute method below.
		/// </summary>
		private static readonly Type[] SupportedAverageTypes =
		{
			typeof(decimal),
			typeof(long),
			typeof(double),
			typeof(string)
		};

		/// <summary>
		/// Each entry pairs a member type with a result type: long members average to double, and
		/// string members are converted and average to decimal.
		/// </summary>
		private static readonly MethodInfo[] CandidateMethodInfos =
		{
			new EvaluateAggregateFunctionFilteredResultDelegate<decimal, decimal>(ExecuteDecimal).Method,
			new EvaluateAggregateFunctionFilteredResultDelegate<long, double>(ExecuteLong).Method,
			new EvaluateAggregateFunctionFilteredResultDelegate<double, double>(ExecuteDouble).Method,
			new EvaluateAggregateFunctionFilteredResultDelegate<string, decimal>(ExecuteString).Method
		};

		#endregion
		#region Initialization

		public AverageFunction() { }

		#endregion
		#region Properties

		public override Guid Id
		{
			get { return AverageFunctionBuilder.FunctionId; }
		}

		protected override MethodInfo[] CandidateMethods
		{
			get { return CandidateMethodInfos; }
		}

		#endregion
		#region Methods

		protected override IEnumerable<Expression> BuildArgumentList(IInfo targetInfo, FunctionCompileContext compileContext)
		{
			// The base arguments fill the first five parameters of the Execute methods (container,
			// collection, scope, frame id, stack); the value lambda appended below fills the
			// sixth.
			Expression[] coreArgs = base.BuildArgumentList(targetInfo, compileContext).ToArray();

			var funcInfo = (FunctionEvalInfo)targetInfo;
			FunctionEvalInfoArgumentsCollection funcArgs = funcInfo.Arguments;
			
			// Build expression for member value.
			return coreArgs.Concat(new[] { CompileMemberExpression(funcArgs[1], compileContext, InstrumentationPayloadNames.MemberValueEx, typeof(decimal), SupportedAverageTypes) /*Member value for average*/ });
		}
		
		/// <summary>
		/// Members are evaluated with the lambda's own OuterValueStack, not the stack parameter.
		/// The length check matters because Enumerable.Average throws InvalidOperationException on
		/// an empty sequence.
		/// </summary>
		public static decimal ExecuteDecimal(StateContainer container, IEngineCollection<StateContainer> collection, DependencyScope scope, long frameId, IValueStack stack, EvalCollectionMemberResult<decimal> memberValueFunc)
		{
			decimal[] averageValues = collection.GetMembers().Select(member =>
			                                                         memberValueFunc.GetResult(member, collection, scope, frameId, memberValueFunc.OuterValueStack)).ToArray();
			if (averageValues.Length > 0)
			{
				return averageValues.Average();
			}
			return 0;
		}

		/// <summary>
		/// Enumerable.Average over long yields double, so members 1 and 2 give 1.5 rather than a
		/// truncated 1.
		/// </summary>
		public static double ExecuteLong(StateContainer container, IEngineCollection<StateContainer> collection, DependencyScope scope, long frameId,IValueStack stack, EvalCollectionMemberResult<long> memberValueFunc)
		{
			long[] averageValues = collection.GetMembers().Select(member =>
			                                                      memberValueFunc.GetResult(member, collection, scope, frameId, memberValueFunc.OuterValueStack)).ToArray();
			if (averageValues.Length > 0)
			{
				return averageValues.Average();
			}
			return 0;
		}

		/// <summary>
		/// Same shape as ExecuteDecimal; an empty collection returns 0 instead of throwing.
		/// </summary>
		public static double ExecuteDouble(StateContainer container, IEngineCollection<StateContainer> collection, DependencyScope scope, long frameId,IValueStack stack, EvalCollectionMemberResult<double> memberValueFunc)
		{
			double[] averageValues = collection.GetMembers().Select(member =>
			                                                        memberValueFunc.GetResult(member, collection, scope, frameId, memberValueFunc.OuterValueStack)).ToArray();
			if (averageValues.Length > 0)
			{
				return averageValues.Average();
			}
			return 0;
		}

		public static decimal ExecuteString(StateContainer container, IEngineCollection<StateContainer> collection, DependencyScope scope, long frameId,IValueStack stack, EvalCollectionMemberResult<string> memberValueFunc)
		{
			// Each string result is converted to decimal by ImplicitCaster before averaging, and
			// every member is converted before the length check runs.
			decimal[] averageValues = collection.GetMembers().Select(member => ImplicitCaster.Convert<string, decimal>(memberValueFunc.GetResult(member, collection, scope, frameId, memberValueFunc.OuterValueStack))).ToArray();
			if (averageValues.Length > 0)
			{
				return averageValues.Average();
			}
			return 0;
		}

		#endregion
	}
}
