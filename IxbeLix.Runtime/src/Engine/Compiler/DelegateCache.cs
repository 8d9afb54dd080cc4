using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Reflection.Emit;
using System.Threading;
using System.Threading.Tasks;
using IxbeLix.Common.Instrumentation;
using IxbeLix.Repository;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Platforms;
using IxbeLix.Runtime.Engine.Dependencies;
using IxbeLix.Runtime.Engine.ImplicitCasting;
using IxbeLix.Runtime.Engine.Logic;
using IxbeLix.Runtime.Engine.Logic.Actions;
using IxbeLix.Runtime.Engine.State;
using IxbeLix.Runtime.Engine.State.Providers;
using IxbeLix.Runtime.Engine.State.Providers.Collections;
using IxbeLix.Runtime.Scripting;

// The dynamic methods assembly (see CreateDynamicAssembly) is signed with the embedded
// IxbeLixDynamicMethodsAssembly.snk; its compiled rule methods call the engine's internal members.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("IxbeLix.DynamicMethods, PublicKey=00240000048000009400000006020000002400005253413100040000010001008f841abed0969f06c7728a392e564ac9c4f60ce8773d6666657fa6a32ac2ec02e3a230df283b32c1707550c23191eead387c9e5b2700a86813489a1372974b24bf61922204b6d7a4a3eecec18be87a4779fa7bdf900d279f1bbec1830c5e1174fde116be501ba497971c975a7c36d7bf7e47ea6cc711a4d6c310941a659c5fc9")]

namespace IxbeLix.Runtime.Engine.Compiler
{
	/// <summary>
	/// Caches compiled rule delegates per info id, plus eval delegates, cascades, script executors
	/// and bound getters and setters. Each dictionary is guarded by its own lock, and the
	/// execution-delegate lock also guards the compile timestamp.
	/// </summary>
	internal sealed class DelegateCache
	{
		#region private fields

		private readonly AssemblyBuilder _assembly;
		private readonly ModuleBuilder _module;
		private readonly Dictionary<int, ExecutionDelegate> _executionDelegates;
		private readonly Dictionary<int, Delegate> _syntaxFunctionDelegates;
		private readonly Dictionary<DynamicEvalCacheKey, EvalFunctionCacheItem> _dynamicEvalDelegates;
		private readonly Dictionary<int, UdfExecutor> _scriptExecutors;
		private readonly Dictionary<InfoIdTypeCompositeKey, BoundGetterInfo> _getters;
		private readonly Dictionary<InfoIdTypeCompositeKey, Action<object, object>> _setters;
		private readonly Dictionary<Type, BoundCollectionDelegates> _boundCollectionDelegates;
		/// <summary>
		/// Cascade delegates are keyed by info id alone, so the first compile for an id wins for
		/// the life of this cache.
		/// </summary>
		private readonly Dictionary<int, ValueChangeCascasdeDelegate> _valueChangeCascades;
		private readonly Dictionary<int, NewMemberCascasdeDelegate> _newMemberCascades;
		private readonly UdfBinderSet _scriptBinders;
		private readonly MapToObjectBinder _toBinder;
		private readonly MapFromObjectBinder _fromBinder;

		private TimeSpan _lastDelegateCompileElapsedTime = TimeSpan.Zero;
		private DateTimeOffset? _delegateCompileTimestamp;
		private int _dynamicMethodOrdinalId;

		#endregion

		static DelegateCache()
		{
			// Since these types will be used for creating Dynamic Methods, we create the array
			// here during the static ctor to make this a fast operation at execution time.
			_executionArgumentTypes = new[]
			                          {
				                          typeof(StateContainer),
				                          typeof(DependencyScope),
				                          typeof(long),
				                          typeof(IValueStack)
			                          };
		}

