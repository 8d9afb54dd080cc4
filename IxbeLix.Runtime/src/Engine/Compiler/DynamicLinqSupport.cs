/*
 * Compiles expression-tree lambdas into public static methods on a type built at run time, and
 * hands out wrappers that bind delegates to those methods lazily. DynamicTypeWrapper collects
 * methods through its two Append methods, and each returned wrapper keeps a reference back to it.
 * The first GetDelegate or GetExecutionDelegate on an unbound wrapper finalizes the type and binds
 * delegates for all members appended so far, so every method must be appended before any delegate
 * is requested. The EvalResult classes pair an outer value stack with a compiled evaluation
 * delegate, and the nested Expressions helpers build the expression trees that construct them.
 */
namespace IxbeLix.Runtime.Engine.Compiler {
	using System;
	using System.Collections.Generic;
	using System.Diagnostics.CodeAnalysis;
	using System.Linq.Expressions;
	using System.Reflection;
	using System.Reflection.Emit;
	using System.Runtime.CompilerServices;
	using System.Threading.Tasks;

	using TypeBuilder = System.Reflection.Emit.TypeBuilder;
	using MethodBuilder = System.Reflection.Emit.MethodBuilder;

	using BindingFlags = System.Reflection.BindingFlags;

	/// <summary>
	/// Immutable key with value equality over two ids and the expression text, usable as a
	/// dictionary key.
	/// </summary>
	internal sealed class DynamicEvalCacheKey {
		private readonly int _evalInfoId;
		private readonly int _containerInfoId;
		private readonly string _expressionText;

		public static DynamicEvalCacheKey Create(int evalInfoId, int containerInfoId, string expressionText) {
			return new DynamicEvalCacheKey(evalInfoId, containerInfoId, expressionText);
		}

		private DynamicEvalCacheKey(int evalInfoId, int containerInfoId, string expressionText) {
			this._evalInfoId = evalInfoId;
			this._containerInfoId = containerInfoId;
			this._expressionText = expressionText;
		}

		public override int GetHashCode() {
			// A null text hashes to 0 whatever the ids are, so such keys share one bucket while
			// Equals still tells them apart by id.
			if(this._expressionText == null) {
				return 0;
			}
			// The text hash is combined with evalInfoId first and then with containerInfoId.
			return Common.Utilities.HashCodeUtility.CombinePersistableHashCode(Common.Utilities.HashCodeUtility.CombinePersistableHashCode(Common.Utilities.HashCodeUtility.GetPersistableHashCode(this._expressionText), this._evalInfoId), this._containerInfoId);
		}

		public override bool Equals(object obj) {
			var key = obj as DynamicEvalCacheKey;
			if(key == null) {
				return false;
			}
			// String == compares by value, so two keys whose texts are both null are equal when
			// their ids match.
			return key._evalInfoId == this._evalInfoId && key._containerInfoId == this._containerInfoId && key._expressionText == this._expressionText;
		}
	}

	/// <summary>
	/// Wraps a compiled method bound to any delegate type; the field stays null until the owning
	/// type is rendered.
	/// </summary>
	internal sealed class DynamicMethodDelegateWrapper : DynamicMethodWrapper, IDelegateWrapper {
		private Delegate _delegate;

		public DynamicMethodDelegateWrapper(DynamicTypeWrapper typeWrapper, string name, Type delegateType)
			: base(typeWrapper, name, delegateType, 0) { }

		public override void SetDelegate(Delegate dynamicDelegate) {
			this._delegate = dynamicDelegate;
			this.HasDelegate = true;
		}

		Delegate IDelegateWrapper.GetDelegate() {
			if(!this.HasDelegate) {
				// Rendering binds every member of the type, this one included, serially; once
				// rendered, later calls just return the stored delegate.
				this.TypeWrapper.RenderDynamicTypeAndMethods(1);
			}
			return this._delegate;
		}
	}

	/// <summary>
	/// Variant whose delegate type is always ExecutionDelegate, set in the constructor, so the cast
	/// in SetDelegate matches what rendering creates.
	/// </summary>
	internal sealed class DynamicMethodExecutionDelegateWrapper : DynamicMethodWrapper, IExecutionDelegateWrapper {
		private ExecutionDelegate _executionDelegate;

		public DynamicMethodExecutionDelegateWrapper(DynamicTypeWrapper typeWrapper, string name, int infoId)
			: base(typeWrapper, name, typeof(ExecutionDelegate), infoId) { }

		public override void SetDelegate(Delegate dynamicDelegate) {
			this._executionDelegate = (ExecutionDelegate)dynamicDelegate;
			this.HasDelegate = true;
		}

		ExecutionDelegate IExecutionDelegateWrapper.GetExecutionDelegate() {
			if(!this.HasDelegate) {
				this.TypeWrapper.RenderDynamicTypeAndMethods(1);
			}
			return this._executionDelegate;
		}
	}

