/*
 * Compiles the index-of function, which finds the one-based position of a container within a
 * collection element and returns -1 when it is absent. BuildExpression compiles the collection and
 * member arguments and evaluates the member once into a variable. It then emits a call to Execute
 * through the MethodInfo cached in Expressions, and Execute searches the member's parent contexts
 * at run time.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.Dependencies;
using IxbeLix.Runtime.Engine.ImplicitCasting;
using IxbeLix.Runtime.Engine.State;
using IxbeLix.Runtime.Engine.State.Elements;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.State
{
    internal class IndexOfFunction : Function
    {
        private static readonly Guid FunctionId = FunctionIds.IndexOfArrayElementFunction;
        public override Guid Id => FunctionId;
        
        /// <summary>
        /// The value -1 cannot clash with a found position, since positions start at 1.
        /// </summary>
        private const int DefaultIndex = -1;

        protected override Expression BuildExpression(IInfo targetInfo, FunctionCompileContext compileContext)
        {
            var evalInfo = (IFunctionEvalInfo) targetInfo;
            // Argument 0 is the collection and argument 1 the member; both must be present or
            // ElementAt throws.
            var collection = ExpressionBuilder.BuildFunctionArgument(compileContext, evalInfo.Arguments.ElementAt(0));
            var member = ExpressionBuilder.BuildFunctionArgument(compileContext, evalInfo.Arguments.ElementAt(1));

            var c = Expression.Variable(member.Type);

            // A NullReferenceException raised while evaluating the member turns it into a null
            // container, which Execute answers with -1.
            var earlyBoundArgument = Expression.TryCatch(Expression.Block(Expression.Assign(c, member)),
                Expression.Catch(typeof(NullReferenceException),
                    Expression.Block(Expression.Assign(c, Expression.Default(typeof(StateContainer))))));

            // At run time the member is cast to StateContainer and the collection converted to
            // CollectionElement. A null collection makes Execute accept contexts of any
            // collection.
            return Expression.Block(new[] { c }, earlyBoundArgument,
                Expressions.IndexOf(compileContext, c.EnsureCastTo(typeof(StateContainer)),
                    Expression.Convert(collection, typeof(CollectionElement))));
        }
        
        private static class Expressions
        {
            /// <summary>
            /// The MethodInfo is taken from a delegate bound to Execute, so the emitted call
            /// follows Execute's signature.
            /// </summary>
            private static readonly System.Reflection.MethodInfo _getExecuteMethodInfo =
                ((Func<StateContainer, CollectionElement, DependencyScope, long, IValueStack, int>)Execute).Method;

            public static Expression IndexOf(FunctionCompileContext compileContext, Expression member, Expression collection)
            {
                return ExpressionFactory.Call(_getExecuteMethodInfo, member, collection, compileContext.ScopeExpr, compileContext.FrameIdExpr, compileContext.ValueStackExpr);
            }
        }

        public static int Execute(StateContainer member, CollectionElement collectionElement, DependencyScope scope, long frameId, IValueStack valueStack)
        {
            // A null member, such as the one produced by the catch in BuildExpression, gives -1
            // without looking at any context.
            if (member == null) return DefaultIndex;
            CollectionMemberContext memberContext;
            try
            {
                // A member can sit in several collections or at several positions; only contexts
                // of this element count (of any collection when the element is null, as for an
                // entity), and the lowest one-based index wins. Positions 3 and 1 give 1.
                memberContext =
                    member.GetParentContexts()
                        .OfType<CollectionMemberContext>()
                        .Where(context => collectionElement == null || context.Element.Equals(collectionElement))
                        .OrderBy(context => context.OneBasedMemberIndex)
                        .FirstOrDefault();
            }
            catch (NullReferenceException)
            {
                // A NullReferenceException during the context search is treated as not found.
                memberContext = null;
            }
            if (memberContext == null) return DefaultIndex;
            ((CollectionElement)memberContext.Element).GetTypedValue(scope, frameId, valueStack);
            return memberContext.OneBasedMemberIndex;
        }
    }
}