		/// <summary>
		/// Create an <see cref="AssemblyBuilder"/> for dynamically
		/// generating Methods.
		/// </summary>
		/// <returns>
		/// The <see cref="AssemblyBuilder"/>
		/// </returns>
		/// <remarks>
		/// We run an assembly in a key file that has the correct key to avoid constructor exceptions.  This is
		/// caused by the namespace matching a namespace in a signed assembly and the key not matching.
		/// </remarks>
		private static AssemblyBuilder CreateDynamicAssembly(AssemblyBuilderAccess access)
		{
			byte[] byteArray;

			// The key pair must be embedded under exactly this resource name. A missing resource
			// fails fast rather than producing an unsigned assembly.
			using (var stream = typeof(DelegateCache).GetTypeInfo().Assembly.GetManifestResourceStream("IxbeLix.Runtime.IxbeLixDynamicMethodsAssembly.snk"))
			{
				if (stream == null) {
					throw IntegrationExceptionFactory.CannotFindDynamicMethodAssemblyKeyPair("IxbeLix.Runtime.IxbeLixDynamicMethodsAssembly.snk");
				}

				byteArray = new byte[stream.Length];
									
				// A single Read is assumed to fill the whole buffer, which depends on the resource
				// stream returning every byte at once.
				stream.Read(byteArray, 0, byteArray.Length);
			}

			AssemblyName assemblyName = new AssemblyName("IxbeLix.DynamicMethods");

			assemblyName.KeyPair = new StrongNameKeyPair(byteArray);

			return AppDomain.CurrentDomain.DefineDynamicAssembly(assemblyName, access);
		}

		public DelegateCache()
		{
			_boundCollectionDelegates = new Dictionary<Type, BoundCollectionDelegates>();
			// RunAndSave lets the dynamic module be defined with a file name, so the assembly can
			// also be written to disk by Save.
			_assembly = CreateDynamicAssembly(AssemblyBuilderAccess.RunAndSave);
			_module = _assembly.DefineDynamicModule("IxbeLix.DynamicMethods", "IxbeLix.DynamicMethods.dll");
			CompileConstants = new CompileConstantsCache();
			_executionDelegates = new Dictionary<int, ExecutionDelegate>();
			_syntaxFunctionDelegates = new Dictionary<int, Delegate>();
			_dynamicEvalDelegates = new Dictionary<DynamicEvalCacheKey, EvalFunctionCacheItem>();
			_valueChangeCascades = new Dictionary<int, ValueChangeCascasdeDelegate>();
			_newMemberCascades = new Dictionary<int, NewMemberCascasdeDelegate>();
			_scriptBinders = new UdfBinderSet();
			_scriptExecutors = new Dictionary<int, UdfExecutor>();
			_getters = new Dictionary<InfoIdTypeCompositeKey, BoundGetterInfo>();
			_setters = new Dictionary<InfoIdTypeCompositeKey, Action<object, object>>();
			_toBinder = new MapToObjectBinder();
			_fromBinder = new MapFromObjectBinder();
		}

		public ExecutionDelegate GetExecuteElementDelegate(IExecutableInfo info, RuleEngine engine)
		{
			var id = info.InfoId;
			
			lock (_executionDelegates)
			{
				ExecutionDelegate existing;

				// Compilation runs while holding the lock, so concurrent callers for any id wait
				// until this compile finishes, and each id is compiled at most once.
				if (false == _executionDelegates.TryGetValue(id, out existing))
				{
					existing = DelegateCompiler
						.CompileExecutableInfoDelegate_OnDemand(info, engine)
						.GetExecutionDelegate();

					_executionDelegates[id] = existing;
				}

				return existing;
			}
		}

