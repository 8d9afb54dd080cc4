using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.ImplicitCasting;
using IxbeLix.Runtime.Engine.Logic.Actions;
using IxbeLix.Runtime.Engine.State;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.State
{
	/// <summary>
	/// InvokeEntityMethod(entity, "Method", arguments...): calls the named public method of the entity's
	/// bound object with the remaining arguments and gives its result as text.
	/// </summary>
	internal sealed class InvokeEntityMethodFunction : PreResolvedArgumentsFunction
	{
		public static readonly Guid FunctionId = InvokeEntityMethodFunctionBuilder.FunctionId;
		public override Guid Id { get { return FunctionId; } }

		protected override Expression EvaluateFromResolvedArguments(IInfo info, FunctionCompileContext compileContext, Expression[] args)
		{
			// The builder gives at least the entity and the method name.
			return Expressions.Invoke(args[0], args[1], args.Skip(2));
		}

		/// <summary>
		/// The method is found by case-insensitive name and argument count; each argument is converted
		/// to its parameter's type.
		/// </summary>
		public static string Execute(object entityObject, string methodName, object[] arguments)
		{
			MethodInfo method = entityObject.GetType().GetMethods().Single(m => m.Name.Equals(methodName, StringComparison.OrdinalIgnoreCase) && m.GetParameters().Length == arguments.Length);
			var parameters = method.GetParameters();
			object result = method.Invoke(entityObject, arguments.Select((argument, index) => ImplicitCaster.Convert(argument, parameters[index].ParameterType)).ToArray());
			return ImplicitCaster.Convert<string>(result);
		}

		public static class Expressions
		{
			private static readonly MethodInfo _executeMethodInfo = new Func<object, string, object[], string>(Execute).Method;

			public static Expression Invoke(Expression entity, Expression methodName, IEnumerable<Expression> arguments)
			{
				return ExpressionFactory.Call(_executeMethodInfo,
					ExecuteMethodActionFunction.Expressions.GetBoundValueFromContainer(entity.EnsureCastTo(typeof(StateContainer))),
					methodName.EnsureCastToString(),
					Expression.NewArrayInit(typeof(object), arguments.Select(argument => argument.EnsureObjectResult())));
			}
		}
	}
}