	/// <summary>
	/// Holds what rendering needs for each member: the name used to find the method on the created
	/// type and the delegate type to bind it to.
	/// </summary>
	internal abstract class DynamicMethodWrapper {
		public DynamicTypeWrapper TypeWrapper { get; set; }
		public bool HasDelegate { get; protected set; }
		public Type DelegateType { get; }
		public string MethodName { get; }
		/// <summary>
		/// Plain delegate wrappers pass 0 here; only execution wrappers carry a real id.
		/// </summary>
		public int InfoId { get; }

		public abstract void SetDelegate(Delegate dynamicDelegate);

		protected DynamicMethodWrapper(DynamicTypeWrapper typeWrapper, string methodName, Type delegateType, int infoId) {
			this.MethodName = methodName;
			this.DelegateType = delegateType;
			this.TypeWrapper = typeWrapper;
			this.InfoId = infoId;
		}
	}

	/// <summary>
	/// Owns one TypeBuilder and the members appended to it, in order of appending.
	/// </summary>
	internal sealed class DynamicTypeWrapper {
		private readonly TypeBuilder _typeBuilder;
		private readonly List<DynamicMethodWrapper> _members;

		public DynamicTypeWrapper(ModuleBuilder moduleBuilder, string typeName) {
			this._members = new List<DynamicMethodWrapper>();
			// The type is public and its methods public static, which matches the BindingFlags
			// used to look them up at render time.
			this._typeBuilder = moduleBuilder.DefineType(typeName, TypeAttributes.Public);
		}

		public IDelegateWrapper AppendDynamicDelegate(string methodName, LambdaExpression lambda, Type returnType, Type delegateType) {
			// Every method is defined with DelegateCache._executionArgumentTypes as its
			// parameters, so the lambda's parameters must line up with them. Names must be unique
			// within the type, because rendering finds each method by name alone and a duplicate
			// would make GetMethod ambiguous.
			var methodBuilder = this._typeBuilder.DefineMethod(methodName, MethodAttributes.Public | MethodAttributes.Static, returnType, DelegateCache._executionArgumentTypes);
			lambda.CompileToMethod(methodBuilder);
			// A null delegateType falls back to the lambda's own delegate type.
			delegateType = delegateType == null ? lambda.Type : delegateType;
			var memberWrapper = new DynamicMethodDelegateWrapper(this, methodName, delegateType);
			this._members.Add(memberWrapper);

			return memberWrapper;
		}

		public IExecutionDelegateWrapper AppendDynamicExecutionDelegate(string methodName, LambdaExpression lambda, Type returnType, int infoId) {
			var methodBuilder = this._typeBuilder.DefineMethod(methodName, MethodAttributes.Public | MethodAttributes.Static, returnType, DelegateCache._executionArgumentTypes);
			lambda.CompileToMethod(methodBuilder);
			var memberWrapper = new DynamicMethodExecutionDelegateWrapper(this, methodName, infoId);
			this._members.Add(memberWrapper);

			return memberWrapper;
		}

		/// <summary>
		/// Runs once per type: it finalizes the builder, then resolves, prepares and binds a
		/// delegate for each member.
		/// </summary>
		public void RenderDynamicTypeAndMethods(int maxDegreeOfParallelism) {
			if(this.IsRendered) {
				return;
			}

			// After this the builder accepts no further methods.
			var dynamicType = this._typeBuilder.CreateTypeInfo();
			Action<DynamicMethodWrapper> setDelegateAction = methodWrapper => {
				var methodInfo = dynamicType.GetMethod(methodWrapper.MethodName, BindingFlags.Public | BindingFlags.Static);
				// Prepares the method ahead of time so its first invocation does not pay the JIT
				// cost.
				RuntimeHelpers.PrepareMethod(methodInfo.MethodHandle);

				var dynamicDelegate = methodInfo.CreateDelegate(methodWrapper.DelegateType);
				methodWrapper.SetDelegate(dynamicDelegate);
			};

			// A value of 1 runs serially on the calling thread. Other values are passed to
			// ParallelOptions, where -1 means no limit and 0 throws ArgumentOutOfRangeException.
			if(maxDegreeOfParallelism == 1) {
				foreach(var methodWrapper in this._members) {
					setDelegateAction.Invoke(methodWrapper);
				}
			} else {
				// Parallel process resolves the methods in the CreatedType and creates the delegates
				_ = Parallel.ForEach(this._members, new ParallelOptions { MaxDegreeOfParallelism = maxDegreeOfParallelism }, setDelegateAction);
			}
			// This is set only after every member is bound, so an exception during binding leaves
			// it false.
			this.IsRendered = true;
		}

		/// <summary>
		/// Completes the type so the builder is not left open after a compile failure, and binds
		/// the delegates of the members appended before it.
		/// </summary>
		public void CloseDynamicTypeDueToError() {
			if(this.IsRendered) {
				return;
			}

			// Render calls CreateTypeInfo again on the finished builder, which returns the type
			// already created.
			_ = this._typeBuilder.CreateTypeInfo();
			this.RenderDynamicTypeAndMethods(1);
		}

		public bool IsRendered { get; private set; }
		/// <summary>
		/// Counts appended members whether or not they have been bound yet.
		/// </summary>
		public int MethodCount { get { return this._members.Count; } }
	}