		/// <summary>
		/// Used for Expression Evaluation.  Returns a delegate given an <see cref="IContainerInfo"/>, 
		/// a ScopedExpression (int) and an expression string.
		/// </summary>
		/// <param name="containerInfo">The info that we are evaluating.  This may also be the container context of the evaluation</param>
		/// <param name="evalInfoId">The id of the expected <see cref="IEvalInfo"/> loaded into memory</param>
		/// <param name="expressionText">The expression to compile into a lamda</param>
		/// <param name="engine">The currently executing <see cref="RuleEngine"/></param>
		/// <param name="frameId">The Current Frame of the engine</param>
		/// <returns>An evaluation delegate that will be used for Evaluation</returns>
		public EvaluationDelegate<object> GetEvalFunctionDelegate(IContainerInfo containerInfo, int evalInfoId, string expressionText, RuleEngine engine, long frameId)
		{
			// The key combines the eval info id, the container id and the expression text, so the
			// same text under a different container gets its own entry.
			var key = DynamicEvalCacheKey.Create(evalInfoId, containerInfo.InfoId, expressionText);
			EvalFunctionCacheItem cacheItem;

			lock (_dynamicEvalDelegates)
			{
				// An entry can exist with a null Eval if another thread created it and has not
				// finished compiling. In that case compile again rather than wait.
				if (_dynamicEvalDelegates.TryGetValue(key, out cacheItem))
				{
					if (cacheItem.Eval != null)
						return cacheItem.Eval;
				}
				else
				{
					var info = engine.RuleApplicationInfo.MakeEvalInfoForExpression(containerInfo, expressionText, PlatformValidation.IxbeLix);

					_dynamicEvalDelegates[key] = cacheItem = new EvalFunctionCacheItem(info);
				}
			}

			// Compilation happens outside the lock, so two threads may compile the same
			// expression. The last assignment wins, and both results are equivalent.
			cacheItem.Eval = DelegateCompiler.CompileEvalInfoDelegate<object>("EvalFunction", cacheItem.EvalInfo, engine);

			return cacheItem.Eval;
		}

		public EvaluationDelegate<TResult> GetOptimizedConditionEvaluationDelegate<TResult>(IOptimizedRuleInfo ruleInfo, RuleEngine engine)
		{
			var evalInfoId = ruleInfo.ConditionEval.InfoId;

			Delegate existing;

			lock (_syntaxFunctionDelegates)
			{
				if (false == _syntaxFunctionDelegates.TryGetValue(evalInfoId, out existing))
				{
					existing = DelegateCompiler.CompileEvalInfoDelegate<TResult>(ruleInfo.Name, ruleInfo.ConditionEval, engine);
					// Add, not the indexer, is used here. This is safe only because the lookup and
					// insert share one lock.
					_syntaxFunctionDelegates.Add(evalInfoId, existing);
				}
			}

			// The cast throws InvalidCastException if the same eval id was first cached with a
			// different TResult.
			return (EvaluationDelegate<TResult>)existing;
		}

		public ValueChangeCascasdeDelegate GetValueChangeCascadeFunction(IValueInfo info, RuleEngine engine)
		{
			var id = info.InfoId;

			lock (_valueChangeCascades)
			{
				ValueChangeCascasdeDelegate existing;

				if (false == _valueChangeCascades.TryGetValue(id, out existing))
				{
					existing = DelegateCompiler.CompileValueChangeCascadeDelegate(info, engine);

					_valueChangeCascades[id] = existing;
				}

				return existing;
			}
		}

		public NewMemberCascasdeDelegate GetNewMemberCascadeFunction(IFieldInfo info, RuleEngine engine)
		{
			var id = info.InfoId;

			lock (_newMemberCascades)
			{
				NewMemberCascasdeDelegate existing;

				if (false == _newMemberCascades.TryGetValue(id, out existing))
				{
					existing = DelegateCompiler.CompileNewMemberCascadeDelegate(info, engine);
					_newMemberCascades[id] = existing;
				}

				return existing;
			}
		}

