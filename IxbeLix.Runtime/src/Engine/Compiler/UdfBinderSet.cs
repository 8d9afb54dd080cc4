/*
 * Caches dynamic binders for script operations, keyed by operation, member name, member name plus
 * argument count, or argument count. Repeated requests with the same key return the same binder
 * instance.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq.Expressions;
using IxbeLix.Runtime.Scripting;

namespace IxbeLix.Runtime.Engine.Compiler
{
	internal class UdfBinderSet
	{
		/// <summary>
		/// Guards every keyed cache below.
		/// </summary>
		private readonly object _lock = new object();

		/// <summary>
		/// The dictionaries start null and are created on first use inside GetScriptBinder.
		/// </summary>
		private Dictionary<ExpressionType, ScriptBinaryOperationBinder> _binaryOpBinders;
		private Dictionary<ExpressionType, ScriptUnaryOperationBinder> _unaryOpBinders;

		private Dictionary<string, ScriptGetMemberBinder> _getMemberBinders;
		private Dictionary<string, ScriptSetMemberBinder> _setMemberBinders;
		private Dictionary<ScriptBinderKey, ScriptInvokeMemberBinder> _invokeMemberBinders;

		private Dictionary<int, ScriptInvokeBinder> _invokeBinders;

		private ScriptGetIndexBinder _getIndexBinder;
		private ScriptSetIndexBinder _setIndexBinder;

		public ScriptBinaryOperationBinder GetBinaryOperationBinder(ExpressionType operation) => GetScriptBinder(operation, key => new ScriptBinaryOperationBinder(key), ref _binaryOpBinders);
		public ScriptUnaryOperationBinder GetUnaryOperationBinder(ExpressionType operation) => GetScriptBinder(operation, key => new ScriptUnaryOperationBinder(key), ref _unaryOpBinders);

		public ScriptGetMemberBinder GetGetMemberBinder(string memberName) => GetScriptBinder(memberName, key => new ScriptGetMemberBinder(key), ref _getMemberBinders);
		public ScriptSetMemberBinder GetSetMemberBinder(string memberName) => GetScriptBinder(memberName, key => new ScriptSetMemberBinder(key), ref _setMemberBinders);
		/// <summary>
		/// The Lazy defers GetInvokeBinder until its Value is read. It then returns the same cached
		/// invoke binder that GetInvokeBinder(argumentCount) gives other callers.
		/// </summary>
		public ScriptInvokeMemberBinder GetInvokeMemberBinder(string memberName, int argumentCount) => GetScriptBinder(new ScriptBinderKey(memberName, argumentCount), key => new ScriptInvokeMemberBinder(key.MemberName, key.ArgumentCount, new Lazy<ScriptInvokeBinder>(() => GetInvokeBinder(argumentCount))), ref _invokeMemberBinders);

		public ScriptInvokeBinder GetInvokeBinder(int argumentCount) => GetScriptBinder(argumentCount, key => new ScriptInvokeBinder(key), ref _invokeBinders);

		/// <summary>
		/// A single instance is created on first call and kept for later calls.
		/// </summary>
		public ScriptGetIndexBinder GetGetIndexBinder()
		{
			if (_getIndexBinder == null)
				_getIndexBinder = new ScriptGetIndexBinder();
			return _getIndexBinder;
		}

		public ScriptSetIndexBinder GetSetIndexBinder()
		{
			if (_setIndexBinder == null)
				_setIndexBinder = new ScriptSetIndexBinder();
			return _setIndexBinder;
		}

		/// <summary>
		/// The lazy creation of the dictionary, the lookup and the Add all run under the lock;
		/// the two index binders are created unlocked.
		/// </summary>
		private TBinder GetScriptBinder<TBinderKey, TBinder>(TBinderKey key, Func<TBinderKey, TBinder> makeNewBinder, ref Dictionary<TBinderKey, TBinder> binderCache) where TBinder : DynamicMetaObjectBinder
		{
			lock (_lock)
			{
				// binderCache is passed by ref, so the new dictionary is stored in the caller's
				// field.
				if (binderCache == null)
					binderCache = new Dictionary<TBinderKey, TBinder>();
				TBinder binder;
				// On a miss the factory runs once for the key, and later calls with an equal key
				// get that stored binder.
				if (!binderCache.TryGetValue(key, out binder))
				{
					binder = makeNewBinder(key);
					binderCache.Add(key, binder);
				}
				return binder;
			}
		}

		/// <summary>
		/// Equality compares the member name and the argument count, so ("Add", 2) created twice
		/// finds the same cached binder.
		/// </summary>
		private sealed class ScriptBinderKey
		{
			public readonly string MemberName;
			public readonly int ArgumentCount;

			public ScriptBinderKey(string memberName, int argumentCount)
			{
				MemberName = memberName;
				ArgumentCount = argumentCount;
			}

			/// <summary>
			/// The name hash is combined with the count, so equal keys always hash alike.
			/// </summary>
			public override int GetHashCode() => MemberName.GetHashCode() ^ ArgumentCount;

			public override bool Equals(object obj) => obj is ScriptBinderKey && ((ScriptBinderKey) obj).MemberName == MemberName && ((ScriptBinderKey) obj).ArgumentCount == ArgumentCount;
		}
	}
}
