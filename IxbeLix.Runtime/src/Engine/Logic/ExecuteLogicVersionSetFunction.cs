using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.Dependencies;
using IxbeLix.Runtime.Engine.ImplicitCasting;
using IxbeLix.Runtime.Engine.Logic.Rules;
using IxbeLix.Runtime.Engine.State;

namespace IxbeLix.Runtime.Engine.Logic
{
	/// <summary>
	/// Runs versioned logic: the active version index (0 for the default logic, n for the n-th
	/// version) picks which logic runs, and the name of the chosen version is stored in the set's
	/// active version name field. Where children own dependencies, the logic of a version that
	/// stops being active is undone.
	/// </summary>
	internal class ExecuteLogicVersionSetFunction : Function
	{
		public static Guid FunctionId = FunctionIds.LogicVersionSetFunction;

		public override Guid Id
		{
			get { return FunctionId; }
		}

		protected override Expression BuildExpression(IInfo targetInfo, FunctionCompileContext compileContext)
		{
			var info = (ILogicVersionSetInfo)targetInfo;

			var defaultExpr = BuildVersionExpression(compileContext, info, info.DefaultVersionName, info.DefaultLogic);

			// Without versions there is no index formula and only the default logic applies.
			if (!info.HasVersions)
				return Expression.Block(defaultExpr, TrueExpression);

			var versionNames = info.GetVersionNames().ToArray();
			var cases = new List<SwitchCase>();
			for (int i = 0; i < info.VersionCount; i++)
			{
				// Version indexes from the formula start at 1; index 0 (no version in effect) and
				// any unmatched index run the default logic.
				cases.Add(Expression.SwitchCase(BuildVersionExpression(compileContext, info, versionNames[i], info.VersionedLogic(i)), Expression.Constant(i + 1)));
			}

			var versionIndex = compileContext.BuildFunctionArgument(info.ActiveVersionIndexEvalInfo, LogicInfoArgument.VersionIndex).EnsureCastToInt32();

			return Expression.Block(Expression.Switch(versionIndex, defaultExpr, cases.ToArray()), TrueExpression);
		}

		private static Expression BuildVersionExpression(FunctionCompileContext compileContext, ILogicVersionSetInfo info, string versionName, IEnumerable<ILogicInfo> logic)
		{
			var expressions = new List<Expression>
			{
				Expressions.SelectVersion(compileContext, info, versionName)
			};

			foreach (var logicInfo in logic)
			{
				expressions.Add(RuleEngine.Expressions.Execute(compileContext, logicInfo));
			}

			expressions.Add(Expression.Empty());
			return Expression.Block(expressions);
		}

		/// <summary>
		/// Stores the name of the version about to run. When the children own dependencies and
		/// another version ran before, that version's logic is undone first.
		/// </summary>
		public static void SelectVersion(StateContainer container, ILogicVersionSetInfo info, string versionName, DependencyScope scope, long frameId, IValueStack stack)
		{
			var nameElement = container.GetElement(info.ActiveVersionNameFieldInfo);

			// The previous name is read without recording a dependency on it.
			var previousName = nameElement.GetValue(scope.CreateNoDepsScope(), frameId, stack) as string;
			if (previousName == versionName)
				return;

			if (previousName != null && ((ILogicalContainerInfo)info).ChildrenCanOwnDependencies)
			{
				IEnumerable<ILogicInfo> previousLogic = null;
				if (previousName == info.DefaultVersionName)
				{
					previousLogic = info.DefaultLogic;
				}
				else
				{
					var versionNames = info.GetVersionNames().ToList();
					var previousIndex = versionNames.IndexOf(previousName);
					if (previousIndex >= 0)
						previousLogic = info.VersionedLogic(previousIndex);
				}

				if (previousLogic != null)
				{
					foreach (var logicInfo in previousLogic)
					{
						ExecuteOptimizedSimpleRuleFunction.Retract(container, logicInfo, scope, frameId, stack);
					}
				}
			}

			nameElement.SetValue(versionName, scope, frameId, stack);
		}

		private static class Expressions
		{
			private static readonly MethodInfo _selectVersionMethodInfo;

			static Expressions()
			{
				_selectVersionMethodInfo = new Action<StateContainer, ILogicVersionSetInfo, string, DependencyScope, long, IValueStack>(ExecuteLogicVersionSetFunction.SelectVersion).Method;
			}

			public static Expression SelectVersion(FunctionCompileContext compileContext, ILogicVersionSetInfo info, string versionName)
			{
				return ExpressionFactory.Call(_selectVersionMethodInfo, compileContext.ContextExpr, compileContext.RegisterConstant(info), Expression.Constant(versionName, typeof(string)), compileContext.ScopeExpr, compileContext.FrameIdExpr, compileContext.ValueStackExpr);
			}
		}
	}
}