		public bool Compile(RuleEngine engine)
		{
			var start = HighResolutionTimer.Instance.UtcNow;

			List<IExecutableInfo> infosToCompile;
			int maxDegreeOfParallelism;

			// Someone somewhere calls this method twice.  Since it can only occur once per engine, we
			// are going to simply return false if the method has already been called.
			lock (_executionDelegates)
			{
				// A non-null timestamp means a bulk compile already finished, so a second call
				// returns false without recompiling.
				if (_delegateCompileTimestamp != null)
					return false;
			}

			// Plain fields and infos with an empty FunctionId have no body to execute, so they are
			// excluded. Calculated fields are kept.
			infosToCompile = engine
				.RuleApplicationInfo.InfoDataProvider.GetInfos<IExecutableInfo>()
				.Where((info) => (false == info.IsField || info.IsCalculatedField) && info.FunctionId != Guid.Empty)
				.ToList();

			lock (_executionDelegates)
			{
				// If the count already matches the cached count, everything is assumed compiled on
				// demand. Only counts are compared, not ids.
				if (infosToCompile.Count == 0 || infosToCompile.Count == _executionDelegates.Count)
				{
					var end = HighResolutionTimer.Instance.UtcNow;
					_delegateCompileTimestamp = end;
					_lastDelegateCompileElapsedTime = end.Subtract(start);

					return true;
				}
			}

			// Zero or a negative setting maps to -1, which lets Parallel.ForEach use unlimited
			// parallelism.
			maxDegreeOfParallelism = engine.CompileSettings.MaxCompilationCores < 1
				? -1
				: engine.CompileSettings.MaxCompilationCores;

			CompileExecutableInfos(engine, infosToCompile, maxDegreeOfParallelism, start);

			return true;
		}

		private void CompileExecutableInfos(RuleEngine engine, List<IExecutableInfo> executableInfos, int maxDegreeOfParallelism, DateTime startTime)
		{
			var typeWrappers = new ConcurrentDictionary<int, DynamicTypeWrapper>();
			var delegateWrappers = new ConcurrentBag<IExecutionDelegateWrapper>();

			try
			{
				// One type wrapper per managed thread means the TypeBuilders are never shared
				// across threads. Thread ids can be reused, so one wrapper may serve several tasks
				// in sequence on the same thread.
				Func<DelegateCache, DynamicTypeWrapper> getTypeWrapper = (cache) =>
				{
					var wrapper = typeWrappers.GetOrAdd(Thread.CurrentThread.ManagedThreadId, (key) => CreateDynamicTypeWrapper());

					return wrapper;
				};

				Action<IExecutableInfo> executableInfoAction = (executableInfo) =>
				{
					try
					{
						delegateWrappers.Add(DelegateCompiler.CompileExecutableInfoDelegate(executableInfo, engine, getTypeWrapper));
					}
					catch
					{
						// On failure, the calling thread's type is closed so that a half-built
						// TypeBuilder is not rendered later.
						DynamicTypeWrapper existingWrapper;

						if (typeWrappers.TryGetValue(Thread.CurrentThread.ManagedThreadId, out existingWrapper))
						{
							existingWrapper.CloseDynamicTypeDueToError();
						}

						throw;
					}
				};

				Parallel.ForEach(executableInfos, new ParallelOptions { MaxDegreeOfParallelism = maxDegreeOfParallelism }, executableInfoAction);
			}
			catch (AggregateException ex)
			{
				// Only the first inner exception is rethrown. Rethrowing it this way resets its
				// stack trace, and any other failures are dropped.
				var firstException = ex.Flatten().InnerExceptions.ToArray()[0];

				throw firstException;
			}

			foreach (var wrapper in typeWrappers.Values)
			{
				// Types are rendered only after every method has been appended. Delegates obtained
				// before this point would reference unbaked methods.
				wrapper.RenderDynamicTypeAndMethods(maxDegreeOfParallelism);
			}

			// Bulk results overwrite any delegates compiled on demand in the meantime.
			lock (_executionDelegates)
			{
				foreach (var wrapper in delegateWrappers)
				{
					_executionDelegates[wrapper.InfoId] = wrapper.GetExecutionDelegate();
				}

				var end = HighResolutionTimer.Instance.UtcNow;
				_delegateCompileTimestamp = end;
				_lastDelegateCompileElapsedTime = end.Subtract(startTime);
			}
		}

		public int GetNextDynamicMethodOrdinal()
		{
			// Use Interlocked.Increment to get a thread-safe local variable increment of the Ordinal value
			// This is necessary if DynamicTypeWrapper instances are created in parallel to ensure the method name is not duplicated across them,
			// which would cause a Type Load Exception.
			return Interlocked.Increment(ref _dynamicMethodOrdinalId);
		}

		public DateTimeOffset? DelegateCompileTimestamp
		{
			get
			{
				lock (_executionDelegates)
				{
					return _delegateCompileTimestamp;
				}
			}
		}