	/// <summary>
	/// Base for compiled evaluation results; the outer value stack is the one captured from the
	/// enclosing evaluation when the result is constructed.
	/// </summary>
	internal abstract class EvalResult {
		public readonly IValueStack OuterValueStack;
		protected EvalResult(IValueStack outerValueStack) { this.OuterValueStack = outerValueStack; }

		public static class Expressions {
			/// <summary>
			/// Compiles getBody in a new context, wraps it as EvaluationDelegate&lt;T&gt; with T
			/// the body type, and builds a call to the EvalResult&lt;T&gt; constructor. For
			/// example, an int body yields EvaluationDelegate&lt;int&gt; and EvalResult&lt;int&gt;.
			/// </summary>
			public static Expression NewEvalResult(FunctionCompileContext compileContext, string uniqueName, bool canDefineOuterContext, Func<FunctionCompileContext, Expression> getBody) {
				FunctionCompileContext newCompileContext;
				LambdaInvocationDetails lambdaDetails;
				Expression body = compileContext.BuildExpressionForDelegate(canDefineOuterContext, getBody, out newCompileContext, out lambdaDetails);
				Type delegateType = typeof(EvaluationDelegate<>).MakeGenericType(body.Type);
				LambdaExpression lambda = Expression.Lambda(delegateType, body, uniqueName, newCompileContext.GetExecutionParameters(Array.Empty<ParameterExpression>()));
				// The value-stack argument is built from the outer context's expressions, so it is
				// evaluated in the enclosing scope rather than inside the lambda.
				return Expression.New(typeof(EvalResult<>).MakeGenericType(body.Type).GetConstructor(new Type[] { typeof(IValueStack), delegateType }), lambdaDetails.GetValueStack(compileContext.ContextExpr, compileContext.ValueStackExpr), lambda);
			}

			/// <summary>
			/// Same as the overload above, but arg is passed into the execution parameters; a
			/// string arg with a bool body yields EvaluationDelegate&lt;string, bool&gt; and
			/// EvalResult&lt;string, bool&gt;.
			/// </summary>
			public static Expression NewEvalResult(FunctionCompileContext compileContext, string uniqueName, bool canDefineOuterContext, Func<FunctionCompileContext, Expression> getBody, ParameterExpression arg) {
				FunctionCompileContext newCompileContext;
				LambdaInvocationDetails lambdaDetails;
				Expression body = compileContext.BuildExpressionForDelegate(canDefineOuterContext, getBody, out newCompileContext, out lambdaDetails);
				Type delegateType = typeof(EvaluationDelegate<,>).MakeGenericType(arg.Type, body.Type);
				LambdaExpression lambda = Expression.Lambda(delegateType, body, uniqueName, newCompileContext.GetExecutionParameters(new[] { arg }));
				return Expression.New(typeof(EvalResult<,>).MakeGenericType(arg.Type, body.Type).GetConstructor(new Type[] { typeof(IValueStack), delegateType }), lambdaDetails.GetValueStack(compileContext.ContextExpr, compileContext.ValueStackExpr), lambda);
			}

			/// <summary>
			/// Unlike the two overloads above, this takes the body, parameters and invocation
			/// details already built by the caller.
			/// </summary>
			public static Expression NewCollectionMemberResult(FunctionCompileContext compileContext, string uniqueName, Expression body, ParameterExpression[] parameters, LambdaInvocationDetails lambdaDetails) {
				Type delegateType = typeof(EvaluateCollectionMemberDelegate<>).MakeGenericType(body.Type);
				LambdaExpression lambda = Expression.Lambda(delegateType, body, uniqueName, parameters);
				return Expression.New(typeof(EvalCollectionMemberResult<>).MakeGenericType(body.Type).GetConstructor(new Type[] { typeof(IValueStack), delegateType }), lambdaDetails.GetValueStack(compileContext.ContextExpr, compileContext.ValueStackExpr), lambda);
			}
		}
	}

	/// <summary>
	/// Holds a delegate taking no extra argument.
	/// </summary>
	internal sealed class EvalResult<TResult> : EvalResult {
		public readonly EvaluationDelegate<TResult> GetResult;
		public EvalResult(IValueStack outerValueStack, EvaluationDelegate<TResult> getResult) : base(outerValueStack) { this.GetResult = getResult; }
	}

	/// <summary>
	/// Holds a delegate taking one extra argument of type TArg.
	/// </summary>
	internal sealed class EvalResult<TArg, TResult> : EvalResult {
		public readonly EvaluationDelegate<TArg, TResult> GetResult;
		public EvalResult(IValueStack outerValueStack, EvaluationDelegate<TArg, TResult> getResult) : base(outerValueStack) { this.GetResult = getResult; }
	}

	/// <summary>
	/// Result form for collection members, built by NewCollectionMemberResult.
	/// </summary>
	internal sealed class EvalCollectionMemberResult<TResult> : EvalResult {
		public readonly EvaluateCollectionMemberDelegate<TResult> GetResult;
		public EvalCollectionMemberResult(IValueStack outerValueStack, EvaluateCollectionMemberDelegate<TResult> getResult) : base(outerValueStack) { this.GetResult = getResult; }
	}
}
