/*
 * Compiles the to-date conversion. A single argument is implicitly cast to a date. Two or more
 * arguments are read as year, month and an optional day that defaults to 1, then built into a
 * DateTime and passed through Expressions.Date.
 */
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.ImplicitCasting;
using IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Date;
using System.Linq.Expressions;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Conversion
{

	internal sealed class ToDateFunction : DateFunctionBase
	{
		public static System.Guid FunctionId = Repository.Infos.Builders.ToDateFunctionBuilder.FunctionId;
		public override System.Guid Id
		{
			get
			{
				return FunctionId;
			}
		}


		protected override System.Linq.Expressions.Expression EvaluateFromResolvedArguments(IInfo targetInfo, FunctionCompileContext compileContext, System.Linq.Expressions.Expression[] args)
		{
			if (args.Length == 1)
			{
				return ImplicitCastExtensions.EnsureCastToDate(args[0]);
			}
			return Expressions.Date(Expressions.NewDateTime(args[0], args[1], args.Length > 2 ? args[2] : Int32Caster.One));
		}
	}
}