		public TimeSpan LastDelegateCompileElapsedTime
		{
			get
			{
				// This read is unlocked. It can observe a value from before a concurrent compile
				// completes.
				return _lastDelegateCompileElapsedTime;
			}
		}

		public CompileConstantsCache CompileConstants { get; }

		#region maintenance items that have an outside call path

		internal static readonly Type[] _executionArgumentTypes;

		private int _dynamicTypeOrdinalId = 0;

		public DynamicTypeWrapper CreateDynamicTypeWrapper()
		{
			// The per-cache counter keeps type names unique within the module. For example, the
			// third wrapper is named IxbeLix.DynamicMethod3.
			return new DynamicTypeWrapper(_module, ("IxbeLix.DynamicMethod" + Interlocked.Increment(ref _dynamicTypeOrdinalId)));
		}

		/// <summary>Saves the in-memory assembly to disk.</summary>
		/// <param name="path">The path to save the object file to.</param>
		[System.Diagnostics.Conditional("DEBUG")]
		public void Save(string path)
		{
			this._assembly.Save(path);
		}

		public MapToObjectBinder GetMapToObjectBinder()
		{
			return _toBinder;
		}

		public MapFromObjectBinder GetMapFromObjectBinder()
		{
			return _fromBinder;
		}

		public UdfExecutor GetScriptExecutor(IUdfLibraryInfo udfLibraryInfo, SessionState sessionState, RuleEngineArguments args)
		{
			lock (_scriptExecutors)
			{
				UdfExecutor executor;

				if (false == _scriptExecutors.TryGetValue(udfLibraryInfo.InfoId, out executor))
				{
					// The executor is cached per library id. The session state and args from later
					// calls are ignored after the first.
					_scriptExecutors[udfLibraryInfo.InfoId] = executor = new UdfExecutor(udfLibraryInfo, _scriptBinders, args);
				}

				return executor;
			}
		}

		public BoundCollectionDelegates GetBoundCollectionDelegatesForType(Type contractedType, Func<Type, BoundCollectionDelegates> getBoundCollectionDelegates)
		{
			BoundCollectionDelegates existing = null;

			lock (_boundCollectionDelegates)
			{
				if (false == _boundCollectionDelegates.TryGetValue(contractedType, out existing))
				{
					// The factory runs under the lock, so it must not call back into this method
					// for another type, or it will block other callers.
					_boundCollectionDelegates[contractedType] = existing = getBoundCollectionDelegates(contractedType);
				}
			}

			return existing;
		}

		public BoundGetterInfo GetGetterForBoundType(IValueInfo info, Type boundType, IBoundValue boundValue, BoundStateSettings boundStateSettings)
		{
			lock (_getters)
			{
				// Getters are keyed by info id and bound type, so one value info bound to two CLR
				// types gets two separate getters.
				var key = new InfoIdTypeCompositeKey(info.InfoId, boundType);
				BoundGetterInfo getter;

				if (false == _getters.TryGetValue(key, out getter))
				{
					_getters[key] = getter = boundValue.MakeGetter(info, boundStateSettings);
				}

				return getter;
			}
		}

		public Action<object, object> GetSetterForBoundType(IValueInfo info, Type boundType, IBoundValue boundValue, BoundStateSettings boundStateSettings)
		{
			lock (_setters)
			{
				var key = new InfoIdTypeCompositeKey(info.InfoId, boundType);
				Action<object, object> setter;

				if (false == _setters.TryGetValue(key, out setter))
				{
					_setters[key] = setter = boundValue.MakeSetter(info, boundStateSettings);
				}

				return setter;
			}
		}

		#endregion

		#region nested types

		/// <summary>
		/// EvalInfo is fixed at creation, while Eval is filled lazily and may be written by several
		/// threads.
		/// </summary>
		private sealed class EvalFunctionCacheItem
		{
			public EvalFunctionCacheItem(IEvalInfo evalInfo)
			{
				EvalInfo = evalInfo;
			}

			public readonly IEvalInfo EvalInfo;
			public EvaluationDelegate<object> Eval;
		}

		#endregion
	}
}
