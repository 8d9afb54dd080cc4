using System;
using System.Linq;
using IxbeLix.Runtime.Engine.Dependencies;

namespace IxbeLix.Runtime.Engine.Compiler
{
	/// <summary>
	/// Used to resolve argument values on a statically-compiled delegate method that was compiled 
	/// from a a dynamically-evaluated script function.
	/// </summary>
	/// <remarks>
	/// Instances of this class are only valid within the compilation context for which they are created.
	/// </remarks>
	internal class DynamicBindingContext
	{
		private readonly object _context;
		private readonly DependencyScope _scope;
		private readonly long _frameId;
		private readonly IValueStack _stack;
		private readonly Tuple<string, object>[] _locals;

		public DynamicBindingContext(object context, DependencyScope scope, long frameId, IValueStack stack, Tuple<string, object>[] locals)
		{
			_context = context;
			_scope = scope;
			_frameId = frameId;
			_stack = stack;
			_locals = locals;
		}

		public DependencyScope GetLastResolvedScope()
		{
			return _scope;
		}

		public long GetLastResolvedframeId()
		{
			return _frameId;
		}

		public IValueStack GetLastResolvedValueStack()
		{
			return _stack;
		}

		public T GetLastResolvedContext<T>()
		{
			return (T)_context;
		}

		public T GetLastResolvedLocalValue<T>(string name)
		{
			// SingleOrDefault throws if two locals share the name. An absent name yields the
			// default of T.
			var tuple = _locals.SingleOrDefault(t => t.Item1 == name);

			if (tuple == null)
				return TypeUtils.GetDefault<T>();

			// The value is unboxed or cast directly, so T must match the stored runtime type
			// exactly. Implicit conversion is not applied.
			return (T)tuple.Item2;
		}
	}
}
