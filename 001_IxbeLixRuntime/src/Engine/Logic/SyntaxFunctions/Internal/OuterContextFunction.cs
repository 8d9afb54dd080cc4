using System;
using System.Linq.Expressions;

using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Internal;

/// <summary>
/// Declares only the id; it has no build override here.
/// </summary>
internal class OuterContextFunction : Function
{
	public static Guid FunctionId = OuterContextFunctionBuilder.FunctionId;

	public override Guid Id => FunctionId;
}
